/*
 * Links a record Id to a separate LocationId and its display name.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsLocation
    {
        public long Id { get; set; }
        public long LocationId { get; set; }
        public string Name { get; set; }
    }
}
