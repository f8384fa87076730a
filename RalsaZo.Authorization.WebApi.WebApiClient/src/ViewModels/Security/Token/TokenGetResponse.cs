using RalsaZo.Authorization.WebApi.WebApiClient.Models.Security;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	/// <summary>
	/// Token status; AuthSession is null when Success is false.
	/// </summary>
	public class TokenGetResponse : BaseResponse
	{
		//Authorized AuthSession (nil on error)
		public AuthSession AuthSession { get; set; }
		public int AuthSessionStatusID { get; set; }
		public string AuthSessionStatusName { get; set; }

		//Token
		public string Token { get; set; }
		/// <summary>
		/// Given in seconds, for example 300 for a service.
		/// </summary>
		public long ExpireIn { get; set; }      //Empty for user (seconds from now until the token expire). Service 5min; User 30min.
	}
}
