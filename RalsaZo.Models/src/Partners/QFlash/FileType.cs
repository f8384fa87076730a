/*
 * Two file types, implicitly ApplicationPDF 0 and ImageJPEG 1.
 */
namespace RalsaZo.Models.Partners.QFlash
{
    public enum FileType
    {
        ApplicationPDF,
        ImageJPEG
    }
}
