/*
 * Holds the routing data shared by fiscal documents: provider, requested method, model,
 * environment, and state and city codes. The three read-only ID properties expose the enum values
 * as their underlying integers.
 */
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal.Base
{
    public abstract class BaseFiscal
    {
        public Provider provider { get; set; }

        public EnumMethodRequest MethodRequest { get; set; }

        public EnumInvoiceModel InvoiceModel { get; set; }

        public EnumEnvironment Environment { get; set; }

        public EnumState StateCode { get; set; }

        public int CityCode { get; set; }

        /// <summary>
        /// Has no setter; it changes only through StateCode.
        /// </summary>
        public int StateUFCode { get { return (int)StateCode; } }

        public int EnvironmentID { get { return (int)Environment; } }

        public int InvoiceModelID { get { return (int)InvoiceModel; } }
    }
}
