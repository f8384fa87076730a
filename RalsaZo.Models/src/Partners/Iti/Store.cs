/*
 * Describes store and address records sent to Iti under Portuguese JSON keys, with Store nesting
 * an Address under endereco. Each class has its own validator, which scans its public properties
 * by reflection. Each validator gathers a message for every empty value and throws them all as one
 * Exception. The two validators are independent, so checking a full store means calling both
 * ValidateStore and ValidateAddress.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RalsaZo.Models.Partners.Iti
{
    public class Store
    {
        /// <summary>
        /// Identificador da loja na financiera que administra as vendas.
        /// </summary>
        [JsonProperty("id_loja")]
        public string StoreId { get; set; }
        /// <summary>
        /// Identificação da Loja
        /// </summary>
        [JsonProperty("descricao_loja")]
        public string Description { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// Dados de Endereço da loja.
        /// </summary>
        [JsonProperty("endereco")]
        public Address Address { get; set; }

        /// <summary>
        /// Método para validar os campos vazios (VALUE_NULL).
        /// </summary>
        public void ValidateStore()
        {
            // The Address property is checked only for null. A non-null Address yields its type
            // name from ToString, so it passes whatever its fields hold.
            PropertyInfo[] properties = this.GetType().GetProperties();
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var property in properties)
            {
                // A value counts as empty when it is null, empty or whitespace after ToString.
                if (string.IsNullOrWhiteSpace(property.GetValue(this)?.ToString()))
                {
                    // The field is named by its JSON key, read from the PropertyName of its lone
                    // JsonProperty attribute, for example "O campo id_loja não pode ser nulo".
                    stringBuilder.Append(string.Format("\n O campo {0} não pode ser nulo",
                                         property.GetCustomAttributes(false).SingleOrDefault().GetType().GetProperties().FirstOrDefault(x => x.Name == "PropertyName")?.GetValue(property.GetCustomAttributes(false).SingleOrDefault())));
                }
            }

            // Nothing is thrown when every property has a value.
            if (!string.IsNullOrWhiteSpace(stringBuilder.ToString()))
                throw new Exception(stringBuilder.ToString());
        }
    }

    /// <summary>
    /// Holds a store address, nested under endereco in the Store JSON.
    /// </summary>
    public class Address
    {
        [JsonProperty("logradouro")]
        public string Street { get; set; }

        [JsonProperty("numero")]
        public string Number { get; set; }

        [JsonProperty("bairro")]
        public string District { get; set; }

        [JsonProperty("cidade")]
        public string City { get; set; }

        [JsonProperty("complemento")]
        public string Complement { get; set; }

        [JsonProperty("estado")]
        public string State { get; set; }

        [JsonProperty("cep")]
        public string ZipCode { get; set; }


        /// <summary>
        /// Método validar os campos vazios (VALUE_NULL).
        /// </summary>
        public void ValidateAddress()
        {
            // All seven string properties are checked, Complement included, so an address without
            // a complement fails validation.
            PropertyInfo[] properties = this.GetType().GetProperties();
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var property in properties)
            {
                if (string.IsNullOrWhiteSpace(property.GetValue(this)?.ToString()))
                {
                    stringBuilder.Append(string.Format("\n O campo {0} não pode ser nulo",
                                         property.GetCustomAttributes(false).SingleOrDefault().GetType().GetProperties().FirstOrDefault(x => x.Name == "PropertyName")?.GetValue(property.GetCustomAttributes(false).SingleOrDefault())));
                    continue;
                }

            }

            if (!string.IsNullOrWhiteSpace(stringBuilder.ToString()))
                throw new Exception(stringBuilder.ToString());
        }

    }

}
