/*
 * Plain data carriers for user accounts and for email- or login-based sign-in and password-resend
 * requests; they hold values and do no validation or lookup. Each class is filled through its
 * constructor or its public setters.
 */
using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Security
{
    public class User
    {
        public int UserID { get; set; }
        public int ProfileID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Image { get; set; }
        public long? OperatorID { get; set; }
        public bool IsAdmin { get; set; }
        public int Number { get; set; }
        public string ShortPassword { get; set; }
        public DateTime LastChange { get; set; }

        /// <summary>
        /// Leaves every property at its default, so strings are null, numbers zero, IsAdmin false
        /// and LastChange DateTime.MinValue.
        /// </summary>
        public User() 
        {
        }

        /// <summary>
        /// Sets only the six identity and credential fields; OperatorID, Image, IsAdmin, Number,
        /// ShortPassword and LastChange keep their defaults.
        /// </summary>
        public User(int userID, int profileID, string name, string email, string login, string password)
        {
            this.UserID = userID;
            this.ProfileID = profileID;
            this.Name = name;
            this.Email = email;
            this.Login = login;
            this.Password = password;
        }
    }

    public class UserLoginWithEmail
    {
        public String Email { get; set; }
        public Boolean Deleted { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// All arguments are optional; called with none, Email and Password are null and Deleted is
        /// true.
        /// </summary>
        public UserLoginWithEmail(string email = null, Boolean deleted = true, string password = null)
        {
            this.Email = email;
            this.Deleted = deleted;
            this.Password = password;
        }
    }

    public class AuthUserLoginWithEmail
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public int applicationID { get; set; }

        /// <summary>
        /// Each argument is required and copied as given, with no checks on null or empty values.
        /// </summary>
        public AuthUserLoginWithEmail(string login, string password, string domain, int applicationID)
        {
            this.Login = login;
            this.Password = password;
            this.Domain = domain;
            this.applicationID = applicationID;
        }

    }

    public class ResendPasswordWithEmail
    {
        public string Email { get; set; }

        public ResendPasswordWithEmail(string email)
        {
            this.Email = email;
        }
    }

    public class ResendPasswordToSelectedDomain
    {
        public string Login { get; set; }
        public string Domain { get; set; }

        public ResendPasswordToSelectedDomain(string login, string domain)
        {
            this.Login = login;
            this.Domain = domain;
        }
    }
}
