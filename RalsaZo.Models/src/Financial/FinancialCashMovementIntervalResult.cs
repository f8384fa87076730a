/*
 * Result bundle: a CashMovement list plus two decimal balances, PeriodBalance and CurrentBalance.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Financial
{
    public class FinancialCashMovementIntervalResult
    {
        public List<CashMovement> DataResult { get; set; }
        public decimal PeriodBalance { get; set; }
        public decimal CurrentBalance { get; set; }
    }
}
