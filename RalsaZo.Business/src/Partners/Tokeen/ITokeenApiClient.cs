/*
 * Contract for registering a company, a user and an obligation with the partner service, each
 * using a ConfigAuth, plus an Auth call that takes an email and password and returns an
 * AuthResponse.
 */
using RalsaZo.Models.Partners.Tokeen;

namespace RalsaZo.Business.Partners.Tokeen
{
    public interface ITokeenApiClient
    {
        TokeenServiceResponse<CompanyPostResponse> RequestCompanyService(UserAccount account, ConfigAuth configAuth);
        TokeenServiceResponse<UserPostResponse> RequestUserService(UserAccount account, ConfigAuth configAuth);
        TokeenServiceResponse<ObligationPostAPIResponse> RequestServiceObligation(Obligation obligation, string cnpjAncora, ConfigAuth configAuth);
       
        AuthResponse Auth(string email, string password);
    }
}
