using System;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Resumo do pedido da loja vinculado à proposta.
	/// </summary>
	public class BradescoSegurosPedidoUpStoreResumo
	{
		public int OrderID { get; set; }
		public int Status { get; set; }
		/// <summary>
		/// Nullable, unlike the PlanoID of the plan and proposal types.
		/// </summary>
		public PlanoEnum? PlanoID { get; set; }
		public int? PaymentMethodID { get; set; }
		public DateTime? UltimoPagamentoEm { get; set; }
		public DateTime? DataPedido { get; set; }
		public DateTime? Expire { get; set; }
	}
}
