/*
 * Wraps one ProductMyTapp under a product property for sending.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappCreateProductRequest
    {
        public ProductMyTapp product { get; set; }
    }
}
