using RalsaZo.Models.Common;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato
{
    /// <summary>
    /// Payload fields shared by every Brivato webhook notice, mapped from the Portuguese names
    /// in the JSON body.
    /// </summary>
    [IgnoreAngularGenerator]
    public class BaseEntityWebhook
    {
        [JsonProperty("IdContratante")]
        public string CompanyID { get; set; }

        [JsonProperty("IdContaCorrente")]
        public string BankAccountID { get; set; }

        [JsonProperty("IdCampanha")]
        public string CampaignID { get; set; }

        /// <summary>
        /// The contracting party's code is read into this property.
        /// </summary>
        [JsonProperty("CodigoContratante")]
        public string InstallID { get; set; }

        [JsonProperty("CnpjContratante")]
        public string CompanyCNPJ { get; set; }

        [JsonProperty("ChaveAcesso")]
        public string AccessKey { get; set; }

    }
}
