/*
 * Holds an inquiry's outcome; unlike the send and cancel results it carries a numeric Code, which
 * Converter turns into a string.
 */
namespace RalsaZo.Utils.ZenvoVoHelper
{
    public class InquireResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public int Code { get; set; }
        public string SentXml { get; set; }
        public string SentXmlUrl { get; set; }
        public string ReceivedXml { get; set; }
    }
}
