/*
 * Response wrapper whose data holds the external and internal identifiers and a status string, all
 * null until set.
 */
namespace RalsaZo.Models.Partners.Brinks
{
    public class BrinksAccountResponse
    {
        public BrinksAccountResponseData data { get; set; }
    }

    public class BrinksAccountResponseData
    {
        public string externalIdentifier { get; set; }
        public string internalIdentifier { get; set; }
        public string status { get; set; }
    }
}
