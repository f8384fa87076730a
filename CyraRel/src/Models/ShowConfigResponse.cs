/*
 * Result of showing the configuration. The copy constructor keeps only success and message from a
 * BaseResponse.
 */
namespace CyraRel.Models
{
    public class ShowConfigResponse : BaseResponse
    {
        public ShowConfigResponse()
        {
        }

        public ShowConfigResponse(BaseResponse baseResponse)
        {
            this.success = baseResponse.success;
            this.message = baseResponse.message;
        }
    }
}
