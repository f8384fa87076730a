using System.Net;

namespace CyraRel.Models
{
    public class BaseResponse
    {
        public bool success { get; set; }

        public string message { get; set; }

        public string errorMessage { get; set; }

        public HttpStatusCode HttpStatusCode { get; set; } = HttpStatusCode.OK;

        /// <summary>
        /// Indica que o PDV deve fazer a sincronia completa antes da operação
        /// </summary>
        public bool SyncRequired { get; set; }

        public BaseResponse()
        {
        }

        public BaseResponse(bool success, string message)
        {
            this.success = success;
            this.message = message;
        }
    }
}
