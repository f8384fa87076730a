using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Financial
{
	/// <summary>
	/// DataAccess do Financeiro Origem.
	/// </summary>
	public class FinancialOriginDataAccess
	{
		/// <summary>
		/// Only ClientId is read from installAttributes, to scope the origin list to the current
		/// installation.
		/// </summary>
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		/// <summary>
		/// Construtor.
		/// </summary>
		/// <param name="installAttributes">Sql Connection para obter database.</param>
		/// <param name="logger">DI do Logger.</param>
		public FinancialOriginDataAccess(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		/// <summary>
		/// Lista as origens.
		/// </summary>
		/// <returns>Retorna lista de origens.</returns>
		public List<FinancialOrigin> List()
		{
			DynamicParameters parameters = new DynamicParameters();

			// The parameter is named InstallID here but installID in the account class; only the
			// procedure's parameter name decides which spelling is accepted.
			parameters.Add("InstallID", this.installAttributes.ClientId);

			return Database.Query<FinancialOrigin>("FinancialOriginList", parameters, this.logger);
		}
	}
}
