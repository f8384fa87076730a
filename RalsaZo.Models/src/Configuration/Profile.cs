/*
 * A named profile that can be marked active, grouping its permissions and the users assigned to
 * it.
 */
using RalsaZo.Models.Person;
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    public class Profile
    {
        public int ProfileID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public virtual List<Permission> Permissions { get; set; }
        public virtual List<User> Users { get; set; }
    }
}
