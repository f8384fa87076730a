/*
 * Groups item-level and grid-level stock records into two separate lists.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cStock
    {
        public List<B2cItemStock> ItemStock { get; set; }
        public List<B2cItemGridStock> ItemGridStock { get; set; }
    }
}
