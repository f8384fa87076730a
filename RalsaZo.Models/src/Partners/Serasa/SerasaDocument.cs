/*
 * Pairs a document ID with its country.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class SerasaDocument
    {
        public string DocumentId { get; set; }
        public string DocumentCountry { get; set; }
    }
}
