/*
 * Adds a success flag and the returned CategoryMyTapp to the base reply.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappCreateCategoryResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public CategoryMyTapp data { get; set; }
    }
}
