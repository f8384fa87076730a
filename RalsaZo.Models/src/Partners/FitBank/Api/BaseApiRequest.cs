/*
 * Shared base for the request classes that follow. FillBaseInfo sets Method, PartnerId and
 * BusinessUnitId in one call, and every derived request inherits these three fields.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BaseApiRequest
    {
        public string Method { get; set; }
        public int PartnerId { get; set; }
        public int BusinessUnitId { get; set; }

        public void FillBaseInfo(string method, int partnerId, int businessUnitId)
        {
            this.Method = method;
            this.PartnerId = partnerId;
            this.BusinessUnitId = businessUnitId;
        }
    }
}
