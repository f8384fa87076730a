namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// Result code of libcurl (CURLcode); values as in curl.h.
    /// </summary>
    public enum CURLCode
    {
        CURLE_OK = 0,
        CURLE_OPERATION_TIMEDOUT = 28,
        CURLE_SSL_CERTPROBLEM = 58
    }
}
