/*
 * Holds a user's id, first and last name, email, credential and phone.
 */
namespace RalsaZo.Models.Partners.Vivo
{
    public class VivoUser
    {
        /// <summary>
        /// Declaring the six-argument constructor removes the implicit parameterless one, so this
        /// empty constructor keeps new VivoUser() available.
        /// </summary>
        public VivoUser() { }

        /// <summary>
        /// Copies each argument into the property of the same name.
        /// </summary>
        public VivoUser(int userID, string firstName, string lastName, string email, string userCredential, string phone)
        {
            UserID = userID;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            UserCredential = userCredential;
            Phone = phone;
        }

        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string UserCredential { get; set; }
        public string Phone { get; set; }
    }
}
