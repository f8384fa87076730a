/*
 * Returns whether the checked PDV date is valid.
 */
namespace RalsaZo.Models.Pos
{
    public class ValidatePdvDateResponse
    {
        public bool IsValid { get; set; }
    }
}
