/*
 * Partner sign-in result holding a status code, token data, install URLs and nested partner
 * details. The response holds one PartnerInstallData, which in turn holds one Address. Both are
 * reference types, so either stays null when not filled and must be checked before nested fields
 * are read.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.CommonModels;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Partner
{
	public class SignInResponse : BaseResponse
	{
		//Status
		public AuthorizationResponseStatus Status { get; set; }

		//Token Data
		public string Token { get; set; }       //Empty for user
		public long ExpireIn { get; set; }      //Empty for user (seconds from now until the token expire). Service 5min; User 30min.

		//Install data
		public int InstallID { get; set; }
		public string InstallDomain { get; set; }
		public string UrlInstall { get; set; }
		public string UrlSignIn { get; set; }

		//Partner Data
		public PartnerInstallData PartnerInstallData { get; set; }
	}

	/// <summary>
	/// Partner-side company and contact record. Every field is a string, including Cnpj and both
	/// phone numbers.
	/// </summary>
	public class PartnerInstallData
	{
		public string ExternalCode { get; set; }
		public string ContactName { get; set; }
		public string ContactEmail { get; set; }
		public string Domain { get; set; }
		public string Cnpj { get; set; }
		public string CompanyName { get; set; }
		public string CompanyAlternativeName { get; set; }
		public Address Address { get; set; }
		public string PhoneNumber { get; set; }
		public string MobilePhone { get; set; }
	}

	/// <summary>
	/// Postal address kept as free text. Number and ZipCode are strings, so leading zeros and
	/// letters survive.
	/// </summary>
	public class Address
	{
		public string Street { get; set; }
		public string Number { get; set; }
		public string Complement { get; set; }
		public string District { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string ZipCode { get; set; }
		public string Country { get; set; }
	}
}
