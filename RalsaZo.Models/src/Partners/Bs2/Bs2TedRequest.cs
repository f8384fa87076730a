/*
 * TED transfer request: payee, same-ownership flag, and amount as a double.
 */
namespace RalsaZo.Models.Partners.Bs2
{
    public class Bs2TedRequest
    {
        public favorecidoTed favorecido { get; set; }
        public bool mesmaTitularidade { get; set; }
        public double valor { get; set; }
    }
}
