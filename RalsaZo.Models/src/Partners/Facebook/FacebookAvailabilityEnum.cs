/*
 * Portuguese member names mapped to lowercase English Description text with spaces; numbering
 * starts at 1.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Partners.Facebook
{
    public enum FacebookAvailabilityEnum
    {
        [Description("in stock")]
        EmEstoque=1,
        [Description("available for order")]
        SobEncomenta=2,
        [Description("out of stock")]
        Indisponivel=3
    }
}
