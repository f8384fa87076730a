/*
 * Billing file status and its page envelope. The status record has period dates as strings, a
 * sponsor id, a sequence number, a status and an error message.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class BillingFileGetResponse
    {
        public string startDate { get; set; }

        public string endDate { get; set; }

        public string sponsorId { get; set; }

        public int squence { get; set; }

        public BillingFileStatus status { get; set; }

        public string messageIfError { get; set; }
    }

    /// <summary>
    /// Page envelope with page size, page number and total count, where items holds a single status
    /// record.
    /// </summary>
    public class BillingFileGetResponsePaginationResponse
    {
        public int _pageSize { get; set; }

        public int _page { get; set; }

        public int _total { get; set; }

        public BillingFileGetResponse items { get; set; }
    }
}
