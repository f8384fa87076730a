/*
 * Models an institution status webhook: meta (unsubscribe and documentation strings plus
 * generation time), the page with its status indicator and description, and one incident. The
 * incident carries name, status and impact, scheduling flags and times, postmortem fields, an
 * array of updates and an array of components.
 */
using System;

namespace RalsaZo.Models.Partners.Belvo
{
    public class Meta
    {
        public string unsubscribe { get; set; }
        public string documentation { get; set; }
        public DateTime generated_at { get; set; }
    }

    public class Page
    {
        public string id { get; set; }
        public string status_indicator { get; set; }
        public string status_description { get; set; }
    }

    

    /// <summary>
    /// Declares no members, so an incident's metadata keeps no content.
    /// </summary>
    public class Metadata
    {
    }

    public class Incident
    {
        public string name { get; set; }
        public string status { get; set; }
        /// <summary>
        /// created_at, updated_at and started_at are non-nullable DateTime and read DateTime's
        /// default when unset, while the other timestamps are strings that can stay null.
        /// </summary>
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public string monitoring_at { get; set; }
        public string resolved_at { get; set; }
        public string impact { get; set; }
        public string shortlink { get; set; }
        public string scheduled_for { get; set; }
        public string scheduled_until { get; set; }
        public bool scheduled_remind_prior { get; set; }
        public string scheduled_reminded_at { get; set; }
        public string impact_override { get; set; }
        public bool scheduled_auto_in_progress { get; set; }
        public bool scheduled_auto_completed { get; set; }
        public Metadata metadata { get; set; }
        public DateTime started_at { get; set; }
        public string id { get; set; }
        public string page_id { get; set; }
        public Incident_Updates[] incident_updates { get; set; }
        public string postmortem_body { get; set; }
        public string postmortem_body_last_updated_at { get; set; }
        public bool postmortem_ignored { get; set; }
        public string postmortem_published_at { get; set; }
        public bool postmortem_notified_subscribers { get; set; }
        public bool postmortem_notified_twitter { get; set; }
        public Component[] components { get; set; }
    }

    public class InstitutionStatusWebhook
    {
        public Meta meta { get; set; }
        public Page page { get; set; }
        public Incident incident { get; set; }
    }

}
