/*
 * Document owner kinds numbered 0 to 4; empresa is the default.
 */
namespace RalsaZo.Models.Partners.QFlash
{
    public enum DocumentoResourceOwner
    {
        empresa = 0,
        pessoa_fisica = 1,
        pessoa_juridica = 2,
        conta_pj = 3,
        socio_pj = 4,
    }
}
