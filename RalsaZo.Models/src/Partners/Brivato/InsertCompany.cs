/*
 * Assembles the company registration payload from InsertCompanyViewModel, with nested person,
 * address and phone objects built from its sub view models. The responsible phone is parsed once
 * and written both to ResponsiblePhone and to the nested phone's Number.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class InsertCompany
    {
		/// <summary>
		/// With this constructor the three nested objects are never null, even before any field is
		/// filled.
		/// </summary>
		public InsertCompany()
		{
            Person = new Person();
            PersonPhone = new PersonPhone();
            PersonAddress = new PersonAddress();
		}

        public InsertCompany(int installlID, InsertCompanyViewModel _company)
        {
            Email = _company.Email;
            Password = _company.Password;
            ResponsibleName = _company.ResponsibleName;
            BusinessTypeID = _company.BusinessTypeID;


            // The install ID is sent as text. Neither constructor sets AppKey or Secret.
            InstallID = installlID.ToString();
            Person = new Person(_company.Person);
            PersonAddress = new PersonAddress(_company.PersonAddress);
            PersonPhone = new PersonPhone(_company.PersonPhone);


            // Reduces the phone to digits and writes it back into the view model; for example,
            // "(11) 3333-4444" gives 1133334444. This step must run after PersonPhone is created
            // above, because it also sets PersonPhone.Number. On empty or unparsable input, both
            // numbers stay 0.
            _company.ResponsiblePhone = Regex.Replace(_company.ResponsiblePhone ?? "", @"[^\d]", string.Empty);
            if (!string.IsNullOrEmpty(_company.ResponsiblePhone) && long.TryParse(_company.ResponsiblePhone, out long cellPhone))
            {
                ResponsiblePhone = cellPhone;
                PersonPhone.Number = cellPhone;
            }

        }

        [JsonProperty("Email")]
        public string Email { get; set; }
        [JsonProperty("Senha")]
        public string Password { get; set; }
        [JsonProperty("NomeUsuario")]
        public string ResponsibleName { get; set; }
        [JsonProperty("Telefone")]
        public long ResponsiblePhone { get; set; }
        [JsonProperty("IdTipoNegocio")]
        public string BusinessTypeID { get; set; }
        [JsonProperty("CodigoContratante")]
        public string InstallID { get; set; }
        [JsonProperty("AppKey")]
        public string AppKey { get; set; }
        [JsonProperty("Secret")]
        public string Secret { get; set; }
        [JsonProperty("Pessoa")]
        public Person Person { get; set; }
        [JsonProperty("PessoaEndereco")]
        public PersonAddress PersonAddress { get; set; }
        [JsonProperty("PessoaTelefone")]
        public PersonPhone PersonPhone { get; set; }
    }

}
