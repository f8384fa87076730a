using System;

namespace RalsaZo.Models.Partners.LetsBank
{
    /// <summary>
    /// Transfer that a refund voucher points back to.
    /// </summary>
    public class Originaltransfer
    {
        /// <summary>
        /// A decimal, so the cents of the amount are kept when the value is bound.
        /// </summary>
        public decimal documentValue { get; set; }
        /// <summary>
        /// Identificador gerado pelo owner_account
        /// </summary>
        public string sourceId { get; set; }
        /// <summary>
        /// Identificador único da transação (SISPB)
        /// </summary>
        public string spb { get; set; }
        /// <summary>
        /// Data da transação
        /// </summary>
        public DateTime transactionTime { get; set; }
    }
}
