namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// libcurl easy options (CURLoption); values as in curl.h (long 0, pointer 10000 + number).
    /// </summary>
    public enum CURLOption
    {
        URL = 10002,
        HTTPHEADER = 10023,
        SSLCERT = 10025,
        KEYPASSWD = 10026,
        POSTFIELDSIZE = 60,
        SSL_VERIFYPEER = 64,
        SSL_VERIFYHOST = 81,
        SSLCERTTYPE = 10086,
        SSLKEY = 10087,
        SSLKEYTYPE = 10088,
        SSLENGINE = 10089,
        TIMEOUT_MS = 155,
        COPYPOSTFIELDS = 10165
    }
}
