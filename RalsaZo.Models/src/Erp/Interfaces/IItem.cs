/*
 * Declares an empty marker interface and a generic interface that extends it; neither requires any
 * member.
 */
namespace RalsaZo.Erp.Interfaces
{
    public interface IItem
    {
    }

    public interface IItem<TItemUnit, TSubcategory, TEcommerceCategory, TEcommerceSubcategory, TBrand, TFragmentationItemUnit, TNcm, TTaxItemType, TCest, TCfop, TTag, TPosButton, TCategory> : IItem
    {
    }
}
