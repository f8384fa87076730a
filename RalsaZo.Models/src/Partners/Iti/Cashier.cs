/*
 * Describes a cashier exchanged with the Iti API. Newtonsoft maps each property to its Portuguese
 * JSON key, and StoreId is left out of the JSON. ValidateCashier checks every public property for
 * an empty value.
 */
using Newtonsoft.Json;
using System.Reflection;
using System.Linq;
using System.Text;
using System;

namespace RalsaZo.Models.Partners.Iti
{
    public class Cashier
    {
        [JsonProperty("id_caixa")]
        public string CashierId { get; set; }

        [JsonProperty("descricao_caixa")]
        public string Description { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonIgnore]
        public string StoreId { get; set; }

        [JsonProperty("hash")]
        public string Hash { get; set; }

        [JsonProperty("qrCode")]
        public string QrCode { get; set; }

        /// <summary>
        /// Método para validar os campos vazios (VALUE_NULL).
        /// </summary>
        public void ValidateCashier()
        {
            // Reflection covers all six public properties, StoreId included, even though it is
            // never serialized.
            PropertyInfo[] properties = this.GetType().GetProperties();
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var property in properties)
            {
                if (string.IsNullOrWhiteSpace(property.GetValue(this)?.ToString()))
                {
                    // The field is named by the PropertyName of its single attribute, so a missing
                    // id_caixa gives "O campo id_caixa não pode ser nulo"; null and
                    // whitespace-only values both count as empty.
                    stringBuilder.Append(string.Format("\n O campo {0} não pode ser nulo",
                                         property.GetCustomAttributes(false).SingleOrDefault().GetType().GetProperties().FirstOrDefault(x => x.Name == "PropertyName")?.GetValue(property.GetCustomAttributes(false).SingleOrDefault())));
                }
            }

            // Messages are gathered first and thrown together in one Exception, so the caller sees
            // every empty field at once.
            if (!string.IsNullOrWhiteSpace(stringBuilder.ToString()))
                throw new Exception(stringBuilder.ToString());
        }
    }
}
