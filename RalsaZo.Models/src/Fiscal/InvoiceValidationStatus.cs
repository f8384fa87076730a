/*
 * Reports for an invoice which certificate kinds and invoice types are enabled, with the send
 * status and protocol.
 */
#region Usings


#endregion

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceValidationStatus
    {
        #region Propriedades

        /// <summary>
        /// InvoiceID and SendStatusID are nullable, so null means no invoice or status.
        /// </summary>
        public int? InvoiceID { get; set; }

        /// <summary>
        /// A1 and A3 flags are independent bools; both can be true.
        /// </summary>
        public bool A1Enabled { get; set; }

        public bool A3Enabled { get; set; }

        public bool UseNFS { get; set; }

        public bool UseNFE { get; set; }

        public bool UseNFCe { get; set; }

        public int? SendStatusID { get; set; }
        public string Protocol { get; set; }

        #endregion
    }
}
