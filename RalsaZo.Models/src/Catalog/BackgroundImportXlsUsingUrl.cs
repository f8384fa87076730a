/*
 * Carries only the ProcessId string of a background import.
 */
namespace RalsaZo.Models.Catalog
{
    public class BackgroundImportXlsUsingUrl
    {
        public string ProcessId { get; set; }
    }
}
