using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato.Response
{
    /// <summary>
    /// Partner business type; it overrides the base properties only to bind them to Brivato's
    /// JSON names.
    /// </summary>
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class BusinessTypeResponse : BusinessType
    {
        [JsonProperty("IdTipoNegocio")]
        public override string BusinessTypeID { get; set; }

        [JsonProperty("Nome")]
        public override string Name { get; set; }
    }
}
