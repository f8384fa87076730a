/*
 * Extends MyTappApiBaseResponse with a success flag and the CategoryMyTapp given back as data.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappUpdateCategoryResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public CategoryMyTapp data { get; set; }
    }
}
