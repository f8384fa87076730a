/*
 * Holds two integers, Tipo and Codigo, with no checks.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class Movement
    {
        public int Tipo { get; set; }
        public int Codigo { get; set; }
    }
}
