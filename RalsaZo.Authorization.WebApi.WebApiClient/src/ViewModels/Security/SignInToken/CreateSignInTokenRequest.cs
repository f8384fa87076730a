/*
 * Asks for a sign-in token for a given install, user and source, lasting ExpireIn.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.SignInToken
{
	public class CreateSignInTokenRequest
	{
		public int InstallID { get; set; }
		public int UserID { get; set; }
		public int SourceID { get; set; }
		public long ExpireIn { get; set; }
	}
}
