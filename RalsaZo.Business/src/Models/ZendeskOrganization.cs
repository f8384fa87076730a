using System.Collections.Generic;

namespace RalsaZo.Models.General.Zendesk
{
    /// <summary>
    /// A help desk organization as the Zendesk API reads and writes it (snake_case names).
    /// </summary>
    public class Organization
    {
        public long? id { get; set; }
        public string name { get; set; }
        public string details { get; set; }
        public List<string> domain_names { get; set; }
        public Dictionary<string, object> organization_fields { get; set; }
    }

    public class OrganizationSingle
    {
        public Organization organization { get; set; }
    }

    public class OrganizationMultiple
    {
        public List<Organization> organizations { get; set; }
    }
}
