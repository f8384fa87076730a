/*
 * Template choice; Default is 0 and Simple is 1.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum TemplateTypeEnum
    {
        Default = 0,
        Simple = 1
    }
}
