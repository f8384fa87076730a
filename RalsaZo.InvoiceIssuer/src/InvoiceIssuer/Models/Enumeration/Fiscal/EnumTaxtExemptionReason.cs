/*
 * A single reason code, 1; the default of 0 has no name.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumTaxtExemptionReason
	{
		MonofasicoRecolhidoAnteriormente = 1,
	}
}
