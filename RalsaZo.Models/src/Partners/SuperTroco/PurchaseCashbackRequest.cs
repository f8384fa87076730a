/*
 * Request carrying a locator and a balance, with the balance held as a string.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class PurchaseCashbackRequest
    {
        public string locator { get; set; }

        public string superTrocoBalance { get; set; }
    }
}
