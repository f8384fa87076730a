/*
 * Links one seal number to one invoice container detail by ID.
 */
#region Usings


#endregion

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceSeal
    {
        #region Properties

        public int InvoiceSealID { get; set; }

        public int InvoiceContainerDetailID { get; set; }

        /// <summary>
        /// Stored as a string, so the value is kept as entered.
        /// </summary>
        public string SealNumber { get; set; }
        #endregion
    }
}
