/*
 * Passes a trimmed URI to Process.Start after checking that it parses as an absolute Uri; empty,
 * malformed or failing input is silently ignored.
 */
using System;
using System.Diagnostics;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// UriService
    /// </summary>
    public class UriService
    {
        /// <summary>
        /// Open uri
        /// </summary>
        /// <param name="uri">Uri string</param>
        public void Open(string uri)
        {
            uri = uri.Trim();
            if (uri == string.Empty) return;
            try
            {
                new Uri(uri);
                Process.Start(uri);
            }
            catch { }
        }
    }
}
