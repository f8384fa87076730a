/*
 * Result of a branch login, shaped by the constructor that built it: a list of domain choices, a
 * user session with its main and branch companies, a bare message, a bare session, or a sign-in
 * token. Every property except Message has a private setter, so its value is fixed at
 * construction. Reference properties that a constructor does not set stay null, so callers tell
 * the cases apart by which properties are filled.
 */
using System.Collections.Generic;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.SignInToken;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;

namespace RalsaZo.Models.Security
{
    public class LoginBranchResponse
    {
        public string Message { get; set; }
        
        public List<string> DomainOptions { get; private set; }

        public UserBranchSession UserSession { get; private set; }

        public Company MainCompany { get; private set; }

        public List<CompanyRelated> BranchCompanyList { get; private set; }

        public CreateSignInTokenResponse SignInToken { get; private set; }

        public LoginBranchResponse(List<string> domains)
        {
            DomainOptions = domains;
            // Of the five constructors, only the domain-list one supplies a fixed Message, a
            // Portuguese prompt asking the user to pick a domain.
            Message = "Selecione um domínio";
        }

        public LoginBranchResponse(UserBranchSession userSession, Company mainCompany, List<CompanyRelated> branchCompanyList)
        {
            UserSession = userSession;
            MainCompany = mainCompany;
            BranchCompanyList = branchCompanyList;
        }

        public LoginBranchResponse(string message)
        {
            Message = message;
        }

        public LoginBranchResponse(UserBranchSession userSession)
        {
            UserSession = userSession;
        }

        public LoginBranchResponse(CreateSignInTokenResponse signinResponse)
        {
            SignInToken = signinResponse;
        }
    }
}
