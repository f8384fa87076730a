/*
 * Describes one installment option inside a DefaultCampaign's CampaignOptions list. Each
 * percentage is paired with an Int32 application field. Nearly all of these are nullable, so a
 * missing or null value stays null rather than reading as zero.
 */
using Newtonsoft.Json;

using System;

namespace RalsaZo.Models.Partners.Brivato
{
    public class CampaignOptions
    {
        /// <summary>
        /// Non-nullable: a missing key leaves 0, and an explicit JSON null makes Newtonsoft.Json
        /// fail deserialization.
        /// </summary>
        [JsonProperty("NumeroParcela")]
        public Int32 Installments { get; set; }

        [JsonProperty("PercentualDesconto")]
        public float? DiscountPercentage { get; set; }

        [JsonProperty("FormaAplicacaoDesconto")]
        public Int32? DiscountApplication { get; set; }

        [JsonProperty("PercentualJuros")]
        public float? InterestPercentage { get; set; }

        [JsonProperty("FormaAplicacaoJuros")]
        public Int32? InterestApplication { get; set; }

        [JsonProperty("PercentualMulta")]
        public float? FinePercentage { get; set; }

        [JsonProperty("FormaAplicacaoMulta")]
        public Int32? FineApplication { get; set; }

        [JsonProperty("PercentualIof")]
        public float? PercentageIof { get; set; }

        [JsonProperty("FormaAplicacaoIof")]
        public Int32? IofApplication { get; set; }

        [JsonProperty("PercentualJurosCompensatorios")]
        public float? InterestCompensationPercentage { get; set; }

        [JsonProperty("FormaAplicacaoJurosCompensatorios")]
        public Int32? InterestCompensationApplication { get; set; }

        [JsonProperty("PercentualComissao")]
        public float? CommissionPercentage { get; set; }

        [JsonProperty("FormaAplicacaoComissao")]
        public Int32? CommissionPercentageApplication { get; set; }

        /// <summary>
        /// Reads as false when the key is missing.
        /// </summary>
        [JsonProperty("MelhorOpcaoParcelamento")]
        public Boolean BestInstallmentOption { get; set; }

        /// <summary>
        /// Unlike the other percentages this one is non-nullable, so a missing key reads as 0
        /// rather than null.
        /// </summary>
        [JsonProperty("PercentualEntrada")]
        public float InitialPercentage { get; set; }
    }
}
