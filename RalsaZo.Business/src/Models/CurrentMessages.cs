using System.Collections.Generic;

namespace RalsaZo.Models.General.InternalMessages
{
    /// <summary>
    /// Content of one stored message file: the last messages, the IDs already read and the GUID
    /// that changes on every write.
    /// </summary>
    public class CurrentMessages
    {
        public List<InternalMessage> Messages { get; set; }
        public List<string> ReadMessages { get; set; }
        public string UserMessageGUID { get; set; }
    }
}
