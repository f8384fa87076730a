/*
 * Carries one billet: its order and installment links, amount and fine terms, due date, payer
 * contact and address, the partner's identifiers and status, and the outcome of the last operation
 * on it.
 */
namespace RalsaZo.Models.Financial
{
    public class Billet
    {
        #region Properties

        public int SaleOrderID { get; set; }

        public int BilletID { get; set; }

        public int EventID { get; set; }

        /// <summary>
        /// Both installment IDs are nullable, so a billet can point to a sale-order installment, a
        /// work-order installment, or neither.
        /// </summary>
        public int? SaleOrderInstallmentID { get; set; }

        public int? WorkOrderInstallmentID { get; set; }

        public decimal Value { get; set; }

        /// <summary>
        /// Fine percentage and days before fines are both nullable; null means no value was given.
        /// </summary>
        public decimal? PercentFines { get; set; }

        public int? DaysToFines { get; set; }

        /// <summary>
        /// ExpireDate is not nullable, so an unset billet reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public System.DateTime ExpireDate { get; set; }

        public string Description { get; set; }

        public int ClientID { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Document { get; set; }

        public string Phone { get; set; }

        public string Street { get; set; }

        public string Number { get; set; }

        public string Complement { get; set; }

        public string District { get; set; }

        public string Zipcode { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public int PartnerID { get; set; }

        /// <summary>
        /// A string, unlike the int PartnerID, so the partner's identifier is kept exactly as
        /// received.
        /// </summary>
        public string PartnerBilletID { get; set; }

        public string OurNumber { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Null while the billet is unpaid; a value is the payment time.
        /// </summary>
        public System.DateTime? PaidAt { get; set; }

        public string Status { get; set; }

        public string Json { get; set; }

        public string Linecode { get; set; }

        public string QRcode { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// IsSuccess, Message and Code report an outcome inside the same object as the billet data.
        /// </summary>
        public bool IsSuccess { get; set; }

        public int Code { get; set; }

        #endregion
    }
}
