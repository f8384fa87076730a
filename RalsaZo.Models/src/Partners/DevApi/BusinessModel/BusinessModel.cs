/*
 * Holds local settings and bookkeeping for marketplace integrations: the API address and login,
 * per-marketplace credentials with an active flag, and records that link job requests and pools to
 * external automation and job IDs. The nullable dates and IDs mark steps or links that have not
 * been filled in yet.
 */
using System;

namespace RalsaZo.Models.Partners.DevApi.BusinessModel
{
    /// <summary>
    /// Pairs an automation ID with a path and a name; the constructor is the only way to build one,
    /// as there is no parameterless constructor.
    /// </summary>
    public class AutomationsWithPath
    {

        public AutomationsWithPath(string automationID, string path, string name)
        {
            AutomationID = automationID;
            Path = path;
            Name = name;
        }

        public string AutomationID { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
    }

    public class AmazonConfiguration
    {
        public string SellerID { get; set; }
        public string MWsAuthToken { get; set; }
    }
    public class B2wConfiguration
    {
        public string User { get; set; }
        public string Token { get; set; }
        public bool IsActive { get; set; }
    }
    public class BlingConfiguration
    {
        public string KeyIntegration { get; set; }
        public bool IsActive { get; set; }
    }
    public class ContaAzulConfiguration
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public bool IsActive { get; set; }
    }
    /// <summary>
    /// The base URL and login for the remote automation API.
    /// </summary>
    public class DevApiConfig
    {
        public string ApiUrl { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
    /// <summary>
    /// Links a file ID to a path.
    /// </summary>
    public class FileConfig
    {
        public string FileID { get; set; }
        public string Path { get; set; }
    }

    public class MagazineLuizaConfiguration
    {
        public string UserApi { get; set; }
        public string KeyApi { get; set; }
        public bool IsActive { get; set; }
    }
    /// <summary>
    /// AssociationExpirationDate is nullable, so an account without a known expiry keeps null
    /// rather than a default date.
    /// </summary>
    public class MercadoLivreConfiguration
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AssociationExpirationDate { get; set; }
        public bool IsActive { get; set; }

    }
    public class PartnerMarketplace
    {
        public int PartnerMarketplaceID { get; set; }
        public string Name { get; set; }
    }
    /// <summary>
    /// One queued request for a marketplace; ExecuteDate and FinishDate stay null until that step
    /// has been recorded.
    /// </summary>
    public class PartnerMarketplaceJobsRequest
    {
        public int PartnerMarketplaceJobsRequestID { get; set; }
        public PartnerMarketplaceEnum PartnerMarketplaceID { get; set; }
        public string TenantID { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime? ExecuteDate { get; set; }
        public DateTime? FinishDate { get; set; }
        /// <summary>
        /// InstallID and Domain identify the installation the request belongs to.
        /// </summary>
        public int InstallID { get; set; }
        public string Domain { get; set; }


    }
    /// <summary>
    /// Links a marketplace job to its local automation and to the external automation and job IDs;
    /// CurrentRequestID is null while no request is attached.
    /// </summary>
    public class PartnerMarketplacePools
    {
        public int PartnerMarketplacePoolID { get; set; }
        public PartnerMarketplaceEnum PartnerMarketplaceID { get; set; }
        public int PartnerMarketplaceJobID { get; set; }
        public string PartnerMarketplaceAutomationID { get; set; }
        public string AutomationName { get; set; }
        public string ExternalAutomationID { get; set; }
        public string ExternalJobID { get; set; }
        public int? CurrentRequestID { get; set; }
        /// <summary>
        /// Held as a nullable long, while PartnerMarketplaceJobsRequest stores InstallID as int.
        /// </summary>
        public long? InstallID { get; set; }
    }

    public class ViaVarejoConfiguration
    {
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
        public bool IsActive { get; set; }

    }
}
