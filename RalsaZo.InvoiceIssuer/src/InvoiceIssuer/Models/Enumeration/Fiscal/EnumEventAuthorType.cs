/*
 * Event author types with the explicit values 1, 2, 3, 5, 6, 8 and 9. Casting 4 or 7 yields a
 * value with no name.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumEventAuthorType
	{
		[Description("Empresa Emitente")]
		Emitente = 1,

		[Description("Empresa Destinataria")]
		Destinatario = 2,

		[Description("Empresa")]
		Empresa = 3,

		[Description("Fisco")]
		Fisco = 5,

		[Description("RFB")]
		RFB = 6,

		[Description("Empresa Sucessora")]
		EmpresaSucessora = 8,

		[Description("Outros Orgaos")]
		OutrosOrgaos = 9
	}
}
