/*
 * Print layout codes with gaps: 1, 2, 4 and 6, and the values between them have no name.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumInvoicePrintType
	{
		DanfeRetrato = 1,
		DanfePaisagem = 2,
		NFC = 4,
		DanfeSimplificadoType2AC = 6,
	}
}
