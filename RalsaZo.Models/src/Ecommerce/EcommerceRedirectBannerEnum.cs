namespace RalsaZo.Models.Ecommerce
{

    /// <summary>
    /// 	EcommerceRedirectBannerEnum
    /// 		Item = 1,
    /// 		Category = 2,
    /// 		Subcategory = 3,
    /// </summary>
    public enum EcommerceRedirectBannerEnum
    {
        /// <summary>
        /// Values start at 1; 0 is undefined.
        /// </summary>
        Item = 1,
        Category = 2,
        Subcategory = 3
    }
}
