using System;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// Points the SDK's fixed server URLs at another base: with SOLVAZO_SERVERS set,
    /// "https://HOST/path" becomes "$SOLVAZO_SERVERS/HOST/path"; unset, the URL stands.
    /// </summary>
    public static class WebServiceUrl
    {
        public static string Map(string url)
        {
            var servers = Environment.GetEnvironmentVariable("SOLVAZO_SERVERS");
            if (string.IsNullOrEmpty(servers)) return url;
            var scheme = url.IndexOf("://", StringComparison.Ordinal);
            return scheme < 0 ? url : servers.TrimEnd('/') + "/" + url.Substring(scheme + 3);
        }
    }
}
