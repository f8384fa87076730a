/*
 * Origin codes 0 to 2; Nacional at 0 is the default.
 */
namespace RalsaZo.Models.Tax
{
    public enum CstEnum
    {
        Nacional = 0,

        Estrangeira_Direta = 1,

        Estrangeira_Mercado_Interno = 2
    }
}
