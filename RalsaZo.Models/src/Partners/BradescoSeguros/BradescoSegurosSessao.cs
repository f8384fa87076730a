/*
 * Models the partner login. BradescoSegurosAuthResponse receives the auth reply under its
 * snake_case key names with the times as strings, and BradescoSegurosSessao holds the token, both
 * keys and typed UTC times.
 */
using System;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
	/// <summary>
	/// Sessão autenticada na API do parceiro.
	/// </summary>
	public class BradescoSegurosSessao
	{
		public string AccessToken { get; set; }
		public string EncryptKey { get; set; }
		public string SignKey { get; set; }
		public int ExpiresIn { get; set; }
		public DateTime? ConsentedOnUtc { get; set; }
		public DateTime ExpiresAtUtc { get; set; }
		/// <summary>
		/// Sits beside ExpiresIn with the same int type, and nothing in the class keeps the two
		/// equal.
		/// </summary>
		public int expires_in { get; set; }
		public DateTime AcquiredAtUtc { get; set; }
	}

	/// <summary>
	/// Resposta da autenticação na API do parceiro.
	/// </summary>
	public class BradescoSegurosAuthResponse
	{
		public string access_token { get; set; }
		public string token_type { get; set; }
		public int expires_in { get; set; }
		public string scope { get; set; }
		public string consented_on { get; set; }
		public string encryptkey { get; set; }
		public string signkey { get; set; }
		public string Expires { get; set; }
	}
}
