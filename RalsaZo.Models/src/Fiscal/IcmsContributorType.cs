/*
 * ICMS contributor categories numbered 1 to 3, each carrying a Portuguese DescriptionAttribute
 * label; no member is 0.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// 	IcmsContributorType
    /// 	Contributor = 1
    /// 	ContributorExemptIe = 2
    /// 	NotContributor = 3
    /// </summary>
    public enum IcmsContributorType
    {
        [Description("Contribuinte")]
        Contributor = 1,

        [Description("Contribuinte Isento de Inscrição")]
        ContributorExemptIe = 2,

        [Description("Não contribuinte")]
        NotContributor = 3
    }
}
