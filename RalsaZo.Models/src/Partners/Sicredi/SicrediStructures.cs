using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners.Sicredi
{
    /// <summary>
    /// Error fields shared by the Pix responses. Both constructors set every string to "", so
    /// callers can read them without a null check.
    /// </summary>
    public class SicrediApiBaseResponse
    {
        public string status { get; set; }

        /// <summary>
        /// URL do erro
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// Titulo do erro
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// Detalhe do erro
        /// </summary>
        public string detail { get; set; }
        /// <summary>
        /// Identifier of the call, kept for tracing errors.
        /// </summary>
        public string correlationId { get; set; }

        public SicrediApiBaseResponse()
        {
            status = "";
            type = "";
            title = "";
            detail = "";
            correlationId = "";
        }

        /// <summary>
        /// Builds a response that carries only a status code, for example a local failure. All
        /// other fields stay "".
        /// </summary>
        public SicrediApiBaseResponse(string code)
        {
            status = code;
            type = "";
            title = "";
            detail = "";
            correlationId = "";
        }
    }


    /// <summary>
    /// Asks the function for a token. eventType selects the operation.
    /// </summary>
    public class RequestLambdaAccessToken
    {
        public string eventType { get; set; }
        public string clientKey { get; set; }
        public string clientSecret { get; set; }
    }

    /// <summary>
    /// Raw reply of the function. body holds the JSON that is parsed into a response type.
    /// </summary>
    public class PixLambdaResponse
    {
        public int statusCode { get; set; }
        public string body { get; set; }
    }


    /// <summary>
    /// Wraps one bank call. method and path name the endpoint, and postData carries the serialized
    /// body.
    /// </summary>
    public class PixLambdaRequest
    {
        public string eventType { get; set; }
        public string method { get; set; }
        public string path { get; set; }
        public string authorizationToken { get; set; }
        public string postData { get; set; }
    }

    /// <summary>
    /// User settings. The constructor creates pixConfig, so it is not null after construction.
    /// </summary>
    public class UserConfig
    {
        // Apenas a inicialização necessária no momento
        public PixConfig pixConfig { get; set; }

        public UserConfig()
        {
            pixConfig = new PixConfig();
        }
    }

    /// <summary>
    /// Per-user Pix settings. clientId and clientSecret are credentials and should be handled as
    /// secrets.
    /// </summary>
    public class PixConfig
    {
        /// <summary>
        /// Flag que ativa o envio das informações acerca do recebimento via PIX
        /// </summary>
        public bool active { get; set; }

        /// <summary>
        /// Chave do PIX
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// ID do Cliente na Sicredi
        /// </summary>
        public string clientId { get; set; }

        /// <summary>
        /// Segredo do Cliente na Sicredi
        /// </summary>
        public string clientSecret { get; set; }

        /// <summary>
        /// Tipo de Pagamento
        /// </summary>
        public PaymentType paymentType { get; set; }
    }

    /// <summary>
    /// Sign-up data that pairs the invite with its Pix settings.
    /// </summary>
    public class RegisterAccount
    {
        public InviteRequest inviteRequest { get; set; }
        public PixConfig pixConfig { get; set; }
    }

    public class InviteRequest
    {
        public string name { get; set; }
        public string cnpj { get; set; }

        public string email { get; set; }
    }


}
