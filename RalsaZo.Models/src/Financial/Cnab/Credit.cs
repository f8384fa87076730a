/*
 * Credit details of a segment A line; amounts are doubles, and DataReal keeps DateTime's default
 * when the line carries an all-zero date.
 */
using System;

namespace RalsaZo.Models.Financial.Cnab
{
    public class Credit
    {
        public string SeuNumero { get; set; }
        public DateTime DataPagamento { get; set; }
        public Currency Moeda { get; set; }
        public double ValorPagamento { get; set; }
        public string NossoNumero { get; set; }
        public DateTime DataReal { get; set; }
        public double ValorReal { get; set; }
        public string NroDocumentoCliente { get; set; }
        public string DocumentoBanco { get; set; }
    }
}
