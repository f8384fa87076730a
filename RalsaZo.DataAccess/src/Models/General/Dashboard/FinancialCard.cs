/*
 * A dashboard financial card that carries only the banking balance.
 */
namespace RalsaZo.Models.General.Dashboard
{
    public class FinancialCard
    {
        public decimal BankingBalance { get; set; }
    }
}
