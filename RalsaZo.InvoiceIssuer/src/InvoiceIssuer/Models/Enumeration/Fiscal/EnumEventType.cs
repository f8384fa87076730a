/*
 * Fiscal event types whose enum values are the six-digit event codes, so casting a code gives the
 * member directly. The Description is display text only.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumEventType
	{
		[Description("Cancelamento")]
		Cancelamento = 110111,

		/// <summary>
		/// Values do not follow declaration order: Correcao (110110) is lower than Cancelamento
		/// (110111), which is declared above it.
		/// </summary>
		[Description("Carta de Correcao")]
		Correcao = 110110,

		[Description("Confirmacao da Operacao")]
		Confirmacao = 210200,

		[Description("Ciencia da Operacao")]
		Ciencia = 210210,

		[Description("Desconhecimento da Operacao")]
		Desconhecimento = 210220,

		[Description("Operacao nao Realizada")]
		NaoRealizada = 210240,

		[Description("Prestacao do Servico em Desacordo")]
		Desacordo = 610110,

		[Description("Vinculacao Pagamento")]
		VinculacaoPagamento = 110300,

		[Description("ECONF")]
		ConciliacaoFinanceira = 110750,
	}
}
