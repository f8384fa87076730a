/*
 * Exposes the up-sell check for a user as a thin business-layer pass-through.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Security;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Advertising;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Advertising;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Advertising
{
	public class AdvertisingBusiness
	{
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		public AdvertisingBusiness(InstallAttributes installAttributes,
											ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		/// <summary>
		/// Builds a new AdvertisingDataAccess per call from the stored install attributes and
		/// logger and returns its UpSellData unchanged, with no checks on userId.
		/// </summary>
		public UpSellData HasUpSell(int userId) => new AdvertisingDataAccess(installAttributes, logger).HasUpSell(userId);
	}
}
