/*
 * Boleto block whose only constructor requires the expiration date string, stored without format
 * checks.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipBoleto
    {
        public string ExpirationDate { get; set;}

        public MoipBoleto(string expirationDate)
        {
            ExpirationDate = expirationDate;
        }
    }
}
