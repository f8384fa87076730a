/*
 * Recipient codes 1, 2 and 9; the default of 0 has no name.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumInvoiceRecipientIcmsType
	{
		Taxpayer = 1,
		TaxpayerExempt = 2,
		NonTaxpayerIndividual = 9,
	}
}
