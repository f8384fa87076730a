/*
 * Returns company records packed into one Data string.
 */
namespace RalsaZo.Models.Pos
{
    public class SyncCompaniesRecordsResponse
    {
        public string Data { get; set; }
    }
}
