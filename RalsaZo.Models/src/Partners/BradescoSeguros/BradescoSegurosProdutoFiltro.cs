using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Envelope do retorno de <c>/Produtos/listarProdutosPorFiltro</c>.
	/// </summary>
	public class BradescoSegurosProdutosPorFiltroResponse
	{
		/// <summary>
		/// Indica se a consulta teve sucesso; em caso de falha,
		/// <see cref="Mensagem"/> traz o texto a ser exibido.
		/// </summary>
		public bool Sucesso { get; set; }
		/// <summary>
		/// No attributes here; Json.NET matches JSON keys to these names case-insensitively, so
		/// "mensagem" binds to this property.
		/// </summary>
		public string Mensagem { get; set; }

		/// <summary>
		/// Lista de produtos devolvida pelo serviço de integração.
		/// </summary>
		public List<BradescoSegurosProdutoFiltro> ListaProduto { get; set; }
	}

	/// <summary>
	/// Um produto da lista. <c>CodigoProduto</c>/<c>VersaoProduto</c> e
	/// <c>ChaveProduto</c> identificam o produto nas consultas seguintes.
	/// </summary>
	public class BradescoSegurosProdutoFiltro
	{
		/// <summary>
		/// Not nullable: a missing value deserializes as 0, which cannot be told apart from a real
		/// code 0.
		/// </summary>
		public int CodigoProduto { get; set; }
		public int VersaoProduto { get; set; }
		public string NomeProduto { get; set; }
		public string ChaveProduto { get; set; }
	}
}
