/*
 * Carries what the proposal form sends: the insured's data, the optional address and document
 * groups, and the beneficiaries. Code fields are strings here, while BradescoSegurosProposta
 * stores the same codes as ints, so any mapping between the two has to convert them.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Dados informados no formulário da proposta.
	/// </summary>
	public class BradescoSegurosPropostaDados
	{
		public string Cpf { get; set; }
		public string Nome { get; set; }
		/// <summary>
		/// A non-nullable DateOnly, so if the value is absent it holds DateOnly's default of
		/// 0001-01-01.
		/// </summary>
		public DateOnly DataNascimento { get; set; }
		public string SexoCodigo { get; set; }
		public string EstadoCivilCodigo { get; set; }
		public string OcupacaoCodigo { get; set; }
		public string Email { get; set; }
		public string DddCelular { get; set; }
		public string Celular { get; set; }
		public string DddResidencial { get; set; }
		public string TelefoneResidencial { get; set; }

		/// <summary>
		/// A separate bool that nothing in the class ties to whether the address strings below are
		/// filled in; DocumentoInformado works the same way for the document group.
		/// </summary>
		public bool EnderecoInformado { get; set; }
		public string Logradouro { get; set; }
		public string Numero { get; set; }
		public string Complemento { get; set; }
		public string Bairro { get; set; }
		public string Cidade { get; set; }
		public string UF { get; set; }
		public string Cep { get; set; }
		public string TipoResidenciaCodigo { get; set; }

		public bool DocumentoInformado { get; set; }
		public string TipoDocumentoCodigo { get; set; }
		public string NumeroDocumento { get; set; }
		public string OrgaoExpedidor { get; set; }
		public DateOnly? DataExpedicao { get; set; }

		public List<BradescoSegurosPropostaBeneficiarioDados> Beneficiarios { get; set; }
	}

	/// <summary>
	/// Beneficiário informado no formulário da proposta.
	/// </summary>
	public class BradescoSegurosPropostaBeneficiarioDados
	{
		public string Nome { get; set; }
		public string ParentescoCodigo { get; set; }
		public decimal Percentual { get; set; }
	}
}
