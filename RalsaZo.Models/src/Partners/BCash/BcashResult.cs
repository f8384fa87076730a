/*
 * Plain result record with no JSON attributes, so a serializer maps each property by its C# name;
 * TransactionId is 64-bit while the other numeric fields are int.
 */
using System;

namespace RalsaZo.Models.Partners.BCash
{
    public class BcashResult
    {
        public string DescriptionStatus { get; set; }
        public string OrderId { get; set; }
        public string PaymentLink { get; set; }
        public int Status { get; set; }
        public Int64 TransactionId { get; set; }
        public int PaymentMethodId { get; set; }
        public int Installments { get; set; }
        public string Message { get; set; }
        public Boolean Success { get; set; }
    }
}
