/*
 * Builds the phone section of the company registration payload, marked as the main commercial
 * contact.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class PersonPhone
    {
        public PersonPhone() { }

        /// <summary>
        /// Only Observation comes from the view model. InsertCompany fills Number from the
        /// responsible phone; otherwise it stays 0.
        /// </summary>
        public PersonPhone(PersonPhoneViewModel _phone)
        {
            Observation = _phone.Observation;
            ContactType = "Comercial";
            Default = true;
        }

        [JsonProperty("Numero")]
        public long Number { get; set; }
        [JsonProperty("ContatoTipo")]
        public string ContactType { get; set; }
        [JsonProperty("Observacao")]
        public string Observation { get; set; }
        [JsonProperty("Principal")]
        public bool Default { get; set; }
        [JsonProperty("IdPessoaTelefone")]
        public string PersonPhoneID { get; set; }
    }

}
