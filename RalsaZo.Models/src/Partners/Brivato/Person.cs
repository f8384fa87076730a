/*
 * Maps a company's view model into the person section of the registration payload, reducing IE and
 * CNPJ to digits.
 */
using System.Text.RegularExpressions;
using RalsaZo.Models.Common;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class Person
    {
        public Person() { }

        public Person(PersonViewModel _person)
        {
            OfficialName = _person.Name;
            AlternativeName = _person.AlternativeName;
            // IE stays a digit string, so its leading zeros are kept, while CNPJ is parsed to a
            // long below.
            IE = Regex.Replace(_person.IE ?? "", @"[^\d]", string.Empty);
            
            // This also changes the caller's view model. An empty or unparsable value leaves CNPJ
            // at 0.
            _person.CNPJ = Regex.Replace(_person.CNPJ ?? "", @"[^\d]", string.Empty);
            if (!string.IsNullOrEmpty(_person.CNPJ) && long.TryParse(_person.CNPJ, out long cnpj))
                CNPJ = cnpj;
        }

        [JsonProperty("RazaoSocial")]
        public string OfficialName { get; set; }
        [JsonProperty("CNPJ")]
        public long CNPJ { get; set; }
        [JsonProperty("IE")]
        public string IE { get; set; }
        [JsonProperty("NomeFantasia")]
        public string AlternativeName { get; set; }
    }
}
