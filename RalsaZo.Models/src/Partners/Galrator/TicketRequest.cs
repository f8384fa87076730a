/*
 * Holds a list of Entry items, an expiracao int and a sistema string; dados is null until
 * assigned.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Galrator
{
    public class TicketRequest
    {
        public List<Entry> dados { get; set; }
        public int expiracao { get; set; }
        public string sistema { get; set; }
    }
}
