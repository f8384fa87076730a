/*
 * A page of integrations from a list call: the integration objects, a hasMore flag and an offset,
 * plus the inherited error. Each Integration holds service-side ids and display settings. Fields
 * such as phoneNumber, pageId and businessManagerId are nullable, so an integration without them
 * deserializes with null.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Zendesk.WhatsApp
{
    public class IntegrationListResponse : BaseResponse
    {
        public List<Integration> integrations { get; set; }
        /// <summary>
        /// Together with offset, this tells a caller whether another page exists and where to
        /// continue.
        /// </summary>
        public bool hasMore { get; set; }
        public int offset { get; set; }
    }
    public class Integration
    {
        public string _id { get; set; }
        public string status { get; set; }
        public string type { get; set; }
        public string displayName { get; set; }
        public string brandId { get; set; }
        public string defaultResponderId { get; set; }
        public string brandColor { get; set; }
        public string conversationColor { get; set; }
        public string? actionColor { get; set; }
        public string displayStyle { get; set; }
        public string productLine { get; set; }
        public bool attachmentsEnabled { get; set; }
        /// <summary>
        /// Held as a list of object, so the element shape is not fixed by this model.
        /// </summary>
        public List<object> integrationOrder { get; set; }
        public string accountId { get; set; }
        public string? businessManagerId { get; set; }
        public string appId { get; set; }
        public string? phoneNumberId { get; set; }
        public string? phoneNumber { get; set; }
        public string? pageName { get; set; }
        public string? pageId { get; set; }
    }

}
