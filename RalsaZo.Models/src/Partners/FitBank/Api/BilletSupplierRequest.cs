/*
 * Holds a single TaxNumber string, which is null until assigned.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletSupplierRequest
    {
        public string TaxNumber { get; set; }
    }
}
