/*
 * Holds min, max and index for an item link. Nothing here checks that min stays at or below max.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public class OptionGroupItemLinkRequest
    {
        public int min { get; set; }
        public int max { get; set; }
        public int index { get; set; }
    }
}
