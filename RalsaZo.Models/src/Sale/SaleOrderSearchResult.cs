using System;

namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// Pedido de venda retornado pela busca geral do mobile (listagem + filtros +
    /// dados do cliente efetivo).
    /// </summary>
    public class SaleOrderSearchResult
    {
        public int SaleOrderID { get; set; }
        public SaleOrderStatusEnum Status { get; set; }
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// Delivery and billing dates are nullable and may be absent.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        public DateTime? BillingDate { get; set; }
        public decimal Total { get; set; }

        /// <summary>
        /// Cliente efetivo (pedido.ClientID -> vinculado -> ExecutedClientID).
        /// </summary>
        public int ClientID { get; set; }
        /// <summary>
        /// Name, email and phone describe the effective client in ClientID, which is not
        /// necessarily the order's own client.
        /// </summary>
        public string ClientName { get; set; }
        public string ClientEmail { get; set; }
        public string ClientPhone { get; set; }
    }
}
