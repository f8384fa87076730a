/*
 * Areas a content search can target, numbered 1 to 6; no zero member.
 */
namespace RalsaZo.Models.Common.Enums
{
    public enum ContentSearchEnum
    {
        Catalog = 1,
        Sale = 2,
        Purchase = 3,
        Person = 4,
        Bills = 5,
        Invoice = 6
    }
}
