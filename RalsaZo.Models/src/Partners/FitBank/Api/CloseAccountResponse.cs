/*
 * Response to an account-closing request that adds no members to its base response.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class CloseAccountResponse : BaseApiResponse
    {
		
  	}
}
