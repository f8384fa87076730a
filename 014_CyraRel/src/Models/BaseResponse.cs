using System.Net;

namespace CyraRel.Models
{
    /// <remarks>CancelSat answers a CancelResponse as its BaseResponse, GetCertificateInfo a LoadCertificateInfoResponse (a GenerateContingencyNfceResponse on error)</remarks>
    [System.Runtime.Serialization.KnownType(typeof(CancelResponse))]
    [System.Runtime.Serialization.KnownType(typeof(LoadCertificateInfoResponse))]
    [System.Runtime.Serialization.KnownType(typeof(GenerateContingencyNfceResponse))]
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
