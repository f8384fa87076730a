/*
 * Shapes tenant traffic with the remote API: the paged tenant listing plus the request bodies that
 * create a tenant, rename or redescribe one, and change its status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DevApi.ApiClientModel
{
    public class TenantsResponse
    {
        public List<string> links { get; set; }
        public List<ContentTenants> content { get; set; }
        public Metrics metrics { get; set; }
        public Page page { get; set; }
    }
    public class ContentTenants
    {
        
        public bool main { get; set; }
        public List<string> tags { get; set; }
        public string status { get; set; }
        public string contact { get; set; }
        public string _id { get; set; }
        public string company_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public int __v { get; set; }
    }
    /// <summary>
    /// No ID is sent on create; tags is a list of plain strings.
    /// </summary>
    public class CreateTenantsRequest
    {
        public string name { get; set; }
        public string description { get; set; }
        public List<string> tags { get; set; }
    }
    /// <summary>
    /// tenant_id picks the tenant and name and description carry the new values.
    /// </summary>
    public class UpdateTenantsRequest
    {
        public string tenant_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }
    /// <summary>
    /// Sets the status string of the tenant named by tenant_id.
    /// </summary>
    public class BlockAccessRequest
    {
        public string tenant_id { get; set; }
        public string status { get; set; }
    }
}
