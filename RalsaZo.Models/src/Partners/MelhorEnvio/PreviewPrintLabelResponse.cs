/*
 * Holds a single PreviewUrl string, null when not set.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class PreviewPrintLabelResponse
    {
        public string PreviewUrl { get; set; }
    }
}
