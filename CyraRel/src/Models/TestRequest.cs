/*
 * Test request carrying one free-text message.
 */
namespace CyraRel.Models
{
    public class TestRequest : BaseRequest
    {
        public string message { get; set; }
    }
}
