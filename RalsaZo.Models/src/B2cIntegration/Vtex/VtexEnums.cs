/*
 * Department has one member valued 10, and the other two enums number their members implicitly
 * from 0.
 */
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public enum Department
    {
        HEALTH_AND_BEAUTY = 10,
    }

    public enum InvoiceType
    {
        Output,
        Input,
        Invoice,
    }

    public enum ProductDisplayMode
    {
        LIST,
        COMBO,
        RADIO,
        SPECIFICATION,
        DisplayDefaultSkuAndAllOtherSkus,
    }
}
