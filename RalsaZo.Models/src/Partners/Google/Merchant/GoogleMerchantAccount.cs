/*
 * Data shapes for a merchant account integration: account details with users, ad-account links and
 * business information, account and product status with their issues, product records, batch
 * wrappers, report entries and paged result lists. Several types expose ToResource, which copies
 * their properties into anonymous objects with lower-camel member names, and
 * GoogleMerchantBusinessInformation nests the customer service and address resources inside its
 * own. GoogleMerchantProduct adds two helpers that turn availability and code into outgoing values
 * and throw when they cannot. GoogleMerchantCustomBatch accepts only entry types derived from
 * GoogleMerchantSerializable, such as GoogleMerchantProductBatchEntry.
 */
namespace RalsaZo.Models.Partners.Google.Merchant
{
    using System;
    using System.Collections.Generic;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Partners.Google.SiteVerification;

    /// <summary>
    /// Account record; ID and LinkedAggregateMerchantID are nullable, so a missing value is null
    /// rather than 0, and AdsLinks and Users have no initializer and stay null until assigned.
    /// </summary>
    public class GoogleMerchantAccount
    {
        public long? ID { get; set; }

        public string Name { get; set; }

        public string WebsiteURL { get; set; }

        public bool AdultContent { get; set; }

        public List<GoogleMerchantAdwordsLink> AdsLinks { get; set; }

        public List<GoogleMerchantUser> Users { get; set; }

        public GoogleMerchantBusinessInformation BusinessInformation { get; set; }

        public bool WebsiteSaved { get; set; }

        public GoogleMerchantAccountSiteType SiteType { get; set; }

        public GoogleMerchantAccountType Type { get; set; }

        public long? LinkedAggregateMerchantID { get; set; }
    }

    /// <summary>
    /// Pairs an aggregator ID with a merchant ID, either of which may be null.
    /// </summary>
    public class GoogleMerchantAccountIdentifier
    {
        public long? AggregatorId { get; set; }

        public long? MerchantId { get; set; }
    }

    public class GoogleMerchantAccountInformation
    {
        public List<GoogleMerchantAccountIdentifier> AccountIdentifiers { get; set; }
    }

    /// <summary>
    /// An issue reported against a whole account, with severity, country and all other details kept
    /// as plain strings.
    /// </summary>
    public class GoogleMerchantAccountLevelIssue
    {
        public string ID { get; set; }

        public string Title { get; set; }

        public string Severity { get; set; }

        public string Detail { get; set; }

        public string Documentation { get; set; }

        public string Country { get; set; }
    }

    public class GoogleMerchantAccountStatus
    {
        /// <summary>
        /// Starts both the issue list and the claim-method list empty, so status can be filled in
        /// by adding entries.
        /// </summary>
        public GoogleMerchantAccountStatus()
        {
            this.AccountLevelIssues = new List<GoogleMerchantAccountLevelIssue>();
            this.WebsiteClaimMethods = new List<GoogleMerchantWebsiteClaimMethod>();
        }

        public long AccountID { get; set; }

        public bool WebsiteVerified { get; set; }

        public bool WebsiteClaimed { get; set; }

        public bool HasLinkedAdwords { get; set; }

        public bool CanLinkAdwords { get; set; }

        public List<GoogleMerchantAccountLevelIssue> AccountLevelIssues { get; set; }

        public List<GoogleMerchantWebsiteClaimMethod> WebsiteClaimMethods { get; set; }
    }

    public class GoogleMerchantAdwordsLink
    {
        public long AdsID { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Builds an anonymous object with members adsId and status taken from this link.
        /// </summary>
        public object ToResource()
        {
            return new
            {
                adsId = AdsID,
                status = Status,
            };
        }
    }

    public class GoogleMerchantApplication
    {
        public string SigninURL { get; set; }
    }

    public class GoogleMerchantBusinessInformation
    {
        public string PhoneNumber { get; set; }

        public GoogleMerchantCustomerService CustomerService { get; set; }

        public GoogleMerchantAddress Address { get; set; }

        /// <summary>
        /// Nests the customer service and address resources; if either is null, the
        /// null-conditional call gives null for that member instead of throwing. For example, with
        /// only PhoneNumber set, the result has phone set and customerService and address null.
        /// </summary>
        public object ToResource()
        {
            return new
            {
                phone = PhoneNumber,
                customerService = CustomerService?.ToResource(),
                address = Address?.ToResource()
            };
        }
    }

    public class GoogleMerchantClientConfiguration
    {
        public GoogleMerchantAccount Account { get; set; }

        public string RefreshToken { get; set; }
    }

