using System;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Resultado da verificação de elegibilidade do CPF.
	/// <see cref="Motivo"/> só é preenchido junto com uma inelegibilidade.
	/// </summary>
	public class BradescoSegurosElegibilidadeResultado
	{
		public bool Elegivel { get; set; }
		public MotivoInelegibilidadeEnum? Motivo { get; set; }
		/// <summary>
		/// Not nullable: left unset, it holds DateTime.MinValue.
		/// </summary>
		public DateTime VerificadoEm { get; set; }

		/// <summary>
		/// Retorno da consulta de situação do CPF, guardado separado da
		/// conclusão de negócio <see cref="Elegivel"/>.
		/// </summary>
		public bool SituacaoCpfOk { get; set; }
		/// <summary>
		/// Kept beside SituacaoCpfOk; nullable because a code may not come back.
		/// </summary>
		public int? SituacaoCpfCodigo { get; set; }

		/// <summary>
		/// Retorno da consulta de subscrição — <c>null</c> quando a resposta
		/// não trouxe o campo ou falhou.
		/// </summary>
		public bool? SubscricaoIniciada { get; set; }
	}
}
