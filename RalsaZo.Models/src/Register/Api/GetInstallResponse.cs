/*
 * BaseGetResponse whose Item is an Install; it adds no members.
 */
namespace RalsaZo.Models.Register.Api
{
    public class GetInstallResponse : BaseGetResponse<Install>
    {

    }
}
