/*
 * Invoice generation modes numbered consecutively from Generate at 0, the default, to New at 13.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum InvoiceGenerationModeEnum
    {
        Generate = 0,
        Create = 1,
        Preview = 2,
        Automatically = 3,
        Competence = 4,
        FromCoupon = 5,
        Issue = 6,
        Issued = 7,
        Offline = 8,
        Online = 9,
        UseExisting = 10,
        Validation = 11,
        Immediate = 12,
        New = 13,
    }
}
