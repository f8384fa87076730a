namespace RalsaZo.Utils.ZenvoVoHelper
{
    /// <summary>
    /// Result of sending a document through ZenvoVo: the XML sent (or where it is stored) and the
    /// XML received.
    /// </summary>
    public class SendResponse
    {
        public bool Success { get; set; }
        public string SentXml { get; set; }
        public string SentXmlUrl { get; set; }
        public string ReceivedXml { get; set; }
    }
}
