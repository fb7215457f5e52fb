using Strings;
using System.Globalization;

namespace Contracts
{
    /// <summary>
    /// The licence messages, in Portuguese when the UI culture is Brazilian, else in English, and the activation uri.
    /// </summary>
    internal class Resource
    {
        public static Resource Instance { get; } = new Resource();

        private string uri = LazyStringTable.GetString55();

        private static bool IsBrazilian => CultureInfo.CurrentUICulture.Name.ToLowerInvariant().EndsWith(LazyStringTable.GetString61());

        public void SetUri(string uri) => this.uri = uri;

        public string GetUri() => uri;

        public string GetActivateMessage() => IsBrazilian ? LazyStringTable.GetString62() : LazyStringTable.GetString54();

        public string GetTitle() => IsBrazilian ? LazyStringTable.GetString63() : LazyStringTable.GetString56();

        public string GetDemoMessage() => IsBrazilian ? LazyStringTable.GetString64() : LazyStringTable.GetString57();

        public string GetErrorMessage() => IsBrazilian ? LazyStringTable.GetString65() : LazyStringTable.GetString58();

        public string GetExpiredMessage() => IsBrazilian ? LazyStringTable.GetString66() : LazyStringTable.GetString59();

        public string GetLoginMessage() => IsBrazilian ? LazyStringTable.GetString67() : LazyStringTable.GetString60();
    }
}
