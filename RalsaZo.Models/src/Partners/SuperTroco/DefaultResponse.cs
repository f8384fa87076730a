/*
 * Generic response holding a message and a read-only flag.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class DefaultResponse
    {
        public string message { get; set; }

        public bool readOnly { get; set; }
    }
}
