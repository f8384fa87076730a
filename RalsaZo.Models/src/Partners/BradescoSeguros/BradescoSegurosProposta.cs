/*
 * Holds the stored proposal row and two kinds of child row linked to it.
 * BradescoSegurosPropostaBeneficiario and BradescoSegurosPropostaCritica each carry PropostaID and
 * InstallID, which point back to a BradescoSegurosProposta. The proposal groups the insured's
 * data, the chosen plan and prices, the eligibility check, the store order and payment, and the
 * partner submission with its raw request and response JSON. Unlike the form model
 * BradescoSegurosPropostaDados, codes such as SexoCodigo are ints here.
 */
using System;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Proposta gravada, com os dados do segurado, do plano e das etapas
	/// de envio e pagamento.
	/// </summary>
	public class BradescoSegurosProposta
	{
		public int ID { get; set; }
		public int InstallID { get; set; }
		public DateTime CriadoEm { get; set; }
		public DateTime? AtualizadoEm { get; set; }
		/// <summary>
		/// Status is the local PropostaStatusEnum. The partner's own status is kept apart in
		/// StatusBradesco, its description and its date, which are all nullable and follow the
		/// shape of BradescoSegurosStatusItem.
		/// </summary>
		public PropostaStatusEnum Status { get; set; }
		public DateTime StatusAlteradoEm { get; set; }
		public int? StatusBradesco { get; set; }
		public string StatusBradescoDescricao { get; set; }
		public DateOnly? StatusBradescoData { get; set; }
		public DateTime? SincronizadoEm { get; set; }

		public PlanoEnum PlanoID { get; set; }
		public int CodigoProduto { get; set; }
		public string ChaveProduto { get; set; }
		public int CdPlano { get; set; }
		public decimal PremioTotal { get; set; }
		public decimal PremioLiquido { get; set; }
		public string CoberturasJson { get; set; }

		public string Cpf { get; set; }
		public string Nome { get; set; }
		public DateOnly DataNascimento { get; set; }
		public int SexoCodigo { get; set; }
		public int? EstadoCivilCodigo { get; set; }
		public int? OcupacaoCodigo { get; set; }
		public string DsCargo { get; set; }
		public string Email { get; set; }
		public string DddCelular { get; set; }
		public string Celular { get; set; }
		public string DddResidencial { get; set; }
		public string TelefoneResidencial { get; set; }

		public string Logradouro { get; set; }
		public string Numero { get; set; }
		public string Complemento { get; set; }
		public string Bairro { get; set; }
		public string Cidade { get; set; }
		public string UF { get; set; }
		public string Cep { get; set; }
		public int? TipoResidenciaCodigo { get; set; }

		public int? TipoDocumentoCodigo { get; set; }
		public string NumeroDocumento { get; set; }
		public string OrgaoExpedidor { get; set; }
		public DateOnly? DataExpedicao { get; set; }

		/// <summary>
		/// These four fields mirror BradescoSegurosElegibilidadeResultado but are all nullable, so
		/// a row can exist with no check recorded.
		/// </summary>
		public DateTime? ElegibilidadeVerificadaEm { get; set; }
		public bool? SituacaoCpfOk { get; set; }
		public int? SituacaoCpfCodigo { get; set; }
		public bool? SubscricaoIniciada { get; set; }

		public int? PedidoUpStoreID { get; set; }
		public DateTime? PagoEm { get; set; }
		public DateTime? AssinaturaCanceladaEm { get; set; }
		public DateTime? EstornadoEm { get; set; }

		/// <summary>
		/// NroProposta is int?, the same type as BradescoSegurosRecebimentoResposta.NroProposta.
		/// </summary>
		public int? NroProposta { get; set; }
		public DateOnly? DtAssinatura { get; set; }
		public DateOnly? DtInicioVigencia { get; set; }
		public DateOnly? DtFinalVigencia { get; set; }
		public DateTime? EnviadoEm { get; set; }
		public DateTime? PagamentoInformadoEm { get; set; }
		/// <summary>
		/// The four Json strings keep raw request and response bodies as text, and nothing in this
		/// class parses them.
		/// </summary>
		public string EnvioRequestJson { get; set; }
		public string EnvioResponseJson { get; set; }
		public string PagamentoRequestJson { get; set; }
		public string PagamentoResponseJson { get; set; }
		public int? ApoliceID { get; set; }
	}

	/// <summary>
	/// Beneficiário de uma proposta gravada.
	/// </summary>
	public class BradescoSegurosPropostaBeneficiario
	{
		public int ID { get; set; }
		public int PropostaID { get; set; }
		public int InstallID { get; set; }
		public int Ordem { get; set; }
		public string Nome { get; set; }
		public int ParentescoCodigo { get; set; }
		public string ParentescoDescricao { get; set; }
		/// <summary>
		/// Percentual is a plain decimal, and nothing in this class checks its range or what a
		/// proposal's beneficiaries add up to.
		/// </summary>
		public decimal Percentual { get; set; }
	}

	/// <summary>
	/// Crítica registrada para uma proposta.
	/// </summary>
	public class BradescoSegurosPropostaCritica
	{
		/// <summary>
		/// Origem is a string, so these two named values are string constants rather than an enum.
		/// </summary>
		public const string OrigemConsulta = "10";
		public const string OrigemPagamento = "7";

		public int ID { get; set; }
		public int PropostaID { get; set; }
		public int InstallID { get; set; }
		public string CdCritica { get; set; }
		public string NmCritica { get; set; }
		public string Origem { get; set; }
		public DateTime RegistradaEm { get; set; }
		public DateTime UltimaVistaEm { get; set; }
		public bool Ativa { get; set; }
	}
}
