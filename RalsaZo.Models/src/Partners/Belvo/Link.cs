/*
 * Pairs id and status strings with an errors list typed as object, so each entry must be cast
 * before use.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.Belvo
{
    public class Link
    {
        public string id { get; set; }
        public string status { get; set; }
        public List<object> errors { get; set; }
    }
}
