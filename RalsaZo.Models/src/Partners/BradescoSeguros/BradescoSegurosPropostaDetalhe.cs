using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Proposta com beneficiários, críticas e o pedido vinculado.
	/// </summary>
	public class BradescoSegurosPropostaDetalhe
	{
		public BradescoSegurosProposta Proposta { get; set; }
		public List<BradescoSegurosPropostaBeneficiario> Beneficiarios { get; set; }
		public List<BradescoSegurosPropostaCritica> Criticas { get; set; }
		/// <summary>
		/// May be null, since PedidoUpStoreID on the proposal is nullable.
		/// </summary>
		public BradescoSegurosPedidoUpStoreResumo Pedido { get; set; }
		public SituacaoPagamentoEnum? SituacaoPagamento { get; set; }
	}

	/// <summary>
	/// Resultado de uma operação sobre a proposta: o detalhe em caso de
	/// sucesso, ou o motivo da recusa e os erros de campo.
	/// </summary>
	public class BradescoSegurosPropostaOperacao
	{
		public BradescoSegurosPropostaDetalhe Detalhe { get; set; }
		public PropostaRecusaEnum? Recusa { get; set; }
		/// <summary>
		/// Separate from Recusa; uses the same enum type as
		/// BradescoSegurosElegibilidadeResultado.Motivo.
		/// </summary>
		public MotivoInelegibilidadeEnum? MotivoInelegibilidade { get; set; }
		public int? PropostaExistenteID { get; set; }
		public int? ApoliceID { get; set; }
		public Dictionary<string, string> ErrosDeCampo { get; set; }
	}
}
