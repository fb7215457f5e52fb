using System.Net.Http;
using System.Threading.Tasks;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// RequestUtils
    /// </summary>
    public static class RequestUtils
    {
        public static HttpClient NewHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", UserAgent);
            return httpClient;
        }
        public static async Task<string> DownloadStringAsync(string address)
        {
            using (var client = NewHttpClient())
            {
                return await client.GetStringAsync(address);
            }
        }

        public static string DownloadString(string address)
        {
            Task<string> task = Task.Run(async () => {
                return await DownloadStringAsync(address);
            });
            return task.GetAwaiter().GetResult();
        }

        static string UserAgent = typeof(RequestUtils).Assembly.GetName().Name;
    }
}
