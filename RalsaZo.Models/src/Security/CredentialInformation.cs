/*
 * Plain data holder that ties an install and user to one credential key, type and profile details,
 * plus parent install and user IDs.
 */
namespace RalsaZo.Models.Security
{
   public class CredentialInformation
    {
        public int InstallID { get; set; }

        public int UserID { get; set; }

        public int CredentialTypeID { get; set; }

        public string CredentialKey { get; set; }

        public string CredentialUserName { get; set; }

        public string CredentialUserPhoto { get; set; }

        public string CredentialUserEmail { get; set; }

        /// <summary>
        /// Parent IDs are non-nullable ints, so if never set they read as zero.
        /// </summary>
        public int InstallIDParent { get; set; }

        public int UserIDParent { get; set; }
    }
}
