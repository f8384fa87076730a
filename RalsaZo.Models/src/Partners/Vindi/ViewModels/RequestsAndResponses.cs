/*
 * Request and response envelopes for the billing service's REST resources. Each response derives
 * from BaseResponse and adds one property, either a single entity or a list, named after the JSON
 * key that wraps it, such as customer or customers. List requests add no members: most derive from
 * ListRequest, and those for children of one parent record derive from ListFromIDRequest. The
 * create and update requests carry writable fields for product items and subscriptions.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    /// <summary>
    /// Adds nothing to ListRequest; this holds for every other *ListRequest type below that derives
    /// from ListRequest.
    /// </summary>
    public class CustomerListRequest : ListRequest
    {
    }

    /// <summary>
    /// The entity is under the key customer, so the property must keep that exact name to bind; the
    /// other single-entity responses follow the same pattern with their own keys.
    /// </summary>
    public class CustomerResponse : BaseResponse
    {
        public Customer customer { get; set; }
    }

    public class CustomerListResponse : BaseResponse
    {
        /// <summary>
        /// An empty result is an empty list when the key is present and null when it is absent, so
        /// callers check for both.
        /// </summary>
        public List<Customer> customers { get; set; }
    }

    public class PlanListRequest : ListRequest
    {
    }

    /// <summary>
    /// Derives from ListFromIDRequest, as do SubscriptionProductItemListRequest and
    /// NotificationItemListRequest, each listing children of one parent record.
    /// </summary>
    public class PlanItemListRequest : ListFromIDRequest
    {
    }

    public class PlanResponse : BaseResponse
    {
        public Plan plan { get; set; }
    }

    public class PlanListResponse : BaseResponse
    {
        public List<Plan> plans { get; set; }
    }

    public class PlanItemListResponse : BaseResponse
    {
        public List<PlanItem> plan_items { get; set; }
    }

    public class ProductListRequest : ListRequest
    {
    }

    public class ProductResponse : BaseResponse
    {
        public Product product { get; set; }
    }

    public class ProductListResponse : BaseResponse
    {
        public List<Product> products { get; set; }
    }

    public class PaymentMethodListRequest : ListRequest
    {
    }

    public class PaymentMethodResponse : BaseResponse
    {
        public PaymentMethod payment_method { get; set; }
    }

    public class PaymentMethodListResponse : BaseResponse
    {
        public List<PaymentMethod> payment_methods { get; set; }
    }

    public class DiscountResponse : BaseResponse
    {
        public Discount discount { get; set; }
    }

    /// <summary>
    /// product_id and quantity are plain ints, so an unset value is 0 rather than null; cycles is
    /// nullable and stays null when not given.
    /// </summary>
    public class ProductItemCreateRequest
    {
        public int product_id { get; set; }
        public int? cycles { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// The create schema takes a double price, while responses report prices as decimal?
        /// through PricingSchema; discounts reuse the Discount entity type.
        /// </summary>
        public PricingSchemaCreateRequest pricing_schema { get; set; }
        public List<Discount> discounts { get; set; }
    }

    public class PricingSchemaCreateRequest
    {
        /// <summary>
        /// double, unlike the decimal price in PricingSchemaUpdate and PricingSchema; an unset
        /// price is 0.
        /// </summary>
        public double price { get; set; }
        public string schema_type { get; set; }
    }

    public class SubscriptionListRequest : ListRequest
    {
    }

    public class SubscriptionProductItemListRequest : ListFromIDRequest
    {
    }

    /// <summary>
    /// installments, billing_trigger_day and invoice_split are non-nullable, so a partly filled
    /// request holds 0 or false for them rather than null; the strings and payment_profile stay
    /// null when unset.
    /// </summary>
    public class SubscriptionUpdateRequest
    {
        public string code { get; set; }
        public string payment_method_code { get; set; }
        public int installments { get; set; }
        public string billing_trigger_type { get; set; }
        public int billing_trigger_day { get; set; }
        /// <summary>
        /// metadata is a single string here, not a structured object.
        /// </summary>
        public string metadata { get; set; }
        public PaymentProfileCreateRequest payment_profile { get; set; }
        public bool invoice_split { get; set; }
    }

    /// <summary>
    /// Creation returns the new subscription together with a bill; either stays null when its key
    /// is absent.
    /// </summary>
    public class SubscriptionCreateResponse : BaseResponse
    {
        public Subscription subscription { get; set; }
        public Bill bill { get; set; }
    }

    public class SubscriptionResponse : BaseResponse
    {
        public Subscription subscription { get; set; }
    }

    public class SubscriptionListResponse : BaseResponse
    {
        public List<Subscription> subscriptions { get; set; }
    }

    /// <summary>
    /// Lists ProductItem, the same type nested in Usage, so pricing_schema and discounts bind in
    /// the same way in both places.
    /// </summary>
    public class SubscriptionProductItemListResponse : BaseResponse
    {
        public List<ProductItem> product_items { get; set; }
    }

    public class ProductItemResponse : BaseResponse
    {
        public ProductItem product_item { get; set; }
    }

    public class PeriodListRequest : ListRequest
    {
    }

    public class PeriodResponse : BaseResponse
    {
        public Period period { get; set; }
    }

    public class PeriodListResponse : BaseResponse
    {
        public List<Period> periods { get; set; }
    }

    /// <summary>
    /// Usage list for a period; each Usage may embed its ProductItem and Bill.
    /// </summary>
    public class PeriodUsageListResponse : BaseResponse
    {
        public List<Usage> usages { get; set; }
    }

    public class BillListRequest : ListRequest
    {
    }

    public class BillResponse : BaseResponse
    {
        public Bill bill { get; set; }
    }

    public class BillListResponse : BaseResponse
    {
        public List<Bill> bills { get; set; }
    }

    /// <summary>
    /// Bill items use BillItem, whose pricing_schema is the shared PricingSchema type.
    /// </summary>
    public class BillItemListResponse : BaseResponse
    {
        public List<BillItem> bill_items { get; set; }
    }

    public class BillItemResponse : BaseResponse
    {
        public BillItem bill_item { get; set; }
    }

    public class ChargeListRequest : ListRequest
    {
    }

    public class ChargeResponse : BaseResponse
    {
        public Charge charge { get; set; }
    }

    public class ChargeListResponse : BaseResponse
    {
        public List<Charge> charges { get; set; }
    }

    public class TransactionListRequest : ListRequest
    {
    }

    public class TransactionResponse : BaseResponse
    {
        public Transaction transaction { get; set; }
    }

    public class TransactionListResponse : BaseResponse
    {
        public List<Transaction> transactions { get; set; }
    }

    public class PaymentProfileListRequest : ListRequest
    {
    }

    public class PaymentProfileResponse : BaseResponse
    {
        public PaymentProfile payment_profile { get; set; }
    }

    public class PaymentProfileListResponse : BaseResponse
    {
        public List<PaymentProfile> payment_profiles { get; set; }
    }

    public class UsageResponse : BaseResponse
    {
        public Usage usage { get; set; }
    }

    public class InvoiceListRequest : ListRequest
    {
    }

    public class InvoiceResponse : BaseResponse
    {
        public Invoice invoice { get; set; }
    }

    public class InvoiceListResponse : BaseResponse
    {
        public List<Invoice> invoices { get; set; }
    }

    public class MovementResponse : BaseResponse
    {
        public Movement movement { get; set; }
    }

    public class MessageListRequest : ListRequest
    {
    }

    public class MessageResponse : BaseResponse
    {
        public Message message { get; set; }
    }

    public class MessageListResponse : BaseResponse
    {
        public List<Message> messages { get; set; }
    }

    public class ExportBatchListRequest : ListRequest
    {
    }

    public class ExportBatchResponse : BaseResponse
    {
        public ExportBatch export_batch { get; set; }
    }

    public class ExportBatchListResponse : BaseResponse
    {
        public List<ExportBatch> export_batches { get; set; }
    }

    public class ImportBatchListRequest : ListRequest
    {
    }

    public class ImportBatchResponse : BaseResponse
    {
        public ImportBatch import_batch { get; set; }
    }

    public class ImportBatchListResponse : BaseResponse
    {
        public List<ImportBatch> import_batches { get; set; }
    }

    public class IssueListRequest : ListRequest
    {
    }

    public class IssueResponse : BaseResponse
    {
        public Issue issue { get; set; }
    }

    public class IssueListResponse : BaseResponse
    {
        public List<Issue> issues { get; set; }
    }

    public class NotificationListRequest : ListRequest
    {
    }

    public class NotificationItemListRequest : ListFromIDRequest
    {
    }

    public class NotificationResponse : BaseResponse
    {
        public Notification notification { get; set; }
    }

    /// <summary>
    /// Single-item and list forms of NotificationItem, each pairing an item_type string with an
    /// item_id.
    /// </summary>
    public class NotificationItemResponse : BaseResponse
    {
        public NotificationItem notification_item { get; set; }
    }

    public class NotificationListResponse : BaseResponse
    {
        public List<Notification> notifications { get; set; }
    }

    public class NotificationItemListResponse : BaseResponse
    {
        public List<NotificationItem> notification_items { get; set; }
    }

    public class MerchantListRequest : ListRequest
    {
    }

    public class MerchantResponse : BaseResponse
    {
        public Merchant merchant { get; set; }
    }

    public class MerchantListResponse : BaseResponse
    {
        public List<Merchant> merchants { get; set; }
    }

    public class MerchantUserListRequest : ListRequest
    {
    }

    public class MerchantUserResponse : BaseResponse
    {
        public MerchantUser merchant_user { get; set; }
    }

    public class MerchantUserListResponse : BaseResponse
    {
        public List<MerchantUser> merchant_users { get; set; }
    }

    public class RoleListRequest : ListRequest
    {
    }

    /// <summary>
    /// Roles come only as a list here, with no single-role response type.
    /// </summary>
    public class RoleListResponse : BaseResponse
    {
        public List<Role> roles { get; set; }
    }

    /// <summary>
    /// User has only a single-entity response, with no matching list request or list response.
    /// </summary>
    public class UserResponse : BaseResponse
    {
        public User user { get; set; }
    }
}
