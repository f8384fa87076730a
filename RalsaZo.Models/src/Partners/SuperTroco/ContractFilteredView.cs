/*
 * Contract term view: contract id, term code and name, start, created and updated dates as
 * strings, and the content in both HTML and plain text.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class ContractFilteredView
    {
        public string contractId { get; set; }

        public string termCode { get; set; }

        public string name { get; set; }

        public string startDate { get; set; }

        public string created { get; set; }

        public string updated { get; set; }

        public string contentHtml { get; set; }

        public string contentText { get; set; }
    }
}
