/*
 * Holds plain data: string, number and flag properties for one record, plus a list of
 * PayGoAdiquirenesAfliados pairs, each with two strings.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.PayGo
{
    public class PayGoMail
    {
        public PayGoMail() 
        {
            // The list starts empty rather than null, so callers can add to it or enumerate it
            // right after construction; setting the property to null later undoes this.
            AdquirentesAfiliados = new List<PayGoAdiquirenesAfliados>();
        }
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public string Cnpj { get; set; }
        public string AtividadeEstabelecimento { get; set; }
        public string Endereco { get; set; }
        public string Cep { get; set; }
        public string EnderecoCobranca { get; set; }
        public string CepCobranca { get; set; }
        public string EmailCobranca { get; set; }
        public string NomeResponsavelLegal { get; set; }
        public string EmailResponsavelLegal { get; set; }
        public string CpfResponsavelLegal { get; set; }
        public string Telefone { get; set; }
        public string Celular { get; set; }
        public int NumeroEstabelecimentos { get; set; }
        public bool JaPossuiPinPad { get; set; }
        public int QuantidadePinPad { get; set; }
        /// <summary>
        /// Holds the list made in the constructor until the setter replaces it.
        /// </summary>
        public List<PayGoAdiquirenesAfliados> AdquirentesAfiliados { get; set; }
    }

    public class PayGoAdiquirenesAfliados
    {
        public string Adquirente { get; set; }
        public string Afiliado { get; set; }
    }
}
