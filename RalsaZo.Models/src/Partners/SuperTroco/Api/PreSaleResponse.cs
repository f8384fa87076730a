/*
 * A pre-sale reply with the same header and result fields as SaleResponse except qrcode, plus
 * consulta, a list of PreSaleQueries. Each entry holds its own suggested-value list, so the data
 * nests two lists deep.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class PreSaleResponse
    {
        public string transacao { get; set; }
        public string versaoplat { get; set; }
        public string cnpj { get; set; }
        public string dispositivo { get; set; }
        public string operacao { get; set; }
        public string processamento { get; set; }
        public string pdv { get; set; }
        public string nsupdv { get; set; }
        public string valorsupertroco { get; set; }
        public string data { get; set; }
        public string hora { get; set; }
        public string autorizacao { get; set; }
        public string nsuhost { get; set; }
        public string nschost { get; set; }
        public string codresposta { get; set; }
        public string desresposta { get; set; }
        public string mensagem { get; set; }
        public string generico { get; set; }
        public string cupomimp { get; set; }
        /// <summary>
        /// Stays null when the reply omits it, so check it before iterating.
        /// </summary>
        public List<PreSaleQueries> consulta { get; set; }
    }
}
