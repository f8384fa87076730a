/*
 * Adds an integer id to the query and paging fields that it inherits from ListRequest.
 */
namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    public class ListFromIDRequest : ListRequest
    {
        public int id { get; set; }
    }
}
