/*
 * Wraps the emitter's send request as a single string.
 */
namespace CyraRel.Models
{
    public class SendRequest : BaseRequest
    {
        public string ZenvoVoSendRequest { get; set; }
    }
}
