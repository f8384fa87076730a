using System;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// Flags of curl_global_init; values as in curl.h.
    /// </summary>
    [Flags]
    public enum CURLGlobal
    {
        ALL = 3
    }
}
