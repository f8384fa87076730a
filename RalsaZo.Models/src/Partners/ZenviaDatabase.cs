/*
 * Names a contact database with an active flag, a Class text and its ZenviaTarget contacts.
 */
namespace RalsaZo.Models.Partners
{
    using System.Collections.Generic;

    public class ZenviaDatabase
    {
        public string Name { get; set; }

        public bool Active { get; set; }

        public string Class { get; set; }

        public List<ZenviaTarget> Contacts { get; set; }
    }
}
