/*
 * Shapes the JSON exchanged with a remote automation API: the token reply from authentication,
 * paged automation listings, the groups and routes of a project, and the credential parameter
 * sets. The property names are written in the API's own casing, so renaming one changes the key
 * that a name-based serializer reads or writes. The listing replies share one envelope of links,
 * content, metrics and page, which JobsResponse and TenantsResponse reuse.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DevApi.ApiClientModel
{
    /// <summary>
    /// The token reply; expires_in and status are left exactly as the API sends them.
    /// </summary>
    public class AuthResponse
    {
        public int expires_in { get; set; }
        public string access_token { get; set; }
        public int status { get; set; }
    }
    /// <summary>
    /// One page of automations; page gives the position within the whole listing and metrics
    /// carries two counters, limit and current.
    /// </summary>
    public class AutomationsResponse
    {
        public List<string> links { get; set; }
        public List<ContentAutomations> content { get; set; }
        public Metrics metrics { get; set; }
        public Page page { get; set; }
    }
    public class ContentAutomations
    {
        public string _id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string repository_id { get; set; }
        public string repository_name { get; set; }
        public List<string> connectors { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
    }

    public class AutomationByProjectID
    {
        /// <summary>
        /// Groups arrive as a list of lists, so the outer index picks a set of groups and the inner
        /// one a single group.
        /// </summary>
        public List<List<Group>> groups { get; set; }
    }
    public class Group
    {
        public string id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string path { get; set; }
        public string mode { get; set; }
        public List<Route> routes { get; set; }
    }

    /// <summary>
    /// A route carries both raw and content as strings, with deep as an integer depth field.
    /// </summary>
    public class Route
    {
        public string id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string path { get; set; }
        public string mode { get; set; }
        public int deep { get; set; }
        public string raw { get; set; }
        public string content { get; set; }
    }

    public class Metrics
    {
        public int limit { get; set; }
        public int current { get; set; }
    }
    /// <summary>
    /// Paging state for a listing reply; totalPages and totalElements describe the whole result,
    /// while current and size describe this page.
    /// </summary>
    public class Page
    {
        public int current { get; set; }
        public int size { get; set; }
        public int totalElements { get; set; }
        public int totalPages { get; set; }
    }
    /// <summary>
    /// Each Params class adds partner credentials on top of the shared RALSAZO_* login fields in
    /// ParamsBase. The property names serve as the parameter keys.
    /// </summary>
    public class ParamsMagazineLuiza : ParamsBase
    {
        public string RALSAZO_MAGALU_TOKEN { get; set; }
    }
    /// <summary>
    /// Adds three credential values: a client ID, a client secret and a refresh token.
    /// </summary>
    public class ParamsMercadoLivre : ParamsBase
    {
        public string RALSAZO_MELI_CLIENT_ID { get; set; }
        public string RALSAZO_MELI_CLIENT_SECRET { get; set; }
        public string RALSAZO_MELI_REFRESH_TOKEN { get; set; }
    }

    public class ParamsB2W : ParamsBase
    {
        public string RALSAZO_B2W_EMAIL { get; set; }
        public string RALSAZO_B2W_KEY { get; set; }
    }

    public class ParamsViaVarejo : ParamsBase
    {
        public string RALSAZO_VIAVAREJO_CLIENT_ID { get; set; }
        public string RALSAZO_VIAVAREJO_TOKEN { get; set; }
    }
    public class ParamsBling : ParamsBase
    {
        public string RALSAZO_BLING_TOKEN { get; set; }
    }
    public class ParamsContaAzul : ParamsBase
    {
        public string RALSAZO_CONTA_AZUL_REFRESH_TOKEN { get; set; }
    }
}
