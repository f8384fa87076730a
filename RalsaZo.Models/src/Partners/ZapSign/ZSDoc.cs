/*
 * Shapes for a document-signing API. DocList is one page of document summaries with links to the
 * next and previous pages. DocCreate and SignerCreate describe a new document and its signers.
 * WebhookDoc extends Doc with the event type and the signer who signed.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.ZapSign
{
    public class DocList
    {
        public int count { get; set; }
        public string next { get; set; }
        public string previous { get; set; }
        public List<DocSummary> results { get; set; }
    }

    public class DocCreate
    {
        public bool sandbox { get; set; }
        /// <summary>
        /// Getter-only and returns a fixed string, so every created document carries the same name,
        /// and callers cannot set it.
        /// </summary>
        public string name { get => "Termos de Responsanilidade"; }
        public string base64_pdf { get; set; }
        public List<SignerCreate> signers { get; set; }
        public string brand_name { get; set; }
        public string external_id { get; set; }
        public string folder_path { get; set; }
        public string created_by { get; set; }
        /// <summary>
        /// Nullable, so it can be left unset, unlike the bool flags, which default to false.
        /// </summary>
        public DateTime? date_limit_to_sign { get; set; }
        public bool signature_order_active { get; set; }
        public List<string> observers { get; set; }
    }

    public class SignerCreate
    {
        public string external_id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public bool send_automatic_email { get; set; }
        public bool send_automatic_whatsapp { get; set; }
        public string custom_message { get; set; }
        public bool lock_email { get; set; }
        public bool lock_phone { get; set; }
        public string phone_country { get; set; }
        public string phone_number { get; set; }
        public string auth_mode { get; set; }
    }

    public class WebhookDoc: Doc
    {
        public string event_type { get; set; }
        public Signer signer_who_signed { get; set; }
    }
}
