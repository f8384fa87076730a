/*
 * Converts the bank account form data in BankAccountViewModel into the shape sent as JSON, where
 * the JsonProperty attributes set the wire names. String fields are copied unchanged, and only the
 * holder document is reduced to digits and stored as a number.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class BankAccount
    {
        public BankAccount() { }

        /// <summary>
        /// Copies the view model's fields one to one. Status is not read from the view model and
        /// stays at the enum's default value.
        /// </summary>
        public BankAccount(BankAccountViewModel viewModel)
        {
            HolderName = viewModel.HolderName;
            BankID = viewModel.BankID;
            AccountNumber = viewModel.AccountNumber;
            AccountDigit = viewModel.AccountDigit;
            AgencyNumber = viewModel.AgencyNumber;
            AgencyDigit = viewModel.AgencyDigit;
            Observation = viewModel.Observation;
            FileID = viewModel.FileID;

            // Strips every non-digit character and writes the result back into the view model, so
            // the caller's object changes too; a null value becomes an empty string.
            viewModel.CpfCnpjHolder = Regex.Replace(viewModel.CpfCnpjHolder ?? "", @"[^\d]", string.Empty);
            // For example, "123.456.789-01" becomes 12345678901. Empty text, or text too long for
            // a long, leaves CpfCnpjHolder at 0.
            if (!string.IsNullOrEmpty(viewModel.CpfCnpjHolder) && long.TryParse(viewModel.CpfCnpjHolder, out long num))
                CpfCnpjHolder = num;
        }


        [JsonProperty("CpfCnpjTitular")]
        public long CpfCnpjHolder { get; set; }
        [JsonProperty("NomeTitular")]
        public string HolderName { get; set; }
        [JsonProperty("IdBanco")]
        public string BankID { get; set; }
        [JsonProperty("NumeroConta")]
        public string AccountNumber { get; set; }
        [JsonProperty("DigitoVerificador")]
        public string AccountDigit { get; set; }
        [JsonProperty("NumeroAgencia")]
        public string AgencyNumber { get; set; }
        [JsonProperty("DigitoVerificadorAgencia")]
        public string AgencyDigit { get; set; }
        [JsonProperty("Observacao")]
        public string Observation { get; set; }
        [JsonProperty("IdArquivo")]
        public string FileID { get; set; }
        [JsonProperty("Situacao")]
        public BankAccountStatus Status { get; set; }
    }
}
