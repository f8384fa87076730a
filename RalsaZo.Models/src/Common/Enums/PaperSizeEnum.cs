/*
 * Paper sizes: the two narrow custom widths first, numbered 1 to 4.
 */
namespace RalsaZo.Models.Common.Enums
{
    public enum PaperSizeEnum
    {
        Custom80mm = 1,
        Custom58mm = 2,
        A4 = 3,
        Letter = 4
    }
}
