using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// JsonService
    /// <para>Service class for read and save json files.</para>
    /// </summary>
    public class JsonService
    {
        /// <summary>
        /// Json.NET defaults: no type names are written, so the target type comes only from T at
        /// deserialization.
        /// </summary>
        private readonly JsonSerializerSettings settings;

        /// <summary>
        /// Contructor
        /// </summary>
        public JsonService()
        {
            this.settings = new JsonSerializerSettings();
        }

        /// <summary>
        /// Serialize Object to Json
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>Return Json Object</returns>
        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, this.settings);
        }

        /// <summary>
        /// Deserialize Object from Json
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="str">Json Object</param>
        /// <returns>Return Type T</returns>
        public T Deserialize<T>(string str)
        {
            // Malformed JSON throws JsonReaderException; it is not caught here or in
            // FileService.GetFileDeserialize.
            return JsonConvert.DeserializeObject<T>(str, this.settings);
        }
    }
}
