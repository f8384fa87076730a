/*
 * Builds the body of a job request that Newtonsoft.Json serializes, with property names kept
 * exactly as written, so the snake_case names are the JSON keys. The params payload is chosen by
 * calling one of the SetParams methods. Each method stores a different parameter type that carries
 * the shared domain, login, password and login type plus credentials for one partner.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.DevApi.ApiClientModel
{
 public class JobsRequest
 {
  public string allow_notification { get; set; }
  public string automation_id { get; set; }
  public string deploy_path { get; set; }
  public string file_id { get; set; }
  public string name { get; set; }
  /// <summary>
  /// The C# keyword params cannot name a property, so the JSON key is mapped here. Because it is
  /// declared as object, the serializer writes the runtime type's properties, so the output shape
  /// depends on which setter ran last.
  /// </summary>
  [JsonProperty("params")]
  public object _params { get; private set; }
  public string status { get; set; }
  public string tenant_id { get; set; }
  public object time_hour { get; set; }
  public string time_type { get; set; }
  public string time_value { get; set; }

  /// <summary>
  /// Each setter replaces any earlier payload outright instead of merging into it, so after two
  /// calls only the second remains.
  /// </summary>
  public void SetParamsMagazineLuiza(string domain, string login, string password,
                                                 string loginType, string token)
  {
   _params = new ParamsMagazineLuiza()
   {
    RALSAZO_DOMAIN = domain,
    RALSAZO_LOGIN = login,
    RALSAZO_PASSWORD = password,
    RALSAZO_LOGIN_TYPE = loginType,
    RALSAZO_MAGALU_TOKEN = token
   };
  }

  /// <summary>
  /// The token argument is stored in the refresh-token field.
  /// </summary>
  public void SetParamsMercadoLivre(string domain, string login, string password,
                                     string loginType, string clientId, string clientSecret, string token)
  {
   _params = new ParamsMercadoLivre()
   {
    RALSAZO_DOMAIN = domain,
    RALSAZO_LOGIN = login,
    RALSAZO_PASSWORD = password,
    RALSAZO_LOGIN_TYPE = loginType,
    RALSAZO_MELI_CLIENT_ID = clientId,
    RALSAZO_MELI_CLIENT_SECRET = clientSecret,
    RALSAZO_MELI_REFRESH_TOKEN = token
   };
  }

  /// <summary>
  /// Unlike the others, this one takes no token, only an email and key pair.
  /// </summary>
  public void SetParamsB2W(string domain, string login, string password,
                                     string loginType, string b2wEmail, string b2wKey)
  {
   _params = new ParamsB2W()
   {
    RALSAZO_DOMAIN = domain,
    RALSAZO_LOGIN = login,
    RALSAZO_PASSWORD = password,
    RALSAZO_LOGIN_TYPE = loginType,
    RALSAZO_B2W_EMAIL = b2wEmail,
    RALSAZO_B2W_KEY = b2wKey,
   };
  }

  public void SetParamsViaVarejo(string domain, string login, string password,
                                     string loginType, string clientId, string token)
  {
   _params = new ParamsViaVarejo()
   {
    RALSAZO_DOMAIN = domain,
    RALSAZO_LOGIN = login,
    RALSAZO_PASSWORD = password,
    RALSAZO_LOGIN_TYPE = loginType,
    RALSAZO_VIAVAREJO_CLIENT_ID = clientId,
    RALSAZO_VIAVAREJO_TOKEN = token
   };
  }

  public void SetParamsBling(string domain, string login, string password,
                                     string loginType, string token)
  {
   _params = new ParamsBling()
   {
    RALSAZO_DOMAIN = domain,
    RALSAZO_LOGIN = login,
    RALSAZO_PASSWORD = password,
    RALSAZO_LOGIN_TYPE = loginType,
    RALSAZO_BLING_TOKEN = token
   };
  }

  public void SetParamsContaAzul(string domain, string login, string password,
                                     string loginType, string refreshToken)
  {
   _params = new ParamsContaAzul()
   {
    RALSAZO_DOMAIN = domain,
    RALSAZO_LOGIN = login,
    RALSAZO_PASSWORD = password,
    RALSAZO_LOGIN_TYPE = loginType,
    RALSAZO_CONTA_AZUL_REFRESH_TOKEN = refreshToken
   };
  }
 }
}
