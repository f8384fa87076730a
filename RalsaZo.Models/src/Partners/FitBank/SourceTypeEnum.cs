/*
 * Source kinds numbered 0 to 2; RalsaZo_ERP is the default.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum SourceTypeEnum
    {
        RalsaZo_ERP = 0,
        RalsaZo_ServiceAPP = 1,
        TRANSFER = 2,
    }
}
