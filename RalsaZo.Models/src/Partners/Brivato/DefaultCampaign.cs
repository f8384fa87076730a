/*
 * Campaign definition that aggregates its installment options and calculation parameters as nested
 * lists. Newtonsoft.Json builds the CampaignOptions and CampaignParameters items from the arrays
 * named in their attributes, and either list stays null if its key is absent.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brivato
{
    public class DefaultCampaign
    {
        [JsonProperty("IdCampanha")]
        public String CampaignID { get; set; }

        [JsonProperty("Descricao")]
        public String Description { get; set; }

        [JsonProperty("Homologacao")]
        public Boolean Homologation { get; set; }

        [JsonProperty("IdContratante")]
        public String CompanyID { get; set; }

        [JsonProperty("DescricaoContratante")]
        public String CompanyDescription { get; set; }

        [JsonProperty("DataHoraCadastro")]
        public DateTime RegistrationDate { get; set; }

        /// <summary>
        /// Non-nullable, so a missing start value leaves DateTime.MinValue. A null EndTimeDate
        /// means no end value was sent.
        /// </summary>
        [JsonProperty("DataHoraInicial")]
        public DateTime StartTimeDate { get; set; }

        [JsonProperty("DataHoraFinal")]
        public DateTime? EndTimeDate { get; set; }

        [JsonProperty("Ativo")]
        public Boolean Active { get; set; }

        [JsonProperty("Adimplente")]
        public Boolean Compliant { get; set; }

        [JsonProperty("QuantidadeTitulosVinculados")]
        public Int32 TotalLinkedTitles { get; set; }

        [JsonProperty("ValorMinimoParcelamento")]
        public float MinimumInstallmentAmount { get; set; }

        /// <summary>
        /// The property is spelled InteresType. Renaming it affects C# callers but not the JSON
        /// key, which the attribute fixes.
        /// </summary>
        [JsonProperty("TipoJuros")]
        public String InteresType { get; set; }

        [JsonProperty("Opcoes")]
        public List<CampaignOptions> CampaignOptions { get; set; }

        [JsonProperty("CalculoParametros")]
        public List<CampaignParameters> CampaignParameters { get; set; }
    }
}
