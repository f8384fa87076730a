using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato.Response
{
    /// <summary>
    /// Partner bank record; it overrides the base properties only to bind them to Brivato's
    /// JSON names.
    /// </summary>
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class BankResponse : Bank
    {
        [JsonProperty("IdBanco")]
        public override string BankID { get; set; }

        [JsonProperty("Codigo")]
        public override string Code { get; set; }

        [JsonProperty("Descricao")]
        public override string Description { get; set; }
    }
}
