/*
 * Declares a lead-user business subclass that adds no members of its own and inherits all behavior
 * from its base.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;

namespace RalsaZo.Business.Partners
{
	public class FreeTrialBusiness : RalsaZo.Business.LeadUser.LeadUserBusiness
	{
		/// <summary>
		/// All three arguments, including the partner value, are passed unchanged to the base
		/// constructor.
		/// </summary>
		public FreeTrialBusiness(InstallAttributes installAttributes, ILogger logger, PartnersEnum leadUser) : base(installAttributes, logger, leadUser)
		{
		}
	}
}
