/*
 * Print layout options with explicit values that are not contiguous. A stored number must match
 * one of them exactly to name a member.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumPrintOrientation
	{
		Retrato = 21,
		Paisagem = 22,
		SemgeracaodeDANFE = 167,
		DANFESimplificado = 168,
		DANFENFCe = 169,
		DANFENFCeemmensagem = 170,
		DANFESimplificadoTipo2 = 171
	}
}
