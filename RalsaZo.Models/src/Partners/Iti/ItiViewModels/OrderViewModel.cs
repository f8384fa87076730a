using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Iti.ItiViewModels
{
    /// <summary>
    /// Flat view combining Order and OrderResponse fields without JSON names.
    /// </summary>
    public class OrderViewModel
    {
        public string County { get; set; }
        public decimal Value { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal PremiumValue { get; set; }
        public string CartId { get; set; }
        public List<ItemsOrder> ItemsOrdered { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Transação enviada no Pedido ex. M647896
        /// </summary>
        public string TransactionID { get; set; }
        /// <summary>
        /// Contendo o Orderld do pedido retornado pela Itaú ex. 419143079144611
        /// </summary>
        public string OrderId { get; set; }
    }
}
