/*
 * Describes one campaign: id, name, content, optional schedule, sent flag and its messages.
 */
namespace RalsaZo.Models.Partners
{
    using System;
    using System.Collections.Generic;

    public class ZenviaCampaign
    {
        #region [ Fields ]

        public int ID { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// A null Schedule means no time is set.
        /// </summary>
        public DateTime? Schedule { get; set; }

        public bool Sent { get; set; }

        public List<ZenviaMessage> Messages { get; set; }

        #endregion
    }
}
