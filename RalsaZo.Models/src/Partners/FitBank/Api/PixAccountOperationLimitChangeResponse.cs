/*
 * Pix limit change result giving the previous and the new minimum and maximum.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixAccountOperationLimitChangeResponse : BaseApiResponse
    {
        public decimal PreviousMinLimit { get; set; }
        public decimal PreviousMaxLimit { get; set; }
        public decimal NewMinValue { get; set; }
        public decimal NewMaxValue { get; set; }
    }
}
