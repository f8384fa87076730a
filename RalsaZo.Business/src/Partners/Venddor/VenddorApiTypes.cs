/*
 * Data shapes for the Venddor client. NewClientRequest is serialized as the body of the users/
 * POST, NewClientResponse receives the success payload, and ApiError is tried against failure
 * bodies to build the logged message.
 */
using Newtonsoft.Json;
namespace RalsaZo.Business.Partners.Venddor
{
    internal class VenddorApiTypes
    {
		
    }

	internal class NewClientRequest
    {
		public string user_type { get; set; }
		public int company_id { get; set; }
		public string ec_user_ids { get; set; }
		public string ec_install_id { get; set; }
		public Fields fields { get; set; }
		public string email { get; set; }
		public string name { get; set; }
		public string company { get; set; }
		public CompanySegment segmento { get; set; }
		public string phone { get; set; }
		public string cnae_principal { get; set; }
		public string inscricaoestadual { get; set; }
		public int contribuinte_icms { get; set; }
		public string responsavel { get; set; }
		public string s_address { get; set; }
		public string s_state { get; set; }
		public string s_city { get; set; }
		public string s_district { get; set; }
		public string s_zipcode { get; set; }
		public string s_phone { get; set; }
	}
	class Fields
    {
		/// <summary>
		/// Newtonsoft writes CNPJ under the JSON key "56" instead of its property name. This nests
		/// it inside the request's fields object.
		/// </summary>
		[JsonProperty("56")]
		public string CNPJ { get; set; }
	}
	class NewClientResponse
	{
		public int user_id { get; set; }
		public string profile_id { get; set; }
	}

	class ApiError
	{
		public string message { get; set; }
		public int status { get; set; }
	}
}
