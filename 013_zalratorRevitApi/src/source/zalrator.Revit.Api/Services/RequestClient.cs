using zalrator.Revit.Api.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// Helper class for managing HTTP client operations with authorization.
    /// </summary>
    public static class RequestClient
    {
        /// <summary>
        /// Sets the authorization header for the specified HTTP client.
        /// </summary>
        /// <param name="client">The HTTP client to set the authorization header for.</param>
        /// <param name="authorization">The authorization token to set for the client.</param>
        public static HttpClient SetAuthorization(this HttpClient client, string authorization)
        {
            // A null or empty token adds no header. The value is sent after "Basic " as given, so
            // it must already be the encoded credentials, not a raw user name and password.
            if (!string.IsNullOrEmpty(authorization))
            {
                client.DefaultRequestHeaders.Add("Authorization", "Basic " + authorization);
            }
            // Returns the same client so the call can be chained onto client creation.
            return client;
        }

        /// <summary>
        /// Shared by every client built afterwards. Headers are copied in when each client is
        /// built, so later changes do not reach clients that already exist.
        /// </summary>
        private static readonly IDictionary<string, string> customRequestHeaders = new Dictionary<string, string>();
        /// <summary>
        /// Custom request headers;
        /// </summary>
        public static IDictionary<string, string> CustomRequestHeaders => customRequestHeaders;

        #region HttpClient

        /// <summary>
        /// A new instance of the <see cref="HttpClient"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="HttpClient"/> class.</returns>
        public static HttpClient HttpClient => NewHttpClient();
        /// <summary>
        /// Creates a new instance of the <see cref="HttpClient"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="HttpClient"/> class.</returns>
        private static HttpClient NewHttpClient()
        {
            // Every read of the HttpClient property builds a fresh client with its own default
            // headers, so each request method owns and disposes the client it gets.
            var client = new HttpClient();
            // One try covers all three fixed headers, so if one Add throws, the headers after it
            // are not set, but the client is still returned.
            try
            {
                // Eight seconds applies to each request made by this client. For GetStreamAsync
                // and GetFileAsync it covers only getting the response headers, not reading the
                // body.
                client.Timeout = TimeSpan.FromSeconds(8);
                // Add a default request header to identify the client.
                client.DefaultRequestHeaders.Add("zalrator-Client", "CLIENT_ID");
                // Add a default request header to identify the application version.
                client.DefaultRequestHeaders.Add("zalrator-Application", typeof(RequestClient).Assembly.GetSemanticVersion());
                // Add a default request header to identify the application platform.
                client.DefaultRequestHeaders.Add("zalrator-Platform", typeof(RequestClient).Assembly.GetApp());
            }
            catch
            {
                // Failed to set the default headers for the HTTP client.
            }
            // Custom headers are added after the fixed ones, each in its own try so that an
            // invalid name or value skips only that header. A key equal to one of the fixed names
            // adds a second value rather than replacing the first.
            foreach (var header in CustomRequestHeaders)
            {
                try
                {
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);
                }
                catch
                {
                    // Failed to add custom request header to the HTTP client.
                }
            }
            return client;
        }
        #endregion

        /// <summary>
        /// Sends a GET request to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the GET request to.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<string> GetAsync(string requestUri, string authorization = null)
        {
            using var client = SetAuthorization(HttpClient, authorization);
            // GetStringAsync checks the status itself and throws without the response body, so
            // failures here carry no server text, unlike the methods that go through
            // ReadContentAsync.
            return await client.GetStringAsync(requestUri);
        }

        /// <summary>
        /// Sends a GET request to the specified URI and retrieves the content of the file asynchronously.
        /// </summary>
        /// <param name="requestUri">The URI of the file to retrieve.</param>
        /// <param name="fileName">The name of the file to save the content to. If not provided, the file name will be extracted from the URI.</param>
        /// <param name="authorization">The authorization to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the file path where the content was saved.</returns>
        public static async Task<string> GetFileAsync(string requestUri, string fileName = null, string authorization = null)
        {
            if (string.IsNullOrWhiteSpace(fileName)) fileName = Path.GetFileName(new Uri(requestUri).LocalPath);

            using var client = SetAuthorization(HttpClient, authorization);
            // The request is made before the file is opened, so a failed request leaves any
            // existing file at fileName untouched. FileMode.Create then truncates an existing file
            // or creates a new one.
            using var stream = await client.GetStreamAsync(requestUri);

            using var fileStream = new FileStream(fileName, FileMode.Create);
            await stream.CopyToAsync(fileStream);

            // FileStream.Name is the full path, even when fileName was relative.
            return fileStream.Name;
        }

        /// <summary>
        ///  Sends a GET request to the specified URI and retrieves the response as a stream.
        /// </summary>
        /// <param name="requestUri">The URI to send the GET request to.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response stream.</returns>
        public static async Task<Stream> GetStreamAsync(string requestUri, string authorization = null)
        {
            // The client is not wrapped in using because the returned stream reads from the
            // client's connection, and disposing the client before the caller finished reading
            // could end the stream.
            var client = SetAuthorization(HttpClient, authorization);
            return await client.GetStreamAsync(requestUri);
        }

        /// <summary>
        /// Sends a DELETE request to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the DELETE request to.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<string> DeleteAsync(string requestUri, string authorization = null)
        {
            using var client = SetAuthorization(HttpClient, authorization);
            var response = await client.DeleteAsync(requestUri);
            return await response.ReadContentAsync();
        }

        /// <summary>
        /// Sends a POST request to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the POST request to.</param>
        /// <param name="content">The content to send in the POST request. Can be a string, HttpContent, or any object that can be serialized to JSON.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<string> PostAsync(string requestUri, object content = null, string authorization = null)
        {
            using var client = SetAuthorization(HttpClient, authorization);
            // CreateContent may hand back the caller's own HttpContent, which this using then
            // disposes after the request.
            using var httpContent = CreateContent(content);
            var response = await client.PostAsync(requestUri, httpContent);
            return await response.ReadContentAsync();
        }

        /// <summary>
        /// Sends a PUT request to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the PUT request to.</param>
        /// <param name="content">The content to send in the PUT request. Can be a string, HttpContent, or any object that can be serialized to JSON.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<string> PutAsync(string requestUri, object content = null, string authorization = null)
        {
            using var client = SetAuthorization(HttpClient, authorization);
            using var httpContent = CreateContent(content);
            var response = await client.PutAsync(requestUri, httpContent);
            return await response.ReadContentAsync();
        }

        /// <summary>
        /// Creates a multipart form data content with a file attached.
        /// </summary>
        /// <param name="filePath">The path to the file to be attached.</param>
        /// <param name="formData">The form data to be included in the content.</param>
        /// <param name="parameterFile">The name of the parameter to be associated with the file content.</param>
        /// <returns>A MultipartFormDataContent object containing the attached file and form data.</returns>
        /// <exception cref="FileNotFoundException">Thrown when the specified file does not exist.</exception>
        internal static MultipartFormDataContent CreateMultipartContent(string filePath, Dictionary<string, string> formData = null, string parameterFile = "file")
        {
            // The file is checked before any content is built, so a missing file throws before a
            // multipart object exists.
            if (!File.Exists(filePath)) throw new FileNotFoundException($"file", filePath);

            var content = new MultipartFormDataContent();

            // Add additional form data if provided
            if (formData != null)
            {
                foreach (var item in formData)
                {
                    // Form fields are added before the file part, so they come first in the body.
                    // A null value makes StringContent throw.
                    content.Add(new StringContent(item.Value), item.Key);
                }
            }

            // Attach the file to the content
            var fileContent = new StreamContent(new FileStream(filePath, FileMode.Open));
            // Disposing the returned multipart content also disposes this part and its FileStream,
            // which is how PostFileAsync and PutFileAsync release the file. The part name defaults
            // to "file" and the sent file name is the bare name without its folder.
            content.Add(fileContent, parameterFile, Path.GetFileName(filePath));
            return content;
        }

        /// <summary>
        /// Sends a POST request to the specified URI with a file and form data, and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the POST request to.</param>
        /// <param name="filePath">The path to the file to be included in the request.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <param name="formData">A dictionary of key-value pairs representing the form data to be included in the request.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<string> PostFileAsync(string requestUri, string filePath, string authorization = null, Dictionary<string, string> formData = null)
        {
            using var client = SetAuthorization(HttpClient, authorization);
            using var content = CreateMultipartContent(filePath, formData);
            var response = await client.PostAsync(requestUri, content);
            return await response.ReadContentAsync();
        }

        /// <summary>
        /// Sends a PUT request with a file and form data to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the PUT request to.</param>
        /// <param name="filePath">The path to the file to be included in the request.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <param name="formData">A dictionary of key-value pairs representing the form data to be included in the request.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<string> PutFileAsync(string requestUri, string filePath, string authorization = null, Dictionary<string, string> formData = null)
        {
            using var client = SetAuthorization(HttpClient, authorization);
            using var content = CreateMultipartContent(filePath, formData);
            var response = await client.PutAsync(requestUri, content);
            return await response.ReadContentAsync();
        }

        /// <summary>
        /// Reads the content of the HTTP response message and returns it as a string.
        /// </summary>
        /// <param name="response">The HTTP response message to read the content from.</param>
        /// <returns>The content of the HTTP response message as a string.</returns>
        /// <exception cref="HttpRequestException">Thrown when the request to the server fails.</exception>
        private static async Task<string> ReadContentAsync(this HttpResponseMessage response)
        {
            // The body is read before the status check so that a failing response's text becomes
            // the HttpRequestException message, with the status error kept as the inner exception.
            // DeleteAsync, PostAsync, PutAsync and the file upload methods all report failures
            // this way.
            var content = await response.Content.ReadAsStringAsync();
            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                throw new HttpRequestException(content, ex);
            }
            return content;
        }

        /// <summary>
        /// Creates an HttpContent object based on the type of the input object.
        /// </summary>
        /// <param name="content">The object to be converted into HttpContent.</param>
        /// <returns>An HttpContent object representing the input object.</returns>
        private static HttpContent CreateContent(object content)
        {
            // A null body is sent as an empty string content rather than as no content.
            if (content == null) content = string.Empty;
            HttpContent httpContent;
            if (content is string sContent)
            {
                // Strings go out with StringContent's default text/plain media type, so JSON text
                // passed as a string is not labelled as JSON.
                httpContent = new StringContent(sContent);
            }
            else if (content is HttpContent hContent)
            {
                // The caller's content is used as is and is not copied.
                httpContent = hContent;
            }
            else
            {
                // Serialize the object to a JSON string and use UTF-8 encoding.
                httpContent = new StringContent(content.ToJson(), Encoding.UTF8, MediaTypeNames.JSON);
            }
            return httpContent;
        }

        #region Generic

        /// <summary>
        /// Sends a GET request to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the GET request to.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<T> GetAsync<T>(string requestUri, string authorization = null)
        {
            var content = await GetAsync(requestUri, authorization);
            // A failed request throws inside GetAsync, so FromJson only ever sees the body of a
            // successful response.
            return content.FromJson<T>();
        }

        /// <summary>
        /// Sends a DELETE request to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the DELETE request to.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<T> DeleteAsync<T>(string requestUri, string authorization = null)
        {
            var content = await DeleteAsync(requestUri, authorization);
            // As with the other generic methods, a failing status throws before any parsing
            // happens.
            return content.FromJson<T>();
        }

        /// <summary>
        /// Sends a POST request to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the POST request to.</param>
        /// <param name="content">The content to send in the POST request. Can be a string, HttpContent, or any object that can be serialized to JSON.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<T> PostAsync<T>(string requestUri, object content = null, string authorization = null)
        {
            var result = await PostAsync(requestUri, content, authorization);
            return result.FromJson<T>();
        }

        /// <summary>
        /// Sends a PUT request to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the PUT request to.</param>
        /// <param name="content">The content to send in the PUT request. Can be a string, HttpContent, or any object that can be serialized to JSON.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<T> PutAsync<T>(string requestUri, object content = null, string authorization = null)
        {
            var result = await PutAsync(requestUri, content, authorization);
            return result.FromJson<T>();
        }

        /// <summary>
        /// Sends a POST request to the specified URI with a file and form data, and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the POST request to.</param>
        /// <param name="filePath">The path to the file to be included in the request.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <param name="formData">A dictionary of key-value pairs representing the form data to be included in the request.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<T> PostFileAsync<T>(string requestUri, string filePath, string authorization = null, Dictionary<string, string> formData = null)
        {
            var result = await PostFileAsync(requestUri, filePath, authorization, formData);
            return result.FromJson<T>();
        }

        /// <summary>
        /// Sends a PUT request with a file and form data to the specified URI and returns the response content as a string.
        /// </summary>
        /// <param name="requestUri">The URI to send the PUT request to.</param>
        /// <param name="filePath">The path to the file to be included in the request.</param>
        /// <param name="authorization">The authorization token to include in the request headers.</param>
        /// <param name="formData">A dictionary of key-value pairs representing the form data to be included in the request.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the response content as a string.</returns>
        public static async Task<T> PutFileAsync<T>(string requestUri, string filePath, string authorization = null, Dictionary<string, string> formData = null)
        {
            var result = await PutFileAsync(requestUri, filePath, authorization, formData);
            return result.FromJson<T>();
        }
        #endregion
    }
}
