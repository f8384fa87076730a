/*
 * Describes how a value should be requested from the user, covering the prompt, secrecy and
 * read-only flags, the default, the input type and mask, length and value limits, and a validation
 * message.
 */
namespace RalsaZo.Library.TEF.Models
{
    public class TEFInputOptions
    {
        public string Prompt { get; set; }
        public bool RequiresPasswordValidation { get; set; }
        public bool IsPassword { get; set; }
        public bool HideData { get; set; }
        public bool Readonly { get; set; }
        public string DefaultValue { get; set; }
        public string InputType { get; set; }

        public string InputMask { get; set; }
        /// <summary>
        /// Nullable limits, where null leaves that bound unset.
        /// </summary>
        public short? MinLength { get; set; }
        public short? MaxLength { get; set; }
        /// <summary>
        /// These bounds are ints, while the length limits above are shorts.
        /// </summary>
        public int? MinValue { get; set; }
        public int? MaxValue { get; set; }

        public string ValidationMessage { get; set; }
    }
}
