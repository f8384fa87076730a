/*
 * Who bears installment cost; Seller, at 0, is the default.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public enum InstallmentCostPayer
    {
        Seller = 0,
        Buyer = 1,
    }
}
