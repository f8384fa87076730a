/*
 * Reads and writes user records through stored procedures, and every call sends the install's
 * ClientId as installID. Methods that return users rework the stored login by dropping a leading
 * 'user…_' prefix and passing the rest to RC4Helper.Decrypt; ListUnchanged skips this and returns
 * logins as stored. Insert and Update first delete the install's cached user and seller sync
 * entries, then write, then reload the row through Get, so callers receive the reworked login.
 * Passwords are sent only as hashes built from email and password.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Security;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;

using System;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Security
{
    public class UserDataAccess
    {
        /// <summary>
        /// Source of ClientId, which scopes every procedure call and is the first argument to each
        /// RC4Helper call.
        /// </summary>
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public UserDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns null when UserGet finds no row; otherwise returns the user with the login
        /// reworked as described below.
        /// </summary>
        public User Get(int userID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", userID);

            User user = Database.QuerySingleOrDefault<User>("UserGet", parameters, logger);
            if (user == null)
                return null;

            // The login at the database is like 'user1_[login]' or just '[login]'
            user.Login = user.Login.StartsWith("user") ? user.Login.Substring(user.Login.IndexOf('_') + 1) : user.Login;
            // When the login starts with 'user', only the text after the first underscore reaches
            // Decrypt; 'user1_Xy' becomes 'Xy'. If such a login has no underscore, IndexOf gives
            // -1 and Substring(0) keeps the whole text.
            user.Login = RC4Helper.Decrypt(installAttributes.ClientId, user.Login);
            return user;
        }

        /// <summary>
        /// Does the same lookup and login rework as Get, but uses UserAndPasswordGet and maps the
        /// row to UserAndPassword.
        /// </summary>
        public UserAndPassword GetUserAndPassword(int userID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", userID);

            UserAndPassword user = Database.QuerySingleOrDefault<UserAndPassword>("UserAndPasswordGet", parameters, logger);
            if (user == null)
                return null;

            // The login at the database is like 'user1_[login]' or just '[login]'
            user.Login = user.Login.StartsWith("user") ? user.Login.Substring(user.Login.IndexOf('_') + 1) : user.Login;
            user.Login = RC4Helper.Decrypt(installAttributes.ClientId, user.Login);
            return user;
        }

        /// <summary>
        /// Returns the newly created user reloaded through Get, not the object passed in.
        /// </summary>
        public User Insert(User user, bool userRecreate = false)
        {
            // Both cache keys end with the ClientId, so for ClientId 42 the keys are
            // 'sync-users-42' and 'sync-sellers-42'. They are deleted before the database write,
            // so they are cleared even if the insert then fails.
            string cache = $"sync-users-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cache);

            cache = $"sync-sellers-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cache);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", user.Name);
            parameters.Add("email", user.Email);

            // A null or empty phone leaves the parameter out entirely rather than sending an empty
            // value.
            if (!string.IsNullOrEmpty(user.Phone))
                parameters.Add("phone", user.Phone);

            parameters.Add("login", user.Login);

            // The hash takes the email as well as the password, so the stored hash depends on
            // both.
            parameters.Add("password", CryptographyHelper.GetHashedPassword(user.Email, user.Password));
            parameters.Add("profileID", user.ProfileID);
            parameters.Add("isPosOperator", user.IsPosOperator);
            parameters.Add("isPosAdministrator", user.IsPosAdministrator);
            parameters.Add("isSeller", user.IsSeller);
            parameters.Add("isBuyer", user.IsBuyer);
            parameters.Add("comissionPercentage", user.ComissionPercentage);
            parameters.Add("userRecreate", userRecreate);

            // The scalar from UserInsert is used as the new user's ID for the reload.
            int insertedID = Database.ExecuteScalar("UserInsert", parameters, logger);
            return Get(insertedID);
        }

        /// <summary>
        /// Clears the same two cache keys as Insert, then writes and reloads through Get.
        /// </summary>
        public User Update(User user)
        {
            string cache = $"sync-users-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cache);

            cache = $"sync-sellers-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cache);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", user.UserID);
            parameters.Add("name", user.Name);
            parameters.Add("email", user.Email);
            // The database field records the opposite of IsActive, so an active user is sent as
            // isBlocked false.
            parameters.Add("isBlocked", !user.IsActive);

            if (!string.IsNullOrEmpty(user.Phone))
                parameters.Add("phone", user.Phone);

            parameters.Add("login", user.Login);
        
            // A null or empty password sends no password parameter at all, unlike Insert, which
            // always hashes one.
            if (!string.IsNullOrEmpty(user.Password))
                parameters.Add("password", CryptographyHelper.GetHashedPassword(user.Email, user.Password));
            
            parameters.Add("profileID", user.ProfileID);
            parameters.Add("isPosOperator", user.IsPosOperator);
            parameters.Add("isPosAdministrator", user.IsPosAdministrator);
            parameters.Add("isSeller", user.IsSeller);
            parameters.Add("isBuyer", user.IsBuyer);
            parameters.Add("comissionPercentage", user.ComissionPercentage);
            parameters.Add("InGuest", user.InGuest);
            // 180 is passed as the command timeout for this write.
            Database.Execute("UserUpdate", parameters, logger, commandTimeout: 180);
            return Get(user.UserID);
        }

        public void UpdateUserImageUrl(int userID, string imageUrl)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", userID);
            parameters.Add("imageUrl", imageUrl);

            Database.Execute("UserUpdateImageUrl", parameters, logger, commandTimeout: 180);
        }

        public void ChangeUsersProfile(int currentProfileID, int newProfileID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("currentProfileID", currentProfileID);
            parameters.Add("newProfileID", newProfileID);

            Database.Execute("UsersChangeProfile", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Returns every user of the install, with each login reworked the same way as in Get.
        /// </summary>
        public List<User> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            var list = Database.Query<User>("UserList", parameters, logger);
            foreach (User user in list)
            {
                // The login at the database is like 'user1_[login]' or just '[login]'
                user.Login = user.Login.StartsWith("user") ? user.Login.Substring(user.Login.IndexOf('_') + 1) : user.Login;
                user.Login = RC4Helper.Decrypt(installAttributes.ClientId, user.Login);
            }

            return list;
        }

        /// <summary>
        /// Runs the same UserList procedure as List but returns logins exactly as stored, with no
        /// prefix removal or decryption.
        /// </summary>
        public List<User> ListUnchanged()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<User>("UserList", parameters, logger);
        }

        /// <summary>
        /// Takes the Models.Security.User type, not the Models.Person User used by the methods
        /// above.
        /// </summary>
        public void UpdateUserImage(Models.Security.User user)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", user.UserID);
            parameters.Add("login", user.Login);
            parameters.Add("image", user.Image);

            Database.Execute("UserUpdateImage", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Unlike Update, this always sends a password hash, even when the password is empty, and
        /// does not clear the sync caches.
        /// </summary>
        public void UpdateBasicInformation(Models.Security.User user)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", user.UserID);
            parameters.Add("name", user.Name);
            parameters.Add("email", user.Email);
            parameters.Add("login", user.Login);
            parameters.Add("password", CryptographyHelper.GetHashedPassword(user.Email, user.Password));
            parameters.Add("image", user.Image);

            Database.Execute("UserUpdateBasicInformation", parameters, logger, commandTimeout: 180);
        }

        public void UserVerificationCodeSet(int userID, string verificationCode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", userID);
            parameters.Add("verificationCode", verificationCode);

            Database.Execute("UserVerificationCodeSet", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Returns true only when the procedure's scalar is exactly 1; 0 or any other value gives
        /// false.
        /// </summary>
        public bool UserVerificationCodeGet(int userID, string verificationCode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", userID);
            parameters.Add("verificationCode", verificationCode);


            return Database.ExecuteScalar("UserVerificationCodeGet", parameters, logger) == 1;
        }

        public void UserHashCodeSet(int userID, string hashCode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", userID);
            parameters.Add("hashCode", hashCode);

            Database.Execute("UserHashCodeSet", parameters, logger, commandTimeout: 180);
        }

        public User UserGetByEmail(string email)
        {
            // The email is encrypted in the same way as stored logins, so the procedure can match
            // a user either by email or by a login equal to that email.
            string encryptedLogin = RC4Helper.Encrypt(installAttributes.ClientId, email);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("email", email);
            parameters.Add("encryptedLogin", encryptedLogin);

            User user = Database.QuerySingleOrDefault<User>("UserGetByEmail", parameters, logger);
            // A missing user is returned as null; a found one gets the same login rework as Get.
            if (user != null)
            {
                // The login at the database is like 'user1_[login]' or just '[login]'
                user.Login = user.Login.StartsWith("user") ? user.Login.Substring(user.Login.IndexOf('_') + 1) : user.Login;
                user.Login = RC4Helper.Decrypt(installAttributes.ClientId, user.Login);
            }

            return user;
        }
    }
}
