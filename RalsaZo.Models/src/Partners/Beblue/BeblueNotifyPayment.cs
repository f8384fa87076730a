/*
 * Beblue payment notice: one SaleId with a list of Payment entries, each pairing a numeric type id
 * with a payment id.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Beblue
{
    public class BebluePayment
    {
        public string SaleId { get; set; }
        public List<Payment> Payments { get; set; }
    }
    public class Payment
    {
        public int PaymentTypeID { get; set; }
        public string SalePaymentID { get; set; }
    }
}
