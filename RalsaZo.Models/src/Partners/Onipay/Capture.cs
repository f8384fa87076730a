/*
 * Holds a single status code, kept as a string rather than a number.
 */
namespace RalsaZo.Models.Partners.Onipay
{
    public class Capture
    {
        public string status_code { get; set; }
    }
}
