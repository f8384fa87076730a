/*
 * Pairs an InstallId with a SaleOrderId, both ints that default to 0.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class PreviewPrintLabelRequest
    {
        public int InstallId { get; set; }
        public int SaleOrderId { get; set; }
    }
}
