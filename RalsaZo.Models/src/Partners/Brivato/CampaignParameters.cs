/*
 * One calculation parameter row listed under DefaultCampaign.CampaignParameters. It is bounded by
 * an initial and a final delay day and by a minimum and a maximum installment.
 */
using Newtonsoft.Json;

using System;

namespace RalsaZo.Models.Partners.Brivato
{
    public class CampaignParameters
    {
        [JsonProperty("Tipo")]
        public Int32 Type { get; set; }

        [JsonProperty("DiaAtrasoInicial")]
        public Int32 InitialDelayDay { get; set; }

        [JsonProperty("DiaAtrasoFinal")]
        public Int32 FinalDelayDay { get; set; }

        [JsonProperty("Taxa")]
        public float Rate { get; set; }

        [JsonProperty("ParcelaMinima")]
        public float MinInstallment { get; set; }

        [JsonProperty("ParcelaMaxima")]
        public float MaxInstallment { get; set; }

        [JsonProperty("TipoFaixa")]
        public Int32 RangeType { get; set; }

        /// <summary>
        /// Only DiscountType and ApplicationRate are nullable; every other field reads as 0 when
        /// its key is absent.
        /// </summary>
        [JsonProperty("TipoDesconto")]
        public Int32? DiscountType { get; set; }

        [JsonProperty("TaxaAplicacao")]
        public Int32? ApplicationRate { get; set; }
    }
}
