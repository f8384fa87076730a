/*
 * Records one product purchase: product, channel, customer document and email, and the business,
 * user, purchase and client IDs. It also holds the sale type, a status flag, a double amount, the
 * purchase date and the date it was sent to the partner.
 */
using System;

namespace RalsaZo.Models.Partners.Serasa
{
    public class SerasaProduct
    {
        public string ProductId { get; set; }
        public string Channel { get; set; }
        public string Document { get; set; }
        public string Email { get; set; }
        public string BusinessId { get; set; }
        public string UserId { get; set; }
        public string PurchaseId { get; set; }
        public string ClientId { get; set; }
        public string TypeSale { get; set; }
        public bool Status { get; set; }
        public DateTime Date { get; set; }
        public DateTime DateSendPartner { get; set; }
        public double Amount { get; set; }
    }

}
