/*
 * Adds nothing to BaseResponse; success and message report the outcome of the print.
 */
namespace CyraRel.Models
{
    public class PrintDeliveryConsumptionKitchenChangesResponse : BaseResponse
    {
    }
}
