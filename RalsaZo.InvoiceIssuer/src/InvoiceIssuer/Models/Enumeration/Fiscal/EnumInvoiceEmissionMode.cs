/*
 * Two emission codes as explicit integers, 1 and 9; the values between them are unnamed.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumInvoiceEmissionMode
	{
		Normal = 1,
		ContingencyNFCe = 9,
	}
}
