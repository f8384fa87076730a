/*
 * Pairs an install's numeric ID with its domain name for domain lookup lists.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.Models.Security
{
	public class DomainInfo
	{
		public int InstallID { get; set; }
		public string Domain { get; set; }
	}
}
