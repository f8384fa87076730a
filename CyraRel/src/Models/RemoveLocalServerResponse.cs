/*
 * Removal result. The copy constructor takes only success and message, so the other BaseResponse
 * fields keep their defaults.
 */
namespace CyraRel.Models
{
    public class RemoveLocalServerResponse : BaseResponse
    {
        public RemoveLocalServerResponse()
        {
        }

        public RemoveLocalServerResponse(BaseResponse baseResponse)
        {
            this.success = baseResponse.success;
            this.message = baseResponse.message;
        }
    }
}
