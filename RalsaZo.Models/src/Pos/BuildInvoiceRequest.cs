/*
 * Asks for an invoice to be built from a coupon, with generation mode, model and origin, an
 * emission code, two additional texts, and a contingency date and reason held as strings.
 */
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Pos
{
    public class BuildInvoiceRequest
    {
        public InvoiceGenerationModeEnum Mode { get; set; }
        public InvoiceModelEnum Model { get; set; }
        public InvoiceOriginEnum Origin { get; set; }
        public int CouponID { get; set; }
        public int EmissionCode { get; set; }
        public string AdditionalInformation { get; set; }
        public string AdditionalInformationTax { get; set; }
        public string ContingencyDateTime { get; set; }
        public string ContingencyReason { get; set; }
    }
}
