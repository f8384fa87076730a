/*
 * Key/value string pair. The empty constructor lets it be built with an object initializer or by
 * code that needs a parameterless constructor, and the other constructor sets both values at once.
 */
namespace RalsaZo.Models.Partners.Galrator
{
    [Common.IgnoreAngularGenerator]
    public class Entry
    {
        public Entry()
        {

        }
        public Entry(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public string key { get; set; }
        public string value { get; set; }
    }
}
