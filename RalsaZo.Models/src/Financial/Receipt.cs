/*
 * Receipt data keyed, via [Key], on the Email string. SaleOrderID and WorkOrderID are nullable
 * ints, PaymentValue is a float, and PaymentInFull and PaymentDescription are text fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class Receipt
    {
        [Key]
        public string Email { get; set; }
        public string EmailCc { get; set; }
        public string EmailPlus { get; set; }
        public int? SaleOrderID { get; set; }
        public int? WorkOrderID { get; set; }
        public float PaymentValue { get; set; }
        public string PaymentInFull { get; set; }
        public string PaymentDescription { get; set; }
        public string ReceiptObs { get; set; }
        public string ClientName { get; set; }
        public DateTime PaymentDate { get; set; }
    }
}
