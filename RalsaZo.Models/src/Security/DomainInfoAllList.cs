/*
 * Wraps a list of DomainInfoAll records as one Items collection.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Security
{
    public class DomainInfoAllList
    {
        public List<DomainInfoAll> Items { get; set; }
    }
}
