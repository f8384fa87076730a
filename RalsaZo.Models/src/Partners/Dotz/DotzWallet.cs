/*
 * Wallet balance shape that converts available points to money.
 */
namespace RalsaZo.Models.Partners.Dotz
{
	public class DotzWallet
	{
    }


    public class BalanceGetResponse
    {
        public double pending { get; set; }
        public double expiring { get; set; }
        public string nextExpirationDate { get; set; }
        public double available { get; set; }
        public double MoneyValues { get; set; } = 0.03;
        public double valueCurrency { get; private set; }

        /// <summary>
        /// Call this after available is filled, because valueCurrency stays 0 until then. For
        /// example, 1000 at the default 0.03 gives about 30.
        /// </summary>
        public void convertDotzToCurrency()
        {
            this.valueCurrency = this.MoneyValues * this.available;
        }
    }
}
