namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceAgreementEmailInformation
    {
    }
}
