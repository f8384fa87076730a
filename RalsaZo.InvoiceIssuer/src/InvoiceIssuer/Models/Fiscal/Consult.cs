/*
 * Query data added to BaseFiscal: a Cnpj, an NSU or starting fromNSU, and a Danfe.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    using Base;

    public class Consult : BaseFiscal
    {
        public string Cnpj { get; set; }

        public string NSU { get; set; }

        public string fromNSU { get; set; }

        public string Danfe { get; set; }
    }
}
