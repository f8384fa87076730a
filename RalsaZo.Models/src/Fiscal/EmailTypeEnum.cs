/*
 * Kinds of fiscal email numbered 0 to 5; Send is 0 and the default.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum EmailTypeEnum
    {
        Send = 0,
        Cancel = 1,
        Issue = 2,
        Root = 3,
        SCM = 4,
        XmlsToAccountant = 5,
    }
}
