/*
 * Describes a confirmation: which transaction and confirmation type it is for, whether to confirm,
 * extra parameters, and an optional scope.
 */
namespace RalsaZo.Library.TEF.Models
{
    public class TEFConfirmation
    {
        public TEFTransactionType TransactionType { get; set; }
        public TEFConfirmationType Type { get; set; }
        public bool Confirm { get; set; }
        public string Parameters { get; set; }
        /// <summary>
        /// Nullable, so null means no scope was given, which is distinct from every enum value.
        /// </summary>
        public TEFConfirmationScope? AppliesTo { get; set; }
    }
}
