/*
 * Adds no fields to BaseResponse; the second constructor copies only success and message from
 * another response.
 */
namespace CyraRel.Models
{
    public class PrintItemTickectsResponse : BaseResponse
    {
        public PrintItemTickectsResponse() { }

        public PrintItemTickectsResponse(BaseResponse response)
        {
            this.success = response.success;
            this.message = response.message;
        }
    }
}
