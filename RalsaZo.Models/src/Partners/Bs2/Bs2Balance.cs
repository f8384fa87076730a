/*
 * Account balance as two doubles: valor and the blocked amount, bloqueado.
 */
namespace RalsaZo.Models.Partners.Bs2
{
    public class Bs2Balance
    {
        public double valor { get; set; }
        public double bloqueado { get; set; }
    }
}
