/*
 * Wraps HttpClient to send GET, POST, PUT and DELETE requests and to download files, adding a
 * token header when one is given. Every call builds a fresh client through DefaultClient. That
 * call also ORs TLS 1.2 into the process-wide ServicePointManager protocols. WithAuthorization
 * then adds the header. The string methods return the response body, and their generic overloads
 * pass that body to JsonExtensions.FromJson. POST and PUT bodies go through CreateHttpContent,
 * which sends strings unchanged and serializes other objects to JSON.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Strings;

namespace Http
{
    internal static class HttpHelper
    {
        // HttpClient
        public static HttpClient WithAuthorization(this HttpClient httpClient, string access_token)
        {
            // This changes the given client's DefaultRequestHeaders and returns the same client so
            // calls can be chained. A null or empty token leaves the client untouched. The header
            // name comes from StringTable entry 14; the value is entry 15 with the token appended
            // directly.
            if (!string.IsNullOrEmpty(access_token))
            {
                httpClient.DefaultRequestHeaders.Add(StringTable.DecodeString14(), StringTable.DecodeAltString15() + access_token);
            }
            return httpClient;
        }

        public static HttpClient DefaultClient()
        {
            return CreateHttpClient();
        }

        private static HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            // This setting is process-wide and is ORed in on every client creation, so it affects
            // later connections too; |= keeps any protocols already enabled.
            global::System.Net.ServicePointManager.SecurityProtocol |= global::System.Net.SecurityProtocolType.Tls12;
            return httpClient;
        }

        // GET
        public static async Task<string> GetStringAsync(string url, string token = null)
        {
            // HttpClient.GetStringAsync throws on a non-success status, so no explicit status
            // check is needed; the client is disposed once the awaited call finishes.
            using (var httpClient = DefaultClient().WithAuthorization(token))
                return await httpClient.GetStringAsync(url);
        }

        public static async Task<T> GetStringAsync<T>(string url, string token = null)
        {
            var response = await GetStringAsync(url, token);
            return JsonExtensions.FromJson<T>(response);
        }

        // POST
        public static async Task<string> PostStringAsync(string url, object data, string token = null)
        {
            using (var httpClient = DefaultClient().WithAuthorization(token))
            {
                var httpContent = CreateHttpContent(data);
                var response = await httpClient.PostAsync(url, httpContent);
                // Throws HttpRequestException on a non-2xx status before the body is read, so an
                // error response body is never returned as the result.
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                return content;
            }
        }

        public static async Task<T> PostStringAsync<T>(string url, object data, string token = null)
        {
            var response = await PostStringAsync(url, data, token);
            return JsonExtensions.FromJson<T>(response);
        }

        // PUT
        public static async Task<string> PutStringAsync(string url, object data, string token = null)
        {
            using (var httpClient = DefaultClient().WithAuthorization(token))
            {
                var httpContent = CreateHttpContent(data);
                var response = await httpClient.PutAsync(url, httpContent);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                return content;
            }
        }

        /// <summary>
        /// data defaults to null here, which CreateHttpContent turns into an empty string body.
        /// </summary>
        public static async Task<T> PutStringAsync<T>(string url, object data = null, string token = null)
        {
            var response = await PutStringAsync(url, data, token);
            return JsonExtensions.FromJson<T>(response);
        }

        // DELETE
        public static async Task<string> DeleteStringAsync(string url, string token = null)
        {
            using (var httpClient = DefaultClient().WithAuthorization(token))
            {
                var response = await httpClient.DeleteAsync(url);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                return content;
            }
        }

        public static async Task<T> DeleteStringAsync<T>(string url, string token = null)
        {
            var response = await DeleteStringAsync(url, token);
            return JsonExtensions.FromJson<T>(response);
        }


        // DOWNLOAD
        public static async Task<Stream> GetStreamAsync(string url, string token = null)
        {
            // Unlike the other methods, this client is not disposed here; the caller receives the
            // open stream and is left to dispose it.
            var httpClient = DefaultClient().WithAuthorization(token);
            return await httpClient.GetStreamAsync(url);
        }

        public static async Task<string> DownloadFileAsync(string url, string fileName = null, string token = null)
        {
            // When no name is given, the last segment of the URL path is used. A path
            // /a/b/model.rvt with a query gives model.rvt, because LocalPath excludes the query. A
            // path ending in a slash gives an empty name, and the FileStream constructor then
            // throws.
            if (string.IsNullOrWhiteSpace(fileName))
                fileName = Path.GetFileName(new Uri(url).LocalPath);

            using (var httpClient = DefaultClient().WithAuthorization(token))
            using (var stream = await httpClient.GetStreamAsync(url))
            using (var fileStream = new FileStream(fileName, FileMode.Create))
            {
                await stream.CopyToAsync(fileStream);
                // Returns the full path that FileStream resolved, not the possibly relative
                // fileName.
                return fileStream.Name;
            }
        }

        private static HttpContent CreateHttpContent(object data)
        {
            // Null becomes an empty string, so it takes the string branch and is sent as an empty
            // body.
            if (data is null)
                data = string.Empty;

            HttpContent httpContent = null;
            if (data is string dataString)
            {
                // Strings are sent with StringContent's defaults, UTF-8 and text/plain, so a JSON
                // string passed here does not get the entry-16 media type.
                httpContent = new StringContent(dataString);
            }
            else
            {
                // Other objects are serialized with JsonExtensions.ToJson and sent as UTF-8 with
                // the media type from StringTable entry 16.
                httpContent = new StringContent(JsonExtensions.ToJson(data), Encoding.UTF8, StringTable.DecodeString16());
            }

            return httpContent;
        }
    }
}
