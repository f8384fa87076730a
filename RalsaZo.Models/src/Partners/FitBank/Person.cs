using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno dos objetos de Pessoa Física
    /// </summary>
    public class Person : BasePerson
    {
        /// <summary>
        /// Número da telefone da Pessoa
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Tipo de Regra da Pessoa
        /// </summary>
        public int PersonRoleType { get; set; }

        /// <summary>
        /// Nome da mãe da pessoa física
        /// </summary>
        public string MotherFullName { get; set; }

        /// <summary>
        /// Nome do pai da pessoa física
        /// </summary>
        public string FatherFullName { get; set; }

        /// <summary>
        /// Identity document number of the person, kept as a string so leading zeros and
        /// punctuation survive serialization. It is null when the payload omits it, so readers must
        /// check before use.
        /// </summary>
        public string IdentityDocument { get; set; }

        /// <summary>
        /// Display name of the person. Nothing here ties it to MotherFullName or FatherFullName,
        /// and it may be null when absent from the payload.
        /// </summary>
        public string PersonName { get; set; }
        
        /// <summary>
        /// Documentos da Pessoa Física
        /// </summary>
        public List<Document> PersonDocuments { get; set; }
    }
}
