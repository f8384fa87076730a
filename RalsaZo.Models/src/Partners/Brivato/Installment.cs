/*
 * Holds one installment line of a defaulting client's title. Only the number, due date and amount
 * are serialized.
 */
using System;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato
{
    public class Installment
    {
        /// <summary>
        /// The parameters are stored as given, with no checks.
        /// </summary>
        public Installment(int eventID, int originkey, int originID, string installmentNumber, DateTime expireDate, double amount)
        {
            EventID = eventID;
            Originkey = originkey;
            OriginID = originID;
            InstallmentNumber = installmentNumber;
            ExpireDate = expireDate;
            Amount = amount;
        }

        public Installment() { }

        [JsonProperty("NumeroParcela")]
        public string InstallmentNumber { get; set; }
        [JsonProperty("DataVencimento")]
        public DateTime ExpireDate { get; set; }
        [JsonProperty("ValorParcela")]
        public double Amount { get; set; }
        /// <summary>
        /// EventID, Originkey and OriginID can be read by code in this process, but JsonIgnore
        /// leaves them out of the JSON.
        /// </summary>
        [JsonIgnore]
        public int EventID { get; set; }
        [JsonIgnore]
        public int Originkey { get; set; }
        [JsonIgnore]
        public int OriginID { get; set; }
    }
}
