/*
 * Holds one Label and Value pair of strings.
 */
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Pos
{
    public class PBMAuthItem
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
