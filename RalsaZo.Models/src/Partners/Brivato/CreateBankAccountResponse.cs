/*
 * Response returned after registering a bank account. It combines account, agency, bank and holder
 * details with a History list of BankAccountHistory entries. Every scalar field is a string, so
 * numbers and check digits keep whatever formatting the JSON sends.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brivato
{
    public class CreateBankAccountResponse
    {
        [JsonProperty("IdBancoAgenciaConta")]
        public String BankAgencyAccountID { get; set; }

        [JsonProperty("IdPessoa")]
        public String PersonID { get; set; }

        [JsonProperty("IdContratante")]
        public String CompanyID { get; set; }

        [JsonProperty("NumeroConta")]
        public String AccountNumber { get; set; }

        /// <summary>
        /// Account and agency check digits are stored apart from their numbers, so a full number
        /// has to be assembled from both fields.
        /// </summary>
        [JsonProperty("DigitoVerificador")]
        public String AccountDigit { get; set; }

        [JsonProperty("IdBanco")]
        public String BankID { get; set; }

        [JsonProperty("CodigoBanco")]
        public String BankCode { get; set; }

        [JsonProperty("DescricaoBanco")]
        public String BankDescription { get; set; }

        [JsonProperty("NumeroAgencia")]
        public String AgencyNumber { get; set; }

        [JsonProperty("DigitoVerificadorAgencia")]
        public String AgencyDigit { get; set; }

        [JsonProperty("Observacao")]
        public String Observation { get; set; }

        [JsonProperty("CpfCnpjTitular")]
        public String CpfCnpjHolder { get; set; }

        [JsonProperty("NomeTitular")]
        public String HolderName { get; set; }

        [JsonProperty("TipoPessoa")]
        public String BusinessType { get; set; }

        /// <summary>
        /// Left null, not empty, when the key is missing from the JSON.
        /// </summary>
        [JsonProperty("Historico")]
        public List<BankAccountHistory> History { get; set; }
    }
}
