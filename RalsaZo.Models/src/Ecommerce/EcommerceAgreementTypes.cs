/*
 * Agreement kinds; None takes the implicit value 0 and is the default, the other takes 1.
 */
namespace RalsaZo.Models.Ecommerce
{
    public enum EcommerceAgreementTypes
    {
        None,
        Getnet
    }
}
