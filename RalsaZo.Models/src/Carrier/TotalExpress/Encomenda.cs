/*
 * Holds one shipment order's fields, named in Portuguese, plus its list of NFe documents. The
 * destination address goes into flat strings that start with Dest.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Carrier.TotalExpress
{
    public class Encomenda
    {
        /// <summary>
        /// Starts as an empty list rather than null, so callers can Add documents without creating
        /// the list first.
        /// </summary>
        public List<NFe> DocFiscalNFe { get; set; } = new List<NFe>();
        public string Pedido { get; set; }
        public string TipoServico { get; set; }
        public string TipoEntrega { get; set; }
        public int Volumes { get; set; }
        public string CondFrete { get; set; }
        public string Natureza { get; set; }
        /// <summary>
        /// IsencaoIcms is an int rather than a bool, and no range is enforced here.
        /// </summary>
        public int IsencaoIcms { get; set; }
        public string DestCpfCnpj { get; set; }
        public string DestEnd { get; set; }
        public string DestEndNum { get; set; }
        public string DestCompl { get; set; }
        public string DestBairro { get; set; }
        public string DestCidade { get; set; }
        public string DestEstado { get; set; }
        public string DestPais { get; set; }
        public string DestCep { get; set; }
        public string DestNome { get; set; }
        public string DestPontoRef { get; set; }
    }
}
