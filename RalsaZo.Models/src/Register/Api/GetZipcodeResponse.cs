/*
 * BaseGetResponse whose Item is a ZipcodeAddressInfo.
 */
using RalsaZo.Models.Location;

namespace RalsaZo.Models.Register.Api
{
    public class GetZipcodeResponse : BaseGetResponse<ZipcodeAddressInfo>
    {
    }
}
