/*
 * Describes one order: ids, status, dates, wallet, amounts, line items, buyer and QR code text.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    using System;
    using System.Collections.Generic;

    public class ShipayOrder
    {
        /// <summary>
        /// Id da Transação no RalsaZo
        /// </summary>
        public int? PartnerTransactionID { get; set; }

        public int? ShipayOrderID { get; set; }

        public string OrderID { get; set; }

        /// <summary>
        /// Paid amount, ids and timestamps are nullable so an unset value differs from zero, while
        /// Total always has a value and defaults to 0.
        /// </summary>
        public decimal? PaidAmount { get; set; }

        public ShipayOrderStatusEnum Status { get; set; }

        public DateTime? CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public string OrderReference { get; set; }

        public ShipayWallet Wallet { get; set; }

        public string WalletName { get; set; }

        public decimal Total { get; set; }

        public List<ShipayOrderItem> Items { get; set; }

        public ShipayBuyer Buyer { get; set; }

        public string QrCode { get; set; }
    }
}
