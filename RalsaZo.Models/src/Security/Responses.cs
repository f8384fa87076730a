/*
 * Response shapes that extend BaseResponse with a payload: a list of DomainInfoAll entries, or a
 * single BrabedorTokenInfo item.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels;
using RalsaZo.Models.Partners.Brabedor;
using System.Collections.Generic;

namespace RalsaZo.Models.Security
{
    public class ListByBrabedorUserResponse : BaseResponse
    {
        public List<DomainInfoAll> Items { get; set; } 
    }

    public class RegisterBrabedorResponse : BaseResponse
    {
        public BrabedorTokenInfo Item { get; set; }
    }
}
