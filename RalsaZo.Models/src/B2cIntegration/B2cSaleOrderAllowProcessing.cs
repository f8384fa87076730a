/*
 * Carries only a message string; it has no flag of its own.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cSaleOrderAllowProcessing
    {
        public string Message { get; set; }
    }
}
