/*
 * Success flag wrapping one page of pre-registration records.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class SuperTrocoPreRegistrationGetResponsePaginationResponseResultData
    {
        public SuperTrocoPreRegistrationGetResponsePaginationResponse data { get; set; }

        public bool success { get; set; }
    }
}
