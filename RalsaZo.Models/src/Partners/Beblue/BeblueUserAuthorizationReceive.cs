/*
 * A payment authorization result in which every field, Date included, is a string.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueUserAuthorizationReceive
    {
        public string PaymentID { get; set; }
        public string Nsu { get; set; }
        public string Status { get; set; }
        public string Date { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }
}
