/*
 * Pre-registration error response: a success flag and a list of field-level errors.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class SuperTrocoDefaultPreRegistrationControllerErrorsErrorData
    {
        public System.Collections.Generic.List<SuperTrocoDharmaError> errors { get; set; }

        public bool success { get; set; }
    }
}
