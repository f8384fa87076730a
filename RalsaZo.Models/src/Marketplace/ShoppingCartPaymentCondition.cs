/*
 * Cart payment option: int ID, name, type, value and a list of MarketplaceInstallment entries.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Marketplace
{
    public class ShoppingCartPaymentCondition
    {
        public int paymentConditionID { get; set; }
        public string name { get; set; }
        public string paymentConditionType { get; set; }
        public decimal value { get; set; }
        public List<MarketplaceInstallment> Installments { get; set; }
    }
}
