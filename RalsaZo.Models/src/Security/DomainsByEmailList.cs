/*
 * Wraps a list of domain strings under a single Items property.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Security
{
    public class DomainsByEmailList
    {
        public List<string> Items { get; set; }
    }
}
