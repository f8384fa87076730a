/*
 * Wraps the one CategoryMyTapp that an update request sends in its category property.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappUpdateCategoryRequest
    {
        public CategoryMyTapp category { get; set; }
    }
}
