/*
 * Describes one message: target, optional schedule, content, last status code and description, and
 * its source.
 */
namespace RalsaZo.Models.Partners
{
    using System;

    public class ZenviaMessage
    {
        #region [ Fields ]

        public int ID { get; set; }

        public int TargetID { get; set; }

        public DateTime? Schedule { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Nullable, so a message with no status yet holds null rather than 0.
        /// </summary>
        public int? LastStatusCode { get; set; }

        public string StatusCodeDescription { get; set; }

        public ZenviaMessageSource Source { get; set; }

        public int? SourceKey { get; set; }

        public ZenviaTarget Target { get; set; }

        #endregion
    }
}
