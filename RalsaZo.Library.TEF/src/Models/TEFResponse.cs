/*
 * Carries the outcome of a TEF step: a success flag, a message, and whatever prompt, input options
 * or choice list the next interaction needs.
 */
using System.Collections.Generic;

namespace RalsaZo.Library.TEF.Models
{
    public class TEFResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public TEFInteractionType InteractionType { get; set; }
        public string Prompt { get; set; }
        public string Value { get; set; }
        public TEFInputOptions InputOptions { get; set; }
        public List<TEFSelectOption> Options { get; set; }
        public List<TEFSelectOption> Results { get; set; }
        /// <summary>
        /// Leaves Success false and every reference property null.
        /// </summary>
        public TEFResponse() { }

        public TEFResponse(bool success, string message)
        {
            this.Success = success;
            this.Message = message;
        }

        /// <summary>
        /// Builds a plain TEFResponse copy; Results is left out, and InputOptions and Options are
        /// the same object references, not clones.
        /// </summary>
        public TEFResponse GetResponse()
        {
            return new TEFResponse
            {
                Success = this.Success,
                Message = this.Message,
                InteractionType = this.InteractionType,
                Prompt = this.Prompt,
                Value = this.Value,
                InputOptions = this.InputOptions,
                Options = this.Options
            };
        }


        /// <summary>
        /// Resets to a successful, no-interaction state but leaves Prompt and Results unchanged.
        /// </summary>
        public void Clear()
        {
            this.Success = true;
            this.Message = null;
            this.InteractionType = TEFInteractionType.None;
            this.Value = null;
            this.InputOptions = null;
            this.Options = null;
        }
    }
}
