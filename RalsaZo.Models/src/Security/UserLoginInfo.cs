/*
 * Flat view of a user within one install. It combines install state (domain, dates, confirmation),
 * user state (blocked flag, profile, seller and PDV roles), person data, external credentials, an
 * auth token with its expiry, and the user's page permissions as PagePermission records.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Security
{
    public class UserLoginInfo
    {
        public int InstallID { get; set; }
        public int SourceID { get; set; }
        public string InstallDomain { get; set; }
        public DateTime InstallDate { get; set; }
        public DateTime? InstallDeletedDate { get; set; }
        public bool IsInstallConfirmed { get; set; }
        public int UserID { get; set; }
        public bool IsBlocked { get; set; }
        public string UserImage { get; set; }
        public int PersonID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Login { get; set; }
        /// <summary>
        /// Login and LoginEncrypted are separate strings, and nothing in this class keeps them in
        /// step.
        /// </summary>
        public string LoginEncrypted { get; set; }
        public string FacebookCredential { get; set; }
        public string FacebookUserName { get; set; }
        public string FacebookUserPhoto { get; set; }
        public string GoogleCredential { get; set; }
        public string BrabedorCredential { get; set; }
        public int Number { get; set; }
        public string ShortPassword { get; set; }
        public int ProfileID { get; set; }
        public bool IsSeller { get; set; }
        public bool IsPdvUser { get; set; }
        public bool IsPdvAdmin { get; set; }
        public string AuthToken { get; set; }
        public long AuthTokenExpireIn { get; set; }
        public string ZendeskUrl { get; set; }
        /// <summary>
        /// Not initialized here, so the list is null until it is assigned.
        /// </summary>
        public List<PagePermission> Permissions { get; set; }
    }
}
