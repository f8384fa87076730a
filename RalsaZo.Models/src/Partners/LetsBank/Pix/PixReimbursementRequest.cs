/*
 * Asks for a reimbursement of a decimal amount against a source id, with optional additional text.
 */
namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixReimbursementRequest
    {
        public string sourceId { get; set; }
        public string? additionalInformations { get; set; }
        public decimal reimbursementValue { get; set; }
    }
}
