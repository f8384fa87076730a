/*
 * Pairs a value with a display label, representing one selectable choice.
 */
namespace RalsaZo.Library.TEF.Models
{
    public class TEFSelectOption
    {
        public TEFSelectOption() { }
        public string Value { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// Stores both strings as given, null included.
        /// </summary>
        public TEFSelectOption(string value, string label)
        {
            this.Value = value;
            this.Label = label;
        }
    }
}
