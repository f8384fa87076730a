/*
 * Builds a templated message notification. It holds the destination integration and recipient id,
 * the author role and the message schema, plus a template with a language and components made of
 * text parameters. NotificationResponse returns the created notification's _id alongside any
 * inherited error. Component here is a separate type from the Mundiale WhatsApp Component.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Zendesk.WhatsApp
{
    public class NotificationRequest
    {
        public Destination destination { get; set; }
        public Author author { get; set; }
        public string messageSchema { get; set; }
        public Message message { get; set; }
    }

    public class Destination
    {
        public string integrationId { get; set; }
        public string destinationId { get; set; }
    }
    public class Author
    {
        public string role { get; set; }
    }

    public class Message
    {
        public string type { get; set; }
        public Template template { get; set; }
    }

    public class Template
    {
        /// <summary>
        /// namespace is a C# keyword, so the property is named _namespace and this attribute
        /// restores the JSON name for Newtonsoft.Json. System.Text.Json ignores this attribute and
        /// would still use _namespace.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("namespace")]
        public string _namespace { get; set; }
        public string name { get; set; }
        public Language language { get; set; }
        public List<Component> components { get; set; }
    }

    public class Language
    {
        public string policy { get; set; }
        public string code { get; set; }
    }

    public class Component
    {
        public string type { get; set; }
        public List<Parameter> parameters { get; set; }
        public string sub_type { get; set; }
        public string index { get; set; }
    }

    public class Parameter
    {
        public string type { get; set; }
        public string text { get; set; }
    }

    public class NotificationResponse : BaseResponse
    {
        public Notification notification { get; set; }
    }
    public class Notification
    {
        public string _id { get; set; }
    }
}
