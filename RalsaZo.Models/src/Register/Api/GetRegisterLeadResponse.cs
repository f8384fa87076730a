/*
 * BaseGetResponse typed to a RegisterLead item, adding nothing else.
 */
using RalsaZo.Models.General;

namespace RalsaZo.Models.Register.Api
{
    public class GetRegisterLeadResponse : BaseGetResponse<RegisterLead>
    {

    }
}
