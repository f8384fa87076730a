/*
 * Adds a success flag and a category list to the base reply; data is null when absent.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappAllCategoryResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public List<CategoryMyTapp> data { get; set; }
    }
}
