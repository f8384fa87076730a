/*
 * Item condition with Portuguese names and lowercase English Description text, numbered 1 to 3.
 */
using System.ComponentModel;
namespace RalsaZo.Models.Partners.Facebook
{
    public enum FacebookConditionEnum
    {
        [Description("new")]
        Novo=1,
        [Description("refurbished")]
        Recondicionado=2,
        [Description("used")]
        Usado=3
    }
}
