/*
 * Looks up an operation by its offline string ID.
 */
namespace RalsaZo.Models.Pos
{
    public class GetOperationRequest
    {
        public string OfflineID { get; set; }
    }
}
