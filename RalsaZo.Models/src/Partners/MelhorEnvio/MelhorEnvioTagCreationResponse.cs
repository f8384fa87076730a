/*
 * Reports a bool status, unlike the string status elsewhere, plus a message.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class MelhorEnvioTagCreationResponse
    {
        public bool status { get; set; }
        public string message { get; set; }
    }
}
