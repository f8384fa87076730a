using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Item do array <c>retorno</c> da resposta de <c>consultarApolice</c>.
	/// Cada item representa uma cobertura da mesma apólice (o mesmo
	/// NroApolice/Certificado repetido em várias linhas, uma por cobertura).
	/// Todos os campos abaixo podem ser nulos na resposta.
	/// </summary>
	public class BradescoSegurosApoliceItem
	{
		[JsonProperty("cdEmpresa")]
		public int? CdEmpresa { get; set; }

		[JsonProperty("cdSucursal")]
		public int? CdSucursal { get; set; }

		[JsonProperty("cdProduto")]
		public int? CdProduto { get; set; }

		[JsonProperty("nmProduto")]
		public string NmProduto { get; set; }

		[JsonProperty("cdPlano")]
		public int? CdPlano { get; set; }

		[JsonProperty("nroProposta")]
		public long? NroProposta { get; set; }

		/// <summary>
		/// Repeats on every coverage row of the same policy, so it is not a unique key; group by it
		/// with NroCertificado to rebuild one policy.
		/// </summary>
		[JsonProperty("nroApolice")]
		public long? NroApolice { get; set; }

		[JsonProperty("nroCertificado")]
		public long? NroCertificado { get; set; }

		/// <summary>
		/// Data de início de vigência, no formato "DD/MM/AAAA".
		/// </summary>
		[JsonProperty("dtInicioVigencia")]
		public string DtInicioVigencia { get; set; }

		/// <summary>
		/// Data de término da vigência.
		/// </summary>
		[JsonProperty("dtTerminoVigencia")]
		public string DtTerminoVigencia { get; set; }

		/// <summary>
		/// Kept as text like the other dates, so any parsing is up to the caller.
		/// </summary>
		[JsonProperty("dtContratacao")]
		public string DtContratacao { get; set; }

		[JsonProperty("dtEmissao")]
		public string DtEmissao { get; set; }

		/// <summary>
		/// "A" = em vigor ("Vigente"); "C" = cancelada ("Cancelado").
		/// </summary>
		[JsonProperty("situacao")]
		public string Situacao { get; set; }

		[JsonProperty("chaveVgvidas")]
		public string ChaveVgvidas { get; set; }

		/// <summary>
		/// Nullable: a missing value reads as null, not zero, so totals must decide how to treat
		/// it.
		/// </summary>
		[JsonProperty("vlCapital")]
		public decimal? VlCapital { get; set; }

		[JsonProperty("vlPremio")]
		public decimal? VlPremio { get; set; }

		/// <summary>
		/// "01" = "Mensal - Débito em conta"; "02" = "Parcelado - Boleto".
		/// </summary>
		[JsonProperty("idFormaPagto")]
		public string IdFormaPagto { get; set; }

		[JsonProperty("descFormaPagto")]
		public string DescFormaPagto { get; set; }
		public int? nroproposta { get; set; }
		public long? nroapolice { get; set; }
		public long? nrocertificado { get; set; }
	}
}
