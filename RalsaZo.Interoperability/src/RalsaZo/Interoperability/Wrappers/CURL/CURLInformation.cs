namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// curl_easy_getinfo items (CURLINFO); values as in curl.h (string 0x100000, long 0x200000 + number).
    /// </summary>
    public enum CURLInformation
    {
        EFFECTIVE_URL = 0x100000 + 1,
        RESPONSE_CODE = 0x200000 + 2
    }
}
