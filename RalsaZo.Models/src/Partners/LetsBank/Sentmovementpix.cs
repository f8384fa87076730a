using System;

namespace RalsaZo.Models.Partners.LetsBank
{
    /// <summary>
    /// Sent Pix movement. It mirrors the received shape, but names the receiver and carries the
    /// voucher.
    /// </summary>
    public class Sentmovementpix
    {
        public string additionalInformations { get; set; }
        /// <summary>
        /// A decimal, like the received side and the transfer requests, so the cents are kept.
        /// </summary>
        public decimal documentValue { get; set; }
        public string identifier { get; set; }
        /// <summary>
        /// Can be null when the payload has no voucher object.
        /// </summary>
        public Movementvoucher movementVoucher { get; set; }
        public string receiverAccount { get; set; }
        public string receiverAgency { get; set; }
        public string receiverDocumentNumber { get; set; }
        public string receiverName { get; set; }
        public string receiverNameBank { get; set; }
        public string sourceId { get; set; }
        public DateTime transactionPixDate { get; set; }
    }
}
