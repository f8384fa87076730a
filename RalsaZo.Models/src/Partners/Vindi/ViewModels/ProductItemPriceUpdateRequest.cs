namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    /// <summary>
    /// New price of a subscription's product item.
    /// </summary>
    public class ProductItemPriceUpdateRequest
    {
        public ProductItemPriceUpdateRequest(decimal price)
        {
            pricing_schema = new PricingSchemaCreateRequest { price = (double)price };
        }

        public PricingSchemaCreateRequest pricing_schema { get; set; }
    }
}
