/*
 * Describes one payment on an invoice: its name, type, value, code, optional integration type and
 * card and terminal data.
 */
#region Usings


#endregion

namespace RalsaZo.Models.Fiscal
{
    public class InvoicePayment
    {
        #region Properties
        public int InvoicePaymentID { get; set; }

        public string Name { get; set; }

        public int InvoiceID { get; set; }

        public int PaymentTypeID { get; set; }

        /// <summary>
        /// A double, so amounts are floating-point here.
        /// </summary>
        public double Value { get; set; }

        public string PaymentCode { get; set; }

        /// <summary>
        /// Nullable, so null means no integration type was given.
        /// </summary>
        public int? IntegrationType { get; set; }
        #endregion
        /// <summary>
        /// The card and terminal fields sit after the region end but are ordinary properties of the
        /// same class.
        /// </summary>
        public string CardBrandCode { get; set; }
        public string AcquirerCnpj { get; set; }
        public string ReceiverCnpj { get; set; }
        public string TerminalID { get; set; }
    }
}
