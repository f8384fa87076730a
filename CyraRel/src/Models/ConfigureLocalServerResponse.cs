/*
 * Configuration result. The copy constructor takes success and message from a BaseResponse,
 * leaving errorMessage null and HttpStatusCode at OK.
 */
namespace CyraRel.Models
{
    public class ConfigureLocalServerResponse : BaseResponse
    {
        public ConfigureLocalServerResponse()
        {
        }

        public ConfigureLocalServerResponse(BaseResponse baseResponse)
        {
            this.success = baseResponse.success;
            this.message = baseResponse.message;
        }
    }
}
