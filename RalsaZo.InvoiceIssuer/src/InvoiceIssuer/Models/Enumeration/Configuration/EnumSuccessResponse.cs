/*
 * Success statuses whose enum values are the numeric response codes themselves, with the
 * Description as display text. Declaration order does not follow the values: Send is 103 but
 * Inquire is 100.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration
{
	public enum EnumSuccessResponse
	{
		[Description("Documento fiscal enviado")]
		Send = 103,

		[Description("Autorizado uso do documento fiscal")]
		Inquire = 100,

		[Description("Documento fiscal cancelado")]
		Cancel = 101,

		[Description("Inutilização de número homologado")]
		SkipNumber = 102,

		[Description("Documento fiscal em processamento")]
		Processing = 105,

		[Description("Evento registrado e vinculado ao documento fiscal")]
		Event = 135
	}
}
