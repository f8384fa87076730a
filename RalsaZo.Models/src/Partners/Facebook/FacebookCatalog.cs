/*
 * Data shapes for sending catalog items in batches and for the connected account. A
 * FacebookBatchRequest carries an access token and a list of Request items, each with a
 * retailer_id and a Data payload. FacebookBatchResponse holds a list of handle strings.
 * FacebookBatchHandleResponse holds statuses, each with a total error count and errors broken down
 * by line. FacebookAccount groups the credentials, business, catalog and page of one account.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Facebook
{
    public class FacebookAccount
    {
        public bool IsActive { get; set; }
        public FacebookCredentials Credentials { get; set; }
        public FacebookManagedBusiness Business { get; set; }
        public FacebookCatalog Catalog { get; set; }
        public FacebookPage Page { get; set; }
    }

    public class FacebookBatchRequest
    {
        public string access_token { get; set; }
        public List<Request> requests { get; set; }
        public bool allow_upsert { get; set; }

        /// <summary>
        /// Starts with an empty request list, so items can be added without a null check.
        /// allow_upsert starts as true, so it must be set to false to turn it off.
        /// </summary>
        public FacebookBatchRequest()
        {
            requests = new List<Request>();
            allow_upsert = true;
        }
    }

    public class Request
    {
        public string method { get; set; }
        public string retailer_id { get; set; }
        public Data data { get; set; }

        /// <summary>
        /// Every new Request starts with the "UPDATE" method, so any other method must be set after
        /// construction.
        /// </summary>
        public Request()
        {
            method = "UPDATE";
        }
    }

    public class Data
    {
        /// <summary>
        /// JsonIgnore keeps this int out of Newtonsoft.Json output and input, so the id that goes
        /// out with each item is the string retailer_id on Request.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int retailer_id { get; set; }
        public string availability { get; set; }
        public string category { get; set; }
        public string description { get; set; }
        public string image_url { get; set; }
        public string name { get; set; }
        public string price { get; set; }
        public string currency { get; set; }
        public string condition { get; set; }
        public string url { get; set; }
        public string gtin { get; set; }
    }

    public class Shipping
    {
        public string country { get; set; }
        public string region { get; set; }
        public string service { get; set; }
        public string price_value { get; set; }
        public string price_currency { get; set; }
    }

    public class FacebookBatchResponse
    {
        public List<string> handles { get; set; }
    }

    public class FacebookBatchHandleResponse
    {
        public List<FacebookBatchHandleStatus> data { get; set; }
    }

    public class FacebookBatchHandleStatus
    {
        public string status { get; set; }
        public int errors_total_count { get; set; }
        public List<FacebookBatchHandleError> errors { get; set; }
    }

    public class FacebookBatchHandleError
    {
        public int line { get; set; }
        public string id { get; set; }
        public string message { get; set; }
    }

    public class FacebookCatalog
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class FacebookCategory
    {
        /// <summary>
        /// Subcategories point back through FacebookSubcategory.FacebookCategoryID, and nothing
        /// here checks that the two ids match.
        /// </summary>
        public int FacebookCategoryID { get; set; }
        public string FacebookCategoryName { get; set; }
        public List<FacebookSubcategory> Subcategories { get; set; }
    }

    public class FacebookConfig
    {
        public string ApiKey { get; set; }
        public string ApiSecret { get; set; }
    }

    public class FacebookCredentials
    {
        public string accessToken { get; set; }
        public int data_access_expiration_time { get; set; }
        public int expiresIn { get; set; }
        public string grantedScopes { get; set; }
        public string graphDomain { get; set; }
        public string signedRequest { get; set; }
        public string userID { get; set; }
    }

    /// <summary>
    /// A flat form that pairs an int batch item id with one error text, unlike
    /// FacebookBatchHandleError, which keeps line, id and message as separate fields.
    /// </summary>
    public class FacebookHandleError
    {
        public int FacebookBatchItemID { get; set; }
        public string FacebookBatchHandleError { get; set; }
    }

    public class FacebookManagedBusiness
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class FacebookPage
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class FacebookSubcategory
    {
        public int FacebookSubcategoryID { get; set; }
        public int FacebookCategoryID { get; set; }
        public string FacebookSubcategoryName { get; set; }
    }
}
