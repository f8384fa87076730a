/*
 * Models a paged lookup result: a total count, a has_more flag and a list named contacts whose
 * items hold a title and organization_id.
 */
namespace RalsaZo.Models.Partners.RDStation.CRM
{

    public class OrganizationFromDomain
    {
        public string title { get; set; }
        public string organization_id { get; set; }
    }

    public class OrganizationFromDomainResponse
    {
        public int total { get; set; }
        public bool has_more { get; set; }
        public System.Collections.Generic.List<OrganizationFromDomain> contacts { get; set; }
    }


}
