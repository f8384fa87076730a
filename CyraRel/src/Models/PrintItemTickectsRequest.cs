/*
 * Adds a company name, an item-list string and a column string to BaseRequest.
 */
using RalsaZo.Models.Sync;
using System;

namespace CyraRel.Models
{
    public class PrintItemTickectsRequest : BaseRequest
    {
        public String CompanyName { get; set; }
        public String ItemList { get; set; }
        public String Columns { get; set; }
    }
}
