/*
 * Holds the job listing reply, which uses the same links, metrics and page envelope as the
 * automation and tenant listings, plus full automation and tenant documents. Fields whose shape
 * varies are typed as Object, so Newtonsoft keeps whatever JSON arrives there.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DevApi.ApiClientModel
{
    public class JobsResponse
    {
        public List<string> links { get; set; }
        public List<ContentJobs> content { get; set; }
        public Metrics metrics { get; set; }
        public Page page { get; set; }
    }
    /// <summary>
    /// One job; automation_id and tenant_id are plain strings here, while Automation_Id and
    /// Tenant_Id hold the full documents.
    /// </summary>
    public class ContentJobs
    {
        public string _id { get; set; }
        public string status { get; set; }
        public bool? deployed { get; set; }
        public string company_id { get; set; }
        public string allow_notification { get; set; }
        public string automation_id { get; set; }
        public string deploy_path { get; set; }
        public string file_id { get; set; }
        public string name { get; set; }
        public string tenant_id { get; set; }
        /// <summary>
        /// Typed as Object so any JSON value deserializes; with Newtonsoft it arrives as a JToken
        /// such as a JValue or JArray that callers must inspect.
        /// </summary>
        public Object time_hour { get; set; }
        public string time_type { get; set; }
        public string time_value { get; set; }

        /// <summary>
        /// The JSON key is params, a reserved C# keyword, so the attribute maps it onto _params;
        /// removing it would leave this property unfilled.
        /// </summary>
        [JsonProperty("params")]
        public Object _params { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
    }
    

    /// <summary>
    /// A full automation record, with connectors as an array rather than the List used in
    /// ContentAutomations.
    /// </summary>
    public class Automation_Id
    {
        
        public string _id { get; set; }
        public string type { get; set; }
        public string[] connectors { get; set; }
        public string name { get; set; }
        public string company_id { get; set; }
        public string repository_name { get; set; }
        public string repository_id { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public int __v { get; set; }
    }

    /// <summary>
    /// A full tenant record with the same fields as ContentTenants.
    /// </summary>
    public class Tenant_Id
    {
        
        public string _id { get; set; }
        public bool main { get; set; }
        public List<string> tags { get; set; }
        public string status { get; set; }
        public string contact { get; set; }
        public string company_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public int __v { get; set; }
    }
    
}
