/*
 * Decimal saldo_disponivel, maximoresgate and minimoresgate come back with the coderro and msgerro
 * pair and a bool success.
 */
namespace RalsaZo.Models.Partners.Marka
{
   public class ValidDiscountResponse
    {
        public decimal saldo_disponivel { get; set; }
        public decimal maximoresgate { get; set; }
        public decimal minimoresgate { get; set; }
        public string msgerro { get; set; }
        public int coderro { get; set; }
        public bool success { get; set; }

    }
}
