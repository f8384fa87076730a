/*
 * Request bodies for a CRM. An organization has a name, url, user id, segment names and custom
 * field values. A contact has emails, phones and custom field values. DealRequest has no members.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.RDStation.CRM
{
    public class OrganizationRequest
    {
        public string name { get; set; }
        public string summarizes { get; set; }
        
        public string url { get; set; }
        public string user_id { get; set; }
        public List<string> organization_segments { get; set; }
        /// <summary>
        /// Lists left unset stay null; they are not empty lists.
        /// </summary>
        public List<CustomFieldRequest> custom_fields { get; set; }
    }

    /// <summary>
    /// Used both by OrganizationRequest.custom_fields and by ContactRequest.contact_custom_fields.
    /// value is always a string, whatever the field's type.
    /// </summary>
    public class CustomFieldRequest
    {
        public string custom_field_id { get; set; }
        public string value { get; set; }
    }
    
    public class ContactRequest
    {
        public string name { get; set; }
        public string title { get; set; } 
        public List<EmailRequest> emails { get; set; }
        public List<PhoneRequest> phones { get; set; }
        public List<CustomFieldRequest> contact_custom_fields { get; set; }
    }

    public class EmailRequest
    {
        public string email { get; set; }
    }

    public class PhoneRequest
    {
        public string phone { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// No members, so an instance carries no data.
    /// </summary>
    public class DealRequest
    {
    }
}