    /// <summary>
    /// Adds a list of multi-client accounts and a redirect URI on top of the inherited client ID,
    /// secret and refresh token.
    /// </summary>
    public class GoogleMerchantConfiguration : GoogleConfiguration
    {

        public List<GoogleMerchantMultiClientAccount> MCACollection { get; set; }

        public string RedirectUri { get; set; }
    }

    /// <summary>
    /// Wraps batch entries; the constraint admits only GoogleMerchantSerializable subclasses, and
    /// Entries starts as an empty list.
    /// </summary>
    [IgnoreAngularGenerator]
    public class GoogleMerchantCustomBatch<T> where T : GoogleMerchantSerializable
    {
        public GoogleMerchantCustomBatch()
        {
            this.Entries = new List<T>();
        }

        public List<T> Entries { get; set; }
    }

    public class GoogleMerchantCustomerService
    {
        public string URL { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        /// <summary>
        /// Maps URL, Email and PhoneNumber to url, email and phone, emitting null for any that are
        /// unset.
        /// </summary>
        public object ToResource()
        {
            return new
            {
                email = Email,
                phone = PhoneNumber,
                url = URL,
            };
        }
    }

    /// <summary>
    /// Groups an account, its status and its product summaries into one object; no lists are
    /// created here.
    /// </summary>
    public class GoogleMerchantDashboard
    {
        public GoogleMerchantAccount Account { get; set; }

        public GoogleMerchantAccountStatus AccountStatus { get; set; }

        public List<GoogleMerchantProductSummary> ProductSummaries { get; set; }
    }

    public class GoogleMerchantDestinationStatus
    {
        public string Destination { get; set; }

        public string Status { get; set; }
    }

    /// <summary>
    /// Holds a multi-client account ID with its own refresh token and site type.
    /// </summary>
    public class GoogleMerchantMultiClientAccount
    {
        public long ID { get; set; }

        public string RefreshToken { get; set; }

        public GoogleMerchantAccountSiteType SiteType { get; set; }
    }

    /// <summary>
    /// Product record carrying local integer IDs (GoogleMerchantProductID, ItemID, an optional
    /// ItemGridID) alongside string IDs and listing fields, plus both a summary Status and a
    /// DetailedStatus.
    /// </summary>
    public class GoogleMerchantProduct
    {
        public int GoogleMerchantProductID { get; set; }

        public int ItemID { get; set; }

        public int? ItemGridID { get; set; }

        public string ID { get; set; }

        public string ProductID { get; set; }

        public string Code { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        public string ImageLink { get; set; }

        public GoogleMerchantProductAvailability Availability { get; set; }

        public decimal Price { get; set; }

        public string Brand { get; set; }

        public bool IdentifierExists { get; set; }

        public GoogleMerchantProductStatuses Status { get; set; }

        public GoogleMerchantProductStatus DetailedStatus { get; set; }

        public string Color { get; set; }

        public string Size { get; set; }

        /// <summary>
        /// Maps IN_STOCK, OUT_OF_STOCK and PREORDER to lowercase phrases with spaces, e.g.
        /// OUT_OF_STOCK gives "out of stock"; any other Availability value falls out of the switch
        /// and throws InvalidOperationException.
        /// </summary>
        public string GetAvailabilityString()
        {
            switch (this.Availability)
            {
                case GoogleMerchantProductAvailability.IN_STOCK:
                    return "in stock";
                case GoogleMerchantProductAvailability.OUT_OF_STOCK:
                    return "out of stock";
                case GoogleMerchantProductAvailability.PREORDER:
                    return "preorder";
            }

            throw new InvalidOperationException(message: "O status do produto não é reconhecido pelo Google.");
        }

        /// <summary>
        /// Returns Code as the offer ID; only Code is checked, and a null or empty Code throws
        /// InvalidOperationException instead of returning a blank ID.
        /// </summary>
        public string GetOfferID()
        {
            if (!string.IsNullOrEmpty(this.Code))
                return this.Code;

            throw new InvalidOperationException(message: "Não é possível determinar o código do produto. GTIN e MPN não preenchidos!");
        }
    }

    /// <summary>
    /// One batch entry addressed to a merchant, with a method string and a product ID; BatchID is
    /// nullable and may be left null.
    /// </summary>
    public class GoogleMerchantProductBatchEntry : GoogleMerchantSerializable
    {
        public long? BatchID { get; set; }

        public long MerchantID { get; set; }

        public string Method { get; set; }

        public string ProductID { get; set; }

        public GoogleMerchantProduct Product { get; set; }
    }

