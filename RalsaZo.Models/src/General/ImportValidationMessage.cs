/*
 * Wraps validation text in a single string property named Messages.
 */
namespace RalsaZo.Models.General
{
    public class ImportValidationMessage
    {
        public string Messages { get; set; }
    }
}
