/*
 * Current Pix account operation limits, as a minimum and a maximum.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixAccountOperationLimitGetResponse : BaseApiResponse
    {
        public decimal MinLimit { get; set; }
        public decimal MaxLimit { get; set; }
    }
}
