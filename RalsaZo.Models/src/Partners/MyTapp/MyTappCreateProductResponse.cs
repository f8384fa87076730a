/*
 * Adds a success flag and the returned ProductMyTapp to the base reply.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappCreateProductResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public ProductMyTapp data { get; set; }
    }
}
