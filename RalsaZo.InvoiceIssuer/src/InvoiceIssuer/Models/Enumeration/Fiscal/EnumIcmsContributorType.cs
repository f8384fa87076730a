/*
 * ICMS contributor categories numbered 1 to 3, each with a display Description. No member has the
 * value 0.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumIcmsContributorType
	{
		[Description("Contribuinte")]
		Contributor = 1,

		[Description("Contribuinte isento de Inscrição Estadual")]
		ContributorExemptIe = 2,

		[Description("Não contribuinte")]
		NotContributor = 3
	}
}
