/*
 * Number-skipping result with the emitter's response text. The copy constructor takes only success
 * and message.
 */
namespace CyraRel.Models
{
    public class SkipNumberResponse : BaseResponse
    {
        public SkipNumberResponse()
        {
        }

        public SkipNumberResponse(BaseResponse baseResponse)
        {
            this.success = baseResponse.success;
            this.message = baseResponse.message;
        }

        public string ZenvoVoSkipNumberResponse { get; set; }
    }
}
