/*
 * Session of one user at one install, whose setters are all private: the constructor sets every
 * property once, and afterwards ChangeExpiration is the only member that can alter state.
 */
using System;

namespace RalsaZo.Models.Security
{
    public class UserBranchSession
    {
        public int UserID { get; private set; }

        public int InstallID { get; private set; }

        public string InstallDomain { get; private set; }

        public User User { get; private set; }

        public string Token { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime ExpireDate { get; private set; }

        public long TokenExpireIn { get; private set; }
                
        /// <summary>
        /// No argument is checked, so null installDomain, user or token values are stored as given.
        /// </summary>
        public UserBranchSession(int userID, 
                                 int installID, 
                                 string installDomain, 
                                 User user, 
                                 string token, 
                                 DateTime startDate, 
                                 DateTime expireDate, 
                                 long tokenExpireIn)
        {
            UserID = userID;
            InstallID = installID;
            InstallDomain = installDomain;
            User = user;
            Token = token;
            StartDate = startDate;
            ExpireDate = expireDate;
            TokenExpireIn = tokenExpireIn;
        }

        /// <summary>
        /// Replaces ExpireDate alone; StartDate, Token and TokenExpireIn keep their constructor
        /// values, so a caller that extends a session must handle those itself.
        /// </summary>
        public void ChangeExpiration(DateTime expireDate)
        {
            ExpireDate = expireDate;
        }
    }
}
