/*
 * Wraps the one ProductMyTapp that a remove request sends in its product property.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappRemoveProductRequest
    {
        public ProductMyTapp product { get; set; }
    }
}
