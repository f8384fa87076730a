/*
 * User account record with login data, role flags for POS administrator, operator, seller and
 * buyer, optional waiter number and commission, and a Profile reference beside ProfileID;
 * UserAndPassword carries just a login pair.
 */
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.WorkOrder;

namespace RalsaZo.Models.Person
{
    public class User
    {
        public int UserID { get; set; }
        public int ProfileID { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string ImageUrl { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public bool IsPosAdministrator { get; set; }
        public bool IsPosOperator { get; set; }
        public bool IsSeller { get; set; }
        public bool IsBuyer { get; set; }
        public int? WaiterNumber { get; set; }
        public double? ComissionPercentage { get; set; }
        public int UserUserId { get; set; }
        public int PersonID { get; set; }
        /// <summary>
        /// Encrypted login and password sit beside the plain Login and Password fields; this class
        /// does nothing to keep the pairs in sync.
        /// </summary>
        public string LoginEncrypted { get; set; }
        public string PasswordEncrypted { get; set; }
        public int? InGuest { get; set; }

        public virtual Profile Profile { get; set; }
    }
    public class UserAndPassword
    {
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
