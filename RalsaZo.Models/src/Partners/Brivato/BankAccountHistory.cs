/*
 * Describes one entry in a bank account's history. CreateBankAccountResponse holds a list of
 * these, and Newtonsoft.Json fills each property from the key named in its JsonProperty attribute
 * rather than from the C# name.
 */
using Newtonsoft.Json;

using System; 

namespace RalsaZo.Models.Partners.Brivato
{
    public class BankAccountHistory
    {
        [JsonProperty("DataInicial")]
        public DateTime? InitialDate { get; set; }

        /// <summary>
        /// Both dates are nullable, so a missing or null value stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("DataFinal")]
        public DateTime? FinalDate { get; set; }

        [JsonProperty("Situacao")]
        public String Status { get; set; }

        [JsonProperty("Descricao")]
        public String Description { get; set; }

        [JsonProperty("Motivo")]
        public String Reason { get; set; }

        [JsonProperty("Observacao")]
        public String Observation { get; set; }
    }
}
