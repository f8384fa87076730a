/*
 * Codes 1 and 9; the default of 0 names neither member.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum IcmsContributorTypeEnum
	{
		Taxpayer = 1,
		None = 9,
	}
}
