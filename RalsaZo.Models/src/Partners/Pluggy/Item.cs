/*
 * Represents a Pluggy item that embeds its full Connector, keeps its status and timestamps as raw
 * strings, and counts consecutive failed login attempts as an int.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Pluggy
{
    public class Item
    {
        public string id { get; set; }
        public Connector connector { get; set; }
        public string createdAt { get; set; }
        public string updatedAt { get; set; }
        public string status { get; set; }
        public string executionStatus { get; set; }
        public string lastUpdatedAt { get; set; }
        public int consecutiveFailedLoginAttempts { get; set; }
        public List<string> products { get; set; }
    }
}
