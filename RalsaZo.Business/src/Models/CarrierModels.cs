namespace RalsaZo.Models.Carrier
{
    /// <summary>
    /// A carrier partner's settings as stored in its partner configuration JSON; PartnerId and
    /// PartnerName come from the partner row.
    /// </summary>
    public class CarrierGlobalConfig
    {
        public int PartnerId { get; set; }
        public string PartnerName { get; set; }
        public bool IsCarrier { get; set; }
        public string CNPJ { get; set; }
    }

    /// <summary>
    /// The install's own settings of one carrier partner (service endpoints, credentials and
    /// contract data), kept as JSON by CarrierConfigurationBusiness.
    /// </summary>
    public class ConfigurationSummary
    {
        public int PartnerId { get; set; }
        public string Endpoint { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool AlternativeService { get; set; }
        public string AlternativeEndpoint { get; set; }
        public string AlternativeUser { get; set; }
        public string AlternativePassword { get; set; }
        public string ServiceId { get; set; }
        public string ContractNumber { get; set; }
        public string PostCardNumber { get; set; }
    }

    /// <summary>
    /// The outcome of sending a shipment to a carrier.
    /// </summary>
    public class TrackingCreated
    {
        public bool Success { get; set; }
        public string TrackingNumber { get; set; }
        public string Error { get; set; }
        public string OperationResume { get; set; }
    }

    /// <summary>
    /// The carrier configuration matching an order's invoice carrier, and that invoice.
    /// </summary>
    public class CarrierValidation
    {
        public bool ExistentCarrier { get; set; }
        public CarrierGlobalConfig CarrierConfig { get; set; }
        public RalsaZo.Models.Fiscal.Invoice Invoice { get; set; }
    }
}
