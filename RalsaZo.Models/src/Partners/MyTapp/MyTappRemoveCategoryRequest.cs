/*
 * Wraps the one CategoryMyTapp that a remove request sends in its category property.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappRemoveCategoryRequest
    {
        public CategoryMyTapp category { get; set; }
    }
}
