/*
 * Models plans for the showcase in two halves and a pair. BradescoSegurosPlano is what is shown
 * and sold, BradescoSegurosPlanosConteudo holds the priced coverage and assistance content of each
 * plan with a UTC update time, and BradescoSegurosPlanoComposto puts one of each together. Both
 * halves carry PlanoID as PlanoEnum, which is the field they share.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Apresentação de um plano na vitrine.
	/// </summary>
	public class BradescoSegurosPlano
	{
		public PlanoEnum PlanoID { get; set; }
		public string Nome { get; set; }
		public bool Recomendado { get; set; }
		public string BulletsJson { get; set; }
		public int CodigoProduto { get; set; }
		public int CdPlano { get; set; }
		public int UpStoreProductID { get; set; }
		/// <summary>
		/// Preco is the shown price and is stored apart from the content's PremioTotal.
		/// </summary>
		public decimal Preco { get; set; }
	}

	/// <summary>
	/// Conteúdo dos planos (coberturas, assistências e valores) e a data
	/// da última atualização.
	/// </summary>
	public class BradescoSegurosPlanosConteudo
	{
		public DateTime AtualizadoEmUtc { get; set; }
		public List<BradescoSegurosPlanoConteudo> Planos { get; set; }
	}

	public class BradescoSegurosPlanoConteudo
	{
		public PlanoEnum PlanoID { get; set; }
		public int CodigoProduto { get; set; }
		public string ChaveProduto { get; set; }
		/// <summary>
		/// These are the same three totals that BradescoSegurosCalculoProduto carries, held here as
		/// plain decimals.
		/// </summary>
		public decimal PremioTotal { get; set; }
		public decimal PremioComercial { get; set; }
		public decimal Iof { get; set; }
		/// <summary>
		/// Non-nullable, unlike the nullable age limits in BradescoSegurosCoberturaPega, so a
		/// missing limit reads as 0.
		/// </summary>
		public int IdadeMinima { get; set; }
		public int IdadeMaxima { get; set; }
		public List<BradescoSegurosCoberturaConteudo> Coberturas { get; set; }
		public List<BradescoSegurosAssistenciaConteudo> Assistencias { get; set; }
	}

	public class BradescoSegurosCoberturaConteudo
	{
		public int Codigo { get; set; }
		public int CodigoInterno { get; set; }
		public string Nome { get; set; }
		public decimal Capital { get; set; }
		public decimal PremioTotal { get; set; }
		public decimal PremioComercial { get; set; }
		public decimal Iof { get; set; }
	}

	public class BradescoSegurosAssistenciaConteudo
	{
		public int Codigo { get; set; }
		public int CodigoInterno { get; set; }
		public string Nome { get; set; }
	}

	/// <summary>
	/// Plano com a apresentação e o conteúdo juntos.
	/// </summary>
	public class BradescoSegurosPlanoComposto
	{
		public BradescoSegurosPlano Apresentacao { get; set; }
		public BradescoSegurosPlanoConteudo Conteudo { get; set; }
		/// <summary>
		/// A plain bool set by whoever builds the composite; nothing in this class compares Preco
		/// with PremioTotal.
		/// </summary>
		public bool PrecoDivergente { get; set; }
	}
}
