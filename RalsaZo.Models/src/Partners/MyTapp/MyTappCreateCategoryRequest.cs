/*
 * Wraps one CategoryMyTapp under a category property for sending.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappCreateCategoryRequest
    {
        public CategoryMyTapp category { get; set; }
    }
}
