/*
 * Pix key kinds numbered 0 to 4; CPF is the default.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum PixKeyTypeEnum
    {
        CPF = 0,
        CNPJ = 1,
        EMAIL = 2,
        CELLPHONE = 3,
        RANDOM = 4
    }
}
