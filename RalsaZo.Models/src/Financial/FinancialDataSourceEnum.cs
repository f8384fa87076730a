/*
 * Sources of financial data; no member has 2, so values skip from Cnab 1 to OpenFinance 3.
 */
namespace RalsaZo.Models.Financial
{
    public enum FinancialDataSourceEnum
    {
        Ofx = 0,
        Cnab = 1,
        OpenFinance = 3,
        Banking = 4,
        BankBalance = 5,
        FITBANK = 6,
        OpenFinanceBankStatement = 7,
    }
}
