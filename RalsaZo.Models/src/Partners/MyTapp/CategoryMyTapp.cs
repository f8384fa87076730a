/*
 * Holds a category; category_id and visible are nullable, so null stays distinct from 0 and false.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class CategoryMyTapp
    {
        public string external_id { get; set; }
        public int? category_id { get; set; }
        public string name { get; set; }
        public bool? visible { get; set; }
    }
}
