/*
 * The only constructor sets method "BOLETO" and a MoipBoleto holding the given expiration date.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipFundingInstrument
    {
        public string Method { get; set; }
        public MoipBoleto Boleto { get; set; }

        public MoipFundingInstrument(string expirationDate)
        {
            Method = "BOLETO";
            Boleto = new MoipBoleto(expirationDate);
        }
    }
}
