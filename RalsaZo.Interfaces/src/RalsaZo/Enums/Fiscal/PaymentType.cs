/*
 * Payment kinds, each with a Portuguese display name in a Description attribute from
 * System.ComponentModel.
 */
using System.ComponentModel;

namespace RalsaZo.Enums.Fiscal
{
    /// <summary>
    /// Enum com os tipos de pagamento
    /// </summary>
    public enum PaymentType
    {
        [Description("Sem pagamento")] None = 0,
        [Description("Dinheiro")] Money = 1,
        [Description("Cheque")] Check = 2,
        [Description("Cartão de Crédito")] CreditCard = 3,
        [Description("Cartão de Débito")] DebitCard = 4,
        [Description("Crédito da Loja")] StoreCredit = 5,
        /// <summary>
        /// The numbers have gaps, so 6 to 9 and 14 are unassigned, and 13 and 15 are declared after
        /// 99, so the declaration order does not follow the numeric order.
        /// </summary>
        [Description("Vale Alimentação")] ValeAlimentacao = 10,
        [Description("Vale Refeição")] ValeRefeicao = 11,
        [Description("Vale Presente")] ValePresente = 12,
        [Description("Vale")] Vale = 99,
        [Description("Vale Combustível")] ValeCombustivel = 13,
        [Description("Boleto Bancário")] BankBillet = 15,
        [Description("Outros")] Other = 99
    }
}
