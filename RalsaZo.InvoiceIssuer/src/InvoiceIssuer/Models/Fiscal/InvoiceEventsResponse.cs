/*
 * Models the result of querying an invoice's status and events: a success flag, the HTTP status,
 * the situation code and text, the authorization time, and a list of events. Each event has a
 * type, sequence, code, protocol and correction text.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceEventsResponse
    {
        public bool success { get; set; }
        public string description { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public string situationCode { get; set; }
        public string situationDescription { get; set; }
        public DateTimeOffset? authorizationDate { get; set; }
        public List<InvoiceEvent> events { get; set; }
        
        public class InvoiceEvent
        {
            public int type { get; set; } //(NT2016_002 - TABELA DE CÓDIGO DE EVENTO POR TIPO DE EVENTO)
            public int sequence{ get; set; }
            public string code { get; set; }
            /// <summary>
            /// Newtonsoft skips description on both serialization and deserialization, so it stays
            /// null after reading JSON unless code sets it.
            /// </summary>
            [JsonIgnore]
            public string description { get; set; }
            public string protocol { get; set; }
            public string correction { get; set; }
            public DateTimeOffset? registrationDate { get; set; }
        }
    }
}
