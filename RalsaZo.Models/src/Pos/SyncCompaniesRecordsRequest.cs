/*
 * Asks for the company records of one install by its ID.
 */
namespace RalsaZo.Models.Pos
{
    public class SyncCompaniesRecordsRequest
    {
        public int InstallID { get; set; }
    }
}
