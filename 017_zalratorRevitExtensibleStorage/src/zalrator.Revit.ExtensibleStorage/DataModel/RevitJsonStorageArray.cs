using System;

namespace zalrator.Revit.ExtensibleStorage
{
    /// <summary>
    /// Auto Set [<see cref="RevitJsonStorage{T}.ArrayField"/>] as true
    /// </summary>
    public class RevitJsonStorageArray<T> : RevitJsonStorage<T>
    {
        /// <summary>
        /// Always stored inside an array.
        /// </summary>
        public override bool ArrayField { get; internal set; } = true;

        /// <summary>
        /// Auto Set [<see cref="RevitJsonStorage{T}.ArrayField"/>] as true
        /// </summary>
        public RevitJsonStorageArray(Action<RevitSchemaSettings> config, Utils.IJsonService jsonService = null)
            : base(config, jsonService)
        {
        }
    }
}
