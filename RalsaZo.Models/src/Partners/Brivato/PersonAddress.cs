/*
 * Maps an address view model into the address section of the company registration payload. It
 * copies the text fields, fixes ContactType and Default, and stores the zip code as a number.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class PersonAddress
    {
        public PersonAddress() { }

        public PersonAddress(PersonAddressViewModel _address)
        {
            Address = _address.Address;
            Number = _address.Number;
            Complement = _address.Complement;          
            Neighborhood = _address.Neighborhood;            
            Observation = _address.Observation;
            // Every address built from a view model is sent as the main one with contact type
            // "Comercial", whatever the input holds.
            ContactType = "Comercial";
            Default = true;
            City = _address.City;
            State = _address.State;


            // Strips non-digits and stores the result back on the view model. "04538-133" gives
            // 4538133 because the long drops the leading zero, and empty or unparsable text leaves
            // 0.
            _address.Zipcode = Regex.Replace(_address.Zipcode ?? "", @"[^\d]", string.Empty);
            if (!string.IsNullOrEmpty(_address.Zipcode) && long.TryParse(_address.Zipcode, out long cep))
                Zipcode = cep;          
        }

        [JsonProperty("Endereco")]
        public string Address { get; set; }
        [JsonProperty("Numero")]
        public string Number { get; set; }
        [JsonProperty("Complemento")]
        public string Complement { get; set; }
        [JsonProperty("Bairro")]
        public string Neighborhood { get; set; }
        [JsonProperty("CEP")]
        public long Zipcode { get; set; }
        [JsonProperty("Observacao")]
        public string Observation { get; set; }
        /// <summary>
        /// The view model constructor sets neither CityID nor PersonAddressID, so both stay null
        /// unless assigned elsewhere.
        /// </summary>
        [JsonProperty("IdCidade")]
        public string CityID { get; set; }
        [JsonProperty("ContatoTipo")]
        public string ContactType { get; set; }
        [JsonProperty("Principal")]
        public bool Default { get; set; }
        [JsonProperty("Cidade")]
        public string City { get; set; }
        [JsonProperty("SiglaUF")]
        public string State { get; set; }
        [JsonProperty("IdPessoaEndereco")]
        public string PersonAddressID { get; set; }
    }

}
