using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Envelope do retorno de <c>/Produtos/listarPremio</c>.
	/// </summary>
	public class BradescoSegurosCalculoResponse
	{
		public bool Sucesso { get; set; }
		public string Mensagem { get; set; }
		public BradescoSegurosCalculoProduto Produto { get; set; }
	}

	/// <summary>
	/// Caixa <c>produto</c> do cálculo: os totais (<c>valorPremioTotal</c>,
	/// <c>valorPremioComercialTotal</c>, <c>valorIOFTotal</c>) e a lista de
	/// coberturas/serviços com cada valor.
	/// </summary>
	public class BradescoSegurosCalculoProduto
	{
		/// <summary>
		/// Not nullable: a missing total reads as 0, indistinguishable from a real zero premium.
		/// </summary>
		public decimal ValorPremioTotal { get; set; }
		public decimal ValorPremioComercialTotal { get; set; }
		public decimal ValorIOFTotal { get; set; }
		public List<BradescoSegurosCalculoCobertura> CoberturaLista { get; set; }
	}

	/// <summary>
	/// Entrada de cobertura/serviço do retorno do cálculo.
	/// <see cref="CodigoCobertura"/> casa com
	/// <c>BradescoSegurosCoberturaPega.CodigoInternoCobertura</c>.
	/// </summary>
	public class BradescoSegurosCalculoCobertura
	{
		public int CodigoCobertura { get; set; }
		public decimal ValorIOF { get; set; }
		public decimal ValorCapital { get; set; }
		/// <summary>
		/// An object holding ValorPremio and the nested commercial premium, not a number.
		/// </summary>
		public BradescoSegurosCalculoPremio ValorPremioTotal { get; set; }
	}

	/// <summary>
	/// Premium of one coverage, with its commercial part nested beneath.
	/// </summary>
	public class BradescoSegurosCalculoPremio
	{
		public decimal ValorPremio { get; set; }
		public BradescoSegurosCalculoPremioComercial PremioComercial { get; set; }
	}

	public class BradescoSegurosCalculoPremioComercial
	{
		public decimal ValorPremio { get; set; }
	}
}
