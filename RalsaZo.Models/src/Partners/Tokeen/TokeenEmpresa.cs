/*
 * Describes a company: external code, CNPJ, two name fields, an address and two lists of strings.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Tokeen
{
    [IgnoreAngularGenerator]
    public class TokeenEmpresa
    {
        public string codigoExterno { get; set; }
        public string cnpj { get; set; }
        public string razaoSocial { get; set; }
        public string nomeFantasia { get; set; }
        public TokeenEndereco endereco { get; set; }
        /// <summary>
        /// Casing differs between the two lists, so a serializer that keeps names as written emits
        /// Arranjos capitalized.
        /// </summary>
        public List<string> credenciadores { get; set; }
        public List<string> Arranjos { get; set; }
    }
}
