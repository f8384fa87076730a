/*
 * Builds the JSON record of a defaulting client from one or more financial events, with contact
 * data and one installment per event. Client, address, title key and product come from the first
 * event only, while the installment list covers every event in the order given. Documents, zip
 * code and phones are reduced to digits with the same regular expression. The cleaned zip code and
 * phones are also written back onto the shared Client and ClientAddress objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class DefaultingClient
    {
        public DefaultingClient(params FinancialEvent[] financialEvent)
        {
            // Only the first event's client is used, and the address is the first entry of that
            // client's address list.
            Client _client = financialEvent.FirstOrDefault().Client;
            ClientAddress _clientAddress = _client?.ClientAddressList.FirstOrDefault();
            // Individuals send their Cpf digits and no AlternativeName. Every other type,
            // including a null client, sends the Cnpj digits and uses the client's name as
            // AlternativeName.
            if (_client?.PersonEntityType == PersonEntityTypesEnum.Individual)
                CPFCNPJ = Regex.Replace(_client.Cpf ?? "", @"[^\d]", string.Empty);
            else {
                CPFCNPJ = Regex.Replace(_client?.Cnpj ?? "", @"[^\d]", string.Empty);
                AlternativeName = _client?.Name;
            }
            DefaultingName = _client?.Name;
            Email1 = _client?.Email;
            Address = _clientAddress?.Address;
            Number = _clientAddress?.Number;
            Neighborhood = _clientAddress?.District;
            Complement = _clientAddress?.Complement;

            FinancialEvent _financialEvent = financialEvent.FirstOrDefault();
            // The title key is the origin key followed by "P" when OriginID is 7 and by "C"
            // otherwise; for example, 1234 with OriginID 7 gives "1234P".
            OriginKey = _financialEvent.OriginKey + (_financialEvent.OriginID == 7 ? "P" : "C");

            Product = _financialEvent.Description;

            // The digit-only zip code is stored back on the address object, so any later reader of
            // that client sees the changed value.
            if (_clientAddress != null)
                _clientAddress.Zipcode = Regex.Replace(_clientAddress.Zipcode ?? "", @"[^\d]", string.Empty);
            // "01310-100" becomes 1310100 because a long drops leading zeros. Empty or unparsable
            // text leaves Zipcode at 0.
            if (!string.IsNullOrEmpty(_clientAddress?.Zipcode) && long.TryParse(_clientAddress.Zipcode, out long cep))
                Zipcode = cep;

            City = _clientAddress?.City;
            State = _clientAddress?.State;

            if (_client != null)
                _client.Mobile = Regex.Replace(_client.Mobile ?? "", @"[^\d]", string.Empty);
            if (!string.IsNullOrEmpty(_client?.Mobile))
            {
                // The first two digits become the area code and the rest the number: "(11)
                // 98765-4321" gives "11" and "987654321". The phone below is split the same way.
                DddMobile = _client.Mobile?.Substring(0, 2);
                Mobile = _client.Mobile?.Substring(2);
            }

            if (_client != null)
                _client.Phone = Regex.Replace(_client.Phone ?? "", @"[^\d]", string.Empty);
            if (!string.IsNullOrEmpty(_client?.Phone))
            {
                DddPhone = _client.Phone?.Substring(0, 2);
                Phone = _client.Phone?.Substring(2);
            }

            // Every event, the first included, becomes an installment. Each one holds its ID,
            // origin key and origin ID, the installment number as text, the event date as the due
            // date and the balance as the amount.
            Installments = financialEvent.Select(x => new Installment(x.EventID, x.OriginKey, x.OriginID, x.OriginInstallment.ToString(), x.Date, x.Balance)).ToList();            
        }

        public DefaultingClient() { }

        [JsonProperty("CPFCNPJ")]
        public string CPFCNPJ { get; set; }
        [JsonProperty("NomeInadimplente")]
        public string DefaultingName { get; set; }
        [JsonProperty("NomeFantasia")]
        public string AlternativeName { get; set; }
        [JsonProperty("Endereco")]
        public string Address { get; set; }
        [JsonProperty("Numero")]
        public string Number { get; set; }
        [JsonProperty("Bairro")]
        public string Neighborhood { get; set; }
        [JsonProperty("Complemento")]
        public string Complement { get; set; }
        [JsonProperty("Cep")]
        public long Zipcode { get; set; }
        [JsonProperty("Cidade")]
        public string City { get; set; }
        [JsonProperty("Uf")]
        public string State { get; set; }
        [JsonProperty("DddCelular")]
        public string DddMobile { get; set; }
        [JsonProperty("TelefoneCelular")]
        public string Mobile { get; set; }
        [JsonProperty("DddResidencial")]
        public string DddPhone { get; set; }
        [JsonProperty("TelefoneResidencial")]
        public string Phone { get; set; }
        /// <summary>
        /// The constructor never sets DddContact, Contact or Email2.
        /// </summary>
        [JsonProperty("DddAdicional")]
        public string DddContact { get; set; }
        [JsonProperty("TelefoneAdicional")]
        public string Contact { get; set; }
        [JsonProperty("Email1")]
        public string Email1 { get; set; }
        [JsonProperty("Email2")]
        public string Email2 { get; set; }
        [JsonProperty("Produto")]
        public string Product { get; set; }
        [JsonProperty("NumeroTitulo")]
        public string OriginKey { get; set; }
        [JsonProperty("Parcelas")]
        public List<Installment> Installments { get; set; }
    }
}
