using System;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// Slip data read from a barcode (the Infos JSON of PaymentInfosGetByBarcode).
    /// </summary>
    public class BilletInfo
    {
        public string Barcode { get; set; }
        public DateTime? DueDate { get; set; }
    }
}
