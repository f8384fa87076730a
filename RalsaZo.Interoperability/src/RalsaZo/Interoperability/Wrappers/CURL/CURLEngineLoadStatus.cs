namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// Result of the shim's enable_engine (native/curlshim.c).
    /// </summary>
    public enum CURLEngineLoadStatus
    {
        LOADED = 0,
        INITIALIZATION_ERROR = 1
    }
}
