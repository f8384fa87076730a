/*
 * Adds paging through int PageIndex and PageSize, both 0 unless set, alongside Date and Supplier
 * objects.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletGetListByDateRequest : BaseApiRequest
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public BilletDateRequest Date { get; set; }
        public BilletSupplierRequest Supplier { get; set; }
    }
}
