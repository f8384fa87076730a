/*
 * Models integration jobs. A create request names an action and type, and the create response
 * echoes them with id, store, status, timestamps and a payload of titled shelf groups. Each group
 * lists items with prices, stock, shelves, eans, images and many untyped attributes. The payload
 * response reuses the create response unchanged, and a separate request pairs a product id with a
 * stock count.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.JamesDelivery
{
    public class JamesDeliveryIntegrationJobCreateRequest
    {
        public string action { get; set; }
        public string type { get; set; }
    }
    public class JamesDeliveryIntegrationJobCreateResponse
    {
        public System.Collections.Generic.List<JamesDeliveryIntegrationJobPayLoadRequest> payload { get; set; }
        public bool inactive { get; set; }
        public string _id { get; set; }
        public string partnerToken { get; set; }
        public int storeId { get; set; }
        public string action { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
        public int __v { get; set; }
    }
    public class JamesDeliveryIntegrationJobPayLoadRequest
    {
        public string title { get; set; }
        public int mainShelf { get; set; }
        public System.Collections.Generic.List<JamesDeliveryIntegrationJobPayLoadItem> items { get; set; }
    }
    public class JamesDeliveryIntegrationJobPayLoadItem
    {
        public int product { get; set; }
        public System.Collections.Generic.List<JamesDeliveryIntegrationJobPayLoadShef> shelfList { get; set; }
        public decimal originalPrice { get; set; }
        public decimal currentPriceUnit1 { get; set; }
        public int stock { get; set; }
        public string name { get; set; }
        public string shortDescription { get; set; }
        /// <summary>
        /// long, so values above int.MaxValue (2,147,483,647), such as 13-digit codes, still fit.
        /// </summary>
        public System.Collections.Generic.List<long> eans { get; set; }
        public System.Collections.Generic.List<JamesDeliveryIntegrationJobPayLoadImage> mapOfImages { get; set; }
        /// <summary>
        /// These object-typed members accept any value, from null to a number or a nested object,
        /// so readers must check the runtime type before use.
        /// </summary>
        public object volume { get; set; }
        public object promotion_tag { get; set; }
        public bool variableWeight { get; set; }
        public object lastUpdate { get; set; }
        public object netWeightUnit { get; set; }
        public object netWeight { get; set; }
        public object heightPacking { get; set; }
        public object widthPacking { get; set; }
        public object depthPacking { get; set; }
        public object conservationInformation { get; set; }
        public bool dietProduct { get; set; }
        public object grossWeight { get; set; }
        public bool lightProduct { get; set; }
        public object brand { get; set; }
    }
    public class JamesDeliveryIntegrationJobPayLoadShef
    {
        public bool active { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Nullable, so an absent parentId is null rather than 0.
        /// </summary>
        public int? parentId { get; set; }
    }
    public class JamesDeliveryIntegrationJobPayLoadImage
    {
        public string BIG { get; set; }
        public string SMALL { get; set; }
        public string MEDIUM { get; set; }
    }
    /// <summary>
    /// Adds no members, so it has exactly the shape of JamesDeliveryIntegrationJobCreateResponse,
    /// and an instance can stand wherever the base type is expected.
    /// </summary>
    public class JamesDeliveryIntegrationJobPayLoadResponse : JamesDeliveryIntegrationJobCreateResponse
    {
    }
    public class JamesDeliveryIntegrationJobPayProductStockRequest
    {
        /// <summary>
        /// Declaring the two-argument constructor would otherwise remove the implicit parameterless
        /// one, which object initializers and new() constraints need.
        /// </summary>
        public JamesDeliveryIntegrationJobPayProductStockRequest()
        {
        }
        /// <summary>
        /// Sets both values at once; for example, new(42, 7) gives product 42 with stock 7.
        /// </summary>
        public JamesDeliveryIntegrationJobPayProductStockRequest(int product, int stock)
        {
            this.product = product;
            this.stock = stock;
        }
        public int product { get; set; }
        public int stock { get; set; }
    }
}
