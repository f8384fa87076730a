/*
 * Financial origins numbered 2 to 17; none is 0 or 1, so the default names none. Comissões uses a
 * non-ASCII letter, which C# permits.
 */
namespace RalsaZo.Models.Financial
{
    public enum FinancialOriginsEnum
    {
        Despesas = 2,
        Receitas = 3,
        Impostos = 4,
        Comissões = 5,
        Compras = 6,
        Vendas = 7,
        PDV = 8,
        Restaurante = 9,
        Ecommerce = 10,
        OS = 11,
        OtherInvoice = 12,
        EcommerceSalesOrder = 13,
        NFe = 14,
        OrderCreate = 15,
        RalsaZo = 16,
        SaleOrderFromArchitect = 17,
    }
}
