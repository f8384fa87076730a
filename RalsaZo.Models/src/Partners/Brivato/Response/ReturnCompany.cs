/*
 * Each property is bound by JsonProperty to a fixed Portuguese key, so C# names can be renamed
 * freely, while changing a key string breaks binding for that field.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brivato.Response
{
    /// <summary>
    /// Company record returned by Brivato, with its products, e-mails, phones and addresses.
    /// </summary>
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class ReturnCompany
    {
        [JsonProperty("IdContratante")]
        public string ContractingID { get; set; }

        [JsonProperty("IdPessoa")]
        public string PersonID { get; set; }

        [JsonProperty("IdProdutoOrigem")]
        public string ProductOriginID { get; set; }

        [JsonProperty("Descricao")]
        public string Description { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft keeps whatever JSON appears here, whether a string, a
        /// number or null, without converting it to a fixed type.
        /// </summary>
        [JsonProperty("Login")]
        public object Login { get; set; }

        [JsonProperty("Observacao")]
        public object Observation { get; set; }

        /// <summary>
        /// Non-nullable bool: a missing key leaves false, and a JSON null cannot be converted to
        /// it.
        /// </summary>
        [JsonProperty("Ativo")]
        public bool Active { get; set; }

        [JsonProperty("NomePessoa")]
        public string Name { get; set; }

        [JsonProperty("NomeFantasia")]
        public string FantasyName { get; set; }

        [JsonProperty("TipoPessoa")]
        public int PersonType { get; set; }

        /// <summary>
        /// Read as a 64-bit integer, so the JSON value must be numeric, and any leading zeros are
        /// not kept.
        /// </summary>
        [JsonProperty("Documento")]
        public long Document { get; set; }

        [JsonProperty("Produtos")]
        public List<Product> Products { get; set; }

        [JsonProperty("Emails")]
        public List<PersonEmail> Emails { get; set; }

        [JsonProperty("Telefones")]
        public List<PersonPhone> PersonPhone { get; set; }

        [JsonProperty("Enderecos")]
        public List<PersonPhone> PersonAddress { get; set; }
    }

    public class PersonEmail
    {
        [JsonProperty("IdPessoaEmail")]
        public string PersonEmailID { get; set; }

        [JsonProperty("ContatoTipo")]
        public string ContactType { get; set; }

        /// <summary>
        /// Flags the main e-mail among the list; it is false when the key is absent.
        /// </summary>
        [JsonProperty("Principal")]
        public bool Default { get; set; }

        [JsonProperty("EnderecoEmail")]
        public string Email { get; set; }

    }
}
