/*
 * A plain record of one credit: a decimal amount, its CreditTypeEnum kind, a name and a date.
 */
using System;

namespace RalsaZo.Models.Partners.LeadUser
{
    public class Credit
    {
        public decimal Value { get; set; }   
        public CreditTypeEnum Type { get; set; }   
        public string Name { get; set; }   
        public DateTime Date { get; set; }   
    }
}
