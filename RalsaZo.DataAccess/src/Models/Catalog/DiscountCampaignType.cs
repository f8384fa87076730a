/*
 * Empty class with no members, usable only as a type name.
 */
namespace RalsaZo.Models.Catalog
{
    public class DiscountCampaignType
    {
    }
}