    public class GoogleMerchantProductLevelIssue
    {
        public string Code { get; set; }

        public string Servability { get; set; }

        public string Resolution { get; set; }

        public string AttributeName { get; set; }

        public string Destination { get; set; }

        public string Description { get; set; }

        public string Detail { get; set; }

        public string Documentation { get; set; }
    }

    public class GoogleMerchantProductReport
    {
        /// <summary>
        /// Starts a report for one product with an empty entry list and stores the given product
        /// reference as is.
        /// </summary>
        public GoogleMerchantProductReport(GoogleMerchantProduct product)
        {
            this.Product = product;
            this.Entries = new List<GoogleMerchantProductReportEntry>();
        }

        public GoogleMerchantProduct Product { get; set; }

        public List<GoogleMerchantProductReportEntry> Entries { get; set; }
    }

    /// <summary>
    /// One dated metrics sample; Cost and Ctr are decimal while impressions, clicks and conversions
    /// are whole numbers.
    /// </summary>
    public class GoogleMerchantProductReportEntry
    {
        public long Impressions { get; set; }

        public long Clicks { get; set; }

        public decimal Cost { get; set; }

        public decimal Ctr { get; set; }

        public long Conversions { get; set; }

        public decimal ConversionValue { get; set; }

        public DateTime Date { get; set; }
    }

    /// <summary>
    /// Detailed product status with item-level issues and per-destination statuses; neither list is
    /// initialized here.
    /// </summary>
    public class GoogleMerchantProductStatus
    {
        public string ProductID { get; set; }

        public string Title { get; set; }

        public string Link { get; set; }

        public List<GoogleMerchantProductLevelIssue> ItemLevelIssues { get; set; }

        public List<GoogleMerchantDestinationStatus> DestinationStatuses { get; set; }
    }

    public class GoogleMerchantProductSummary
    {
        public string Title { get; set; }

        public string ImageLink { get; set; }

        public decimal Price { get; set; }

        public GoogleMerchantProductStatuses Status { get; set; }
    }

    /// <summary>
    /// Value is kept as a string, not a number, and is emitted as value alongside currency.
    /// </summary>
    public class GoogleMerchantProductValue
    {
        public string Currency { get; set; }

        public string Value { get; set; }

        public object ToResource()
        {
            return new
            {
                currency = Currency,
                value = Value,
            };
        }
    }

    /// <summary>
    /// One page of resources of type T plus the token returned for the next page; Resources is not
    /// initialized here.
    /// </summary>
    [IgnoreAngularGenerator]
    public class GoogleMerchantResources<T>
    {
        public List<T> Resources { get; set; }

        public string NextPageToken { get; set; }
    }

    /// <summary>
    /// Abstract base with a protected constructor and no members, so only derived types can be
    /// created; in this code it serves as the constraint on GoogleMerchantCustomBatch.
    /// </summary>
    [IgnoreAngularGenerator]
    public abstract class GoogleMerchantSerializable
    {
        protected GoogleMerchantSerializable()
        {
        }
    }

    /// <summary>
    /// Flags for account, website verification, issues and product state, kept as independent
    /// booleans that nothing here derives from Account or ProductSummaries.
    /// </summary>
    public class GoogleMerchantSummary
    {
        public GoogleMerchantAccount Account { get; set; }

        public bool HasAccount { get; set; }

        public bool HasVerifiedWebsite { get; set; }

        public bool HasIssues { get; set; }

        public bool HasProducts { get; set; }

        public bool HasActiveProducts { get; set; }

        public List<GoogleMerchantProductSummary> ProductSummaries { get; set; }
    }

    public class GoogleMerchantUser
    {
        public string EmailAddress { get; set; }

        public bool Admin { get; set; }

        public bool? OrderManager { get; set; }

        public bool? PaymentsAnalyst { get; set; }

        public bool? PaymentsManager { get; set; }

        /// <summary>
        /// Admin is always emitted as a concrete bool, while the three nullable role flags come out
        /// as null when unset, so unset and false stay distinct.
        /// </summary>
        public object ToResource()
        {
            return new
            {
                emailAddress = EmailAddress,
                admin = Admin,
                orderManager = OrderManager,
                paymentsManager = PaymentsManager,
                paymentsAnalyst = PaymentsAnalyst
            };
        }
    }

    /// <summary>
    /// A website claim method with its token and a file held as a Base64 string.
    /// </summary>
    public class GoogleMerchantWebsiteClaimMethod
    {
        public VerificationMethods Method { get; set; }

        public string Token { get; set; }

        public string FileBase64 { get; set; }
    }
}
