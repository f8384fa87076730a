/*
 * Tax regimes numbered 1 to 6 in sequence; an unset value of 0 matches none.
 */
namespace RalsaZo.Models.Tax
{
    public enum EnumTaxRegime
    {
        SimplesNacional = 1,

        EmpresadePequenoPorte  = 2,
        
        MicroEmpresa = 3,

        LucroPresumido = 4,

        LucroReal = 5,

        Exterior = 6
    }
}
