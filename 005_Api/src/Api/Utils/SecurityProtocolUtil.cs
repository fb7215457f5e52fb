/*
 * Adds TLS 1.2 to the process-wide protocols while keeping those already enabled.
 */
using System.Net;

namespace zalrator.Revit.Api.Utils
{
    static class SecurityProtocolUtil
    {
        internal static void Initialize()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }
}
