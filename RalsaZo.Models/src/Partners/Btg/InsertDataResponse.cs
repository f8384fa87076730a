/*
 * BaseResponse fields plus a single linkSandbox string.
 */
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners.Btg
{
    public class InsertDataResponse : BaseResponse
    {
        public string linkSandbox { get; set; }
    }
}
