using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Envelope do retorno de <c>/Produtos/listarCoberturasPremio</c>.
	/// </summary>
	public class BradescoSegurosCoberturasResponse
	{
		/// <summary>
		/// Read Produto only after checking this; nothing in the type keeps Produto non-null.
		/// </summary>
		public bool Sucesso { get; set; }
		public string Mensagem { get; set; }
		public BradescoSegurosCoberturasProduto Produto { get; set; }
	}

	/// <summary>
	/// Caixa <c>produto</c> de coberturas, com as listas de coberturas e
	/// de serviços.
	/// </summary>
	public class BradescoSegurosCoberturasProduto
	{
		/// <summary>
		/// Coverages and services share one entry type, so an entry alone does not tell which list
		/// it came from.
		/// </summary>
		public List<BradescoSegurosCoberturaPega> CoberturaLista { get; set; }
		public List<BradescoSegurosCoberturaPega> ServicoLista { get; set; }
	}

	/// <summary>
	/// Entrada de uma cobertura ou serviço das listas <c>coberturaLista</c>
	/// e <c>servicoLista</c>.
	/// </summary>
	public class BradescoSegurosCoberturaPega
	{
		/// <summary>
		/// Código da cobertura ou serviço que o beneficiário deseja.
		/// </summary>
		public int CodigoCobertura { get; set; }

		/// <summary>
		/// Código da tabela interna da cobertura. Casa com
		/// <c>BradescoSegurosCalculoCobertura.CodigoCobertura</c>.
		/// </summary>
		public int CodigoInternoCobertura { get; set; }

		/// <summary>
		/// Descrição da cobertura ou serviço.
		/// </summary>
		public string NomeCobertura { get; set; }

		/// <summary>
		/// Valor limite mínimo para contratação da cobertura.
		/// </summary>
		public decimal? ValorLimiteMinimoContratacao { get; set; }

		/// <summary>
		/// Idade limite mínima do segurado.
		/// </summary>
		public int? IdadeLimiteMinimo { get; set; }

		/// <summary>
		/// Upper age limit, paired with IdadeLimiteMinimo; null when the response gives no limit.
		/// </summary>
		public int? IdadeLimiteMaximo { get; set; }
	}
}
