/*
 * Recurring billet request that adds an installment count and a carnet flag.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletRecurrenceGenerateRequest : BilletBaseGenerateRequest
    {
        public int InstallmentsNumber { get; set; }
        public bool Carnet { get; set; }
    }
}
