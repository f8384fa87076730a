/*
 * Statuses keyed by a sequential ordinal from 1 to 20, while each Description holds the status
 * code string. A returned code must be matched against the Descriptions, not cast to the enum. For
 * example, a returned code of 3 matches Codigo3, whose value is 13, while casting 3 gives
 * Cancelado.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumCStat
	{
		[Description("100")]
		Autorizado = 1,
		[Description("150")]
		AutorizadoForaPrazo = 2,
		[Description("101")]
		Cancelado = 3,
		[Description("110")]
		Denegado = 4,
		[Description("205")]
		DenegadoBaseSefaz = 5,
		[Description("301")]
		DenegadoIrregularidadeEmitente = 6,
		[Description("302")]
		DenegadoIrregularidadeDestinatario = 7,
		[Description("303")]
		DenegadoDestinatarioNaoHabilitado = 8,
		[Description("1001")]
		InscricaoMunicipalInvalida = 9,
		[Description("117")]
		Processando = 10,
		[Description("204")]
		DuplicidadeDocumento = 11,
		[Description("656")]
		ConsumoIndevidoNSU = 12,
		/// <summary>
		/// Some Descriptions contain letters, so codes must be compared as strings.
		/// </summary>
		[Description("3")]
		Codigo3 = 13,
		[Description("E821")]
		CodigoE821 = 14,
		[Description("E301")]
		CodigoE301 = 15,
		[Description("104")]
		LoteProcessado = 16,
		[Description("105")]
		LoteEmProcessamento = 17,
		[Description("L023")]
		CodigoL023 = 18,
		[Description("FENNOVIO9001")]
		CodigoFENNOVIO9001 = 19,
		[Description("120")]
		AutorizadoComAlerta = 20
	}
}
