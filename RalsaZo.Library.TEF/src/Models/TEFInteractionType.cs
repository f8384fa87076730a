/*
 * Interaction kinds a TEF step may request: data entry, selection, messages, prompts, completion
 * or printing.
 */
namespace RalsaZo.Library.TEF.Models
{
    public enum TEFInteractionType
    {
        None,
        RequireUserTypedData,
        RequireUserSelectedData,
        ShowCancelOptionPassively,
        DisplayMessage,
        DisplayConfirmation,
        DisplayPrompt,
        TransactionDone,
        Print
    }
}
