/*
 * Request envelopes for the partner calls. Most pair a FidelityAccount with one payload: a
 * customer, a customer update, a discount check, a sale, a cancellation or a partial reversal. The
 * token requests carry the account inside CreateToken or ValidateToken, and BalanceQueryRequest
 * carries DadosLogin instead.
 */
using System.Collections.Generic;
using RalsaZo.Models.Partners.FidelityProgram.Partners.Marka;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Models.Pos;

namespace RalsaZo.Models.Partners.Marka
{
    public class MarkaClient
    {
        public FidelityClient Client { get; set; }
        public FidelityAccount FidelityAccount { get; set; }
    }
    public class UpdateClientMarka
    {
        public FidelityAccount FidelityAccount { get; set; }
        public atualizaCadastro UpdateClient { get; set; }
    }
    public class ValidDiscount
    {
        public string cpfcnpj { get; set; }
        public string cartao { get; set; }
        /// <summary>
        /// The amounts here are decimal, unlike the string amounts in venda.
        /// </summary>
        public decimal valortotalliquido { get; set; }
        public decimal valor_resgate { get; set; }
        public FidelityAccount FidelityAccount { get; set; }
    }
    
    public class InsertSaleMarka
    {
        public FidelityAccount FidelityAccount { get; set; }
        public venda SaleMarka { get; set; }
    }
    public class SaleCancel
    {
        public Estorno Venda { get; set; }
        public EstornoItem EstornoItem { get; set; }
        public FidelityAccount FidelityAccount { get; set; }
    }
    public class PartialSaleReversalRequest
    {
        public string couponID { get; set; }
        public string cpf { get; set; }
        public FidelityAccount FidelityAccount { get; set; }
        public Estorno Estorno { get; set; }
        public List<PosCouponReturnItem> PosCouponReturnItem { get; set; }
    }
    public class BalanceQueryRequest
    {
        public consulta_cliente consulta_cliente { get; set; }
        public DadosLogin dadoslogin { get; set; }
    }
    public class GeraTokenRequest
    {
        /// <summary>
        /// GeraToken is a public field, not a property, so tools and serializers that read only
        /// properties will not see it.
        /// </summary>
        public CreateToken GeraToken;
    }
    public class ValidateTokenRequest
    {
        public ValidateToken validateToken { get; set; }
    }
}
