/*
 * Describes one receivable: gross_amount is a whole-number int, while net_amount and each fee
 * value are nullable decimals. Nothing here derives net_amount from gross_amount minus fees.
 * number_of_installments wraps a single total count.
 */
using System.Collections.Generic;
using System;
namespace RalsaZo.Models.Partners.Belvo
{
    public class ReceivableTransaction
    {
        public string institution_transaction_id { get; set; }
        public string type { get; set; }
        public string value_date { get; set; }
        public int gross_amount { get; set; }
        public string id { get; set; }
        public DateTime? created_at { get; set; }
        public decimal? net_amount { get; set; }
        public List<ReceivableTransactionFee> fees { get; set; }
        public ReceivableTransactionInstallments number_of_installments { get; set; }
    }
}
