/*
 * Holds two shapes for an account opening request. BrinksAccountRequest2 is flat, and its
 * Newtonsoft attributes rename some properties to keys containing spaces and accented letters and
 * mark the essential ones required. BrinksAccountRequest is nested: an externalIdentifier and
 * systemOrigin, then personal data, an address, a list of associates and one representative. Every
 * value in it is a string, including the opening date.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brinks
{
    public class BrinksAccountRequest2
    {
        public DateTime DatadeCadastro { get; set; }
        /// <summary>
        /// JsonRequired means Required.Always. Newtonsoft throws when reading if the key is absent
        /// or null, and when writing if the value is null. DatadeCadastro-style DateTime values
        /// like DatadeAbertura are never null, so for them the check only applies on reading.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "CNPJ OU CPF")]
        [Newtonsoft.Json.JsonRequired]
        public string CnpjCpj { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "RazãoSocial")]
        [Newtonsoft.Json.JsonRequired]
        public string RazaoSocial { get; set; }
        [Newtonsoft.Json.JsonRequired]
        public string NomeFantasia { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "Data deAbertura")]
        [Newtonsoft.Json.JsonRequired]
        public DateTime DatadeAbertura { get; set; }
        public string Cep { get; set; }
        /// <summary>
        /// Endereço keeps its accented identifier, and with no JsonProperty it is written under
        /// that same name.
        /// </summary>
        public string Endereço { get; set; }
        public string Complemento { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Uf { get; set; }
        [Newtonsoft.Json.JsonRequired]
        public string Telefone { get; set; }
        [Newtonsoft.Json.JsonRequired]
        public string Email { get; set; }
        public string CPFRepresentante { get; set; }
        public string NomeRepresentante { get; set; }
        public string TelefoneRepresentante { get; set; }
        public string EmailRepresentante { get; set; }
        public string CnpjSocio { get; set; }
        public string PaisResidenciaSocio { get; set; }
        public string NacionalidadeSocio { get; set; }
        [Newtonsoft.Json.JsonRequired]
        public string FaturamentoAnual { get; set; }
        public string NomeSocio { get; set; }
    }

    public class BrinksAccountRequest
    {
        public string externalIdentifier { get; set; }
        public string systemOrigin { get; set; }
        public PersonalData personalData { get; set; }
        public Address address { get; set; }
        public List<Associate> associates { get; set; }
        /// <summary>
        /// Holds one Representative object, unlike associates, which is a list.
        /// </summary>
        public Representative representatives { get; set; }
    }

    public class PersonalData
    {
        public string taxId { get; set; }
        public string fantasyName { get; set; }
        public string companyName { get; set; }
        /// <summary>
        /// openingDate is a string, so its format is whatever the caller writes; nothing converts
        /// it.
        /// </summary>
        public string openingDate { get; set; }
        public string telephone { get; set; }
        public string email { get; set; }
        public string annualBilling { get; set; }
    }

    public class Associate
    {
        public string name { get; set; }
        public string taxIdentifier { get; set; }
        public string countryResidence { get; set; }
        public string nationality { get; set; }
    }

    public class Address
    {
        public string zipCode { get; set; }
        public string address { get; set; }
        public string complement { get; set; }
        public string number { get; set; }
        public string district { get; set; }
        public string city { get; set; }
        public string uf { get; set; }
    }

    public class Representative
    {
        public string representativeTaxId { get; set; }
        public string representativeName { get; set; }
        public string telephoneRepresentative { get; set; }
        public string emailRepresentative { get; set; }
    }
}
