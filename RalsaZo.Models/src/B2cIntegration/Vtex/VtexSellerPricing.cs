/*
 * Carries a seller price with its currency. The decimal constructor sets the currency code BRL and
 * the symbol R$. The empty constructor leaves both null and SalePrice at zero.
 */
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerPricing
    {
        public VtexSellerPricing()
        {
        }

        /// <summary>
        /// Price in reais, in the store's currency (BRL).
        /// </summary>
        public VtexSellerPricing(decimal salePrice)
        {
            Currency = "BRL";
            CurrencySymbol = "R$";
            SalePrice = salePrice;
        }

        public string Currency { get; set; }
        public decimal SalePrice { get; set; }
        public string CurrencySymbol { get; set; }
    }
}
