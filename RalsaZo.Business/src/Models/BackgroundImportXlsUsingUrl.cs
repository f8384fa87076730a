namespace RalsaZo.Models.Catalog
{
    /// <summary>
    /// Queue request of a background spreadsheet import: the ProcessId of a cached validation.
    /// </summary>
    public class BackgroundImportXlsUsingUrl
    {
        public string ProcessId { get; set; }
    }
}
