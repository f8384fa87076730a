/*
 * Adds a certificate CNPJ string to the success flag and message inherited from BaseResponse.
 */
namespace CyraRel.Models
{
    public class LoadCertificateInfoResponse : BaseResponse
    {
        public string certificateCnpj { get; set; }

        public LoadCertificateInfoResponse()
        {
        }

        /// <summary>
        /// Copies only success and message, so certificateCnpj stays null.
        /// </summary>
        public LoadCertificateInfoResponse(BaseResponse baseReponse)
        {
            this.success = baseReponse.success;
            this.message = baseReponse.message;
        }
    }
}
