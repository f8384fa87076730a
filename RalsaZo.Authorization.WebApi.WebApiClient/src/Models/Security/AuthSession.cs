using System;

namespace RalsaZo.Authorization.WebApi.WebApiClient.Models.Security
{
	/// <summary>
	/// One sign-in session. ExpireDate and ExpireIn describe when it lapses; EndDate and
	/// LastRenewDate stay null until it is ended or renewed.
	/// </summary>
	public class AuthSession
	{
		public string AuthSessionID { get; set; }

		//AccessKey
		public int AccessKeyID { get; set; }
		public int AccessKeyTypeID { get; set; }

		//Session
		public DateTime StartDate { get; set; }
		public DateTime? LastRenewDate { get; set; }
		/// <summary>
		/// ExpireIn counts seconds; for example 1800 seconds is the 30 minutes given for a user.
		/// </summary>
		public long ExpireIn { get; set; }
		public DateTime ExpireDate { get; set; }
		public DateTime? EndDate { get; set; }

		//Status
		public int AuthSessionStatusID { get; set; }
		public string AuthSessionStatusName { get; set; }


		//Install & User
		public int? InstallID { get; set; }
		public int? UserID { get; set; }

		//Detected IP/Browser 
		public string DetectedIP { get; set; }
		public string DetectedBrowser { get; set; }

		//Informed IP/Browser (Forwarding UserSession IPs on chained requests)
		public string InformedIP { get; set; }
		public string InformedBrowser { get; set; }

		//Service AccessKeyID + AuthSessionID 
		public int? ServiceAccessKeyID { get; set; }        //Service AccessKeyID that made the request
		public string ServiceAuthSessionID { get; set; }    //Service AuthSessionID that made the request

	}
}
