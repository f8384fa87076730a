/*
 * Payment types with explicit values that have gaps: no member has the value 6, 7, 8, 9 or 14.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumPaymentType
	{
		[Description("Sem pagamento")]
		None = 0,
		[Description("Dinheiro")]
		Money = 1,
		[Description("Cheque")]
		Check = 2,
		[Description("Cartão de Crédito")]
		CreditCard = 3,
		[Description("Cartão de Débito")]
		DebitCard = 4,
		[Description("Crédito da Loja")]
		StoreCredit = 5,
		[Description("Vale Alimentação")]
		ValeAlimentacao = 10,
		[Description("Vale Refeição")]
		ValeRefeicao = 11,
		[Description("Vale Presente")]
		ValePresente = 12,
		[Description("Outros")]
		Other = 99,
		/// <summary>
		/// Vale shares the value 99 with Other, so the value 99 cannot tell the two apart. This
		/// declaration also does not fix which name or Description a conversion of 99 yields.
		/// </summary>
		[Description("Vale")]
		Vale = 99,
		[Description("Vale Combustível")]
		ValeCombustivel = 13,
		[Description("Boleto Bancário")]
		BankBillet = 15,
		[Description("Depósito Bancário")]
		BankDeposit = 16,
		[Description("Pix")]
		Pix = 17,
		[Description("Transferência bancária, Carteira Digital")]
		BankTransfer = 18,
		[Description("Programa de fidelidade, Cashback, Crédito Virtual")]
		Cashback = 19,
	}
}
