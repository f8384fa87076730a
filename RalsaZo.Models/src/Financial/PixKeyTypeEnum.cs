/*
 * Key types: CPF is set to 1, the rest follow implicitly, ending with RandomKey at 5.
 */
namespace RalsaZo.Models.Financial
{
    public enum PixKeyTypeEnum
    {
        CPF = 1,
        CNPJ,
        Email,
        Mobile,
        RandomKey
    }
}
