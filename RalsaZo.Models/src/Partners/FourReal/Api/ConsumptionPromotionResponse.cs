/*
 * Holds a promotion reply: a validity flag with message, the discount total and quantity as
 * decimals, and several integer ids.
 */
namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class ConsumptionPromotionResponse
    {
        public bool valido { get; set; }
        public string mensagem { get; set; }
        /// <summary>
        /// percentual is a string while the discount total is a decimal, so callers parse it
        /// themselves.
        /// </summary>
        public string percentual { get; set; }
        public decimal valor_total_desconto_ticket { get; set; }
        public decimal Quantidade { get; set; }
        public int id_historico_Produto { get; set; }
        public string OperacaoItem { get; set; }
        public int id_produto { get; set; }
        public int id_publico_campanha { get; set; }
    }
}
