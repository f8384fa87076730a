/*
 * File formats with lowercase names; value 3 is skipped, so png is 4.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum DocumentFormatEnum
    {
        pdf = 0,
        jpg = 1,
        jpeg = 2,
        png = 4,
    }
}
