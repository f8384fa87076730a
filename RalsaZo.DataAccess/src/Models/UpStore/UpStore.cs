/*
 * Links an UpStore id and trade name to a BcashConfiguration, with no logic.
 */
using RalsaZo.Models.Partners.BCash;

namespace RalsaZo.Models.UpStore
{
    public class UpStore
    {
        public BcashConfiguration BCashConfiguration { get; set; }
        public int UpStoreID { get; set; }
        public string CompanyTradeName { get; set; }
    }
}
