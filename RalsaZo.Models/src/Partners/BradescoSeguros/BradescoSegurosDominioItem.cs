namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Item de uma tabela de domínio (código e descrição).
	/// </summary>
	public class BradescoSegurosDominioItem
	{
		/// <summary>
		/// Text, so codes with leading zeros keep them.
		/// </summary>
		public string Codigo { get; set; }
		public string Descricao { get; set; }
	}
}
