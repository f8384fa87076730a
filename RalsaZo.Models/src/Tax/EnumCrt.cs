/*
 * Tax regime codes 1 to 4, with MEI last; 0 is undefined.
 */
namespace RalsaZo.Models.Tax
{
    public enum EnumCrt
    {
        SimplesNacional = 1,
        SimplesNacionalExcessoSublimite = 2,
        Lucro = 3,
        MEI = 4
    }
}
