/*
 * One CRM custom field definition: two id fields, label, order, behaviour flags, type and optional
 * timestamps.
 */
using System;

namespace RalsaZo.Models.Partners.RDStation.CRM
{
    public class CustomField
    {
        public string _id { get; set; }
        public string id { get; set; }
        /// <summary>
        /// for is a C# keyword, so this property carries a leading underscore.
        /// </summary>
        public string _for { get; set; }
        public string label { get; set; }
        public int order { get; set; }
        public bool allow_new { get; set; }
        public bool required { get; set; }
        public string type { get; set; }
        public bool unique { get; set; }
        public bool visible { get; set; }
        /// <summary>
        /// Nullable, so absent timestamps stay null and do not read DateTime.MinValue.
        /// </summary>
        public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }
    }
}
