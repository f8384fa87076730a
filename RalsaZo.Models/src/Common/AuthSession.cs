/*
 * Represents an authentication session and tracks how long it has left to live. ExpireIn holds the
 * remaining seconds, and only CalculateExpireIn recomputes it. CheckIsExpired reads ExpireIn
 * without refreshing it, so callers should calculate first and check after. ChangeStatusToExpired
 * marks the session as ended, and after that CalculateExpireIn yields zero. Most properties have
 * private setters, so after construction they change only through these methods or through
 * Json.NET, which writes private setters on properties marked with JsonProperty.
 */
using System;
using System.Web;

using Newtonsoft.Json;

namespace RalsaZo.Models.Common
{
    /// <summary>
    /// Contém as propriedades e comportamentos relativas às sessões de autenticação
    /// </summary>
    public class AuthSession
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AuthSession()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AuthSession(string authSessionID, int accessKeyID, AccessKeyTypeEnum accessKeyType, DateTime startDate, DateTime? lastRenewDate, long expireIn
            , DateTime expireDate, DateTime? endDate, AuthSessionStatusEnum authSessionStatus, int? installID, int? userID, string detectedIP, string detectedBrowser
            , string informedIP, string informedBrowser, int? serviceAccessKeyID, string serviceAuthSessionID)
        {
            // Each argument is copied to its property as given. AccessKeyTypeID and
            // AuthSessionStatusID are not set here and stay 0 until they are assigned elsewhere or
            // deserialized.
            this.AuthSessionID = authSessionID;
            this.AccessKeyID = accessKeyID;
            this.AccessKeyType = accessKeyType;
            this.StartDate = startDate;
            this.LastRenewDate = lastRenewDate;
            this.ExpireIn = expireIn;
            this.ExpireDate = expireDate;
            this.EndDate = endDate;
            this.AuthSessionStatus = authSessionStatus;
            this.InstallID = installID;
            this.UserID = userID;
            this.DetectedIP = detectedIP;
            this.DetectedBrowser = detectedBrowser;
            this.InformedIP = informedIP;
            this.InformedBrowser = informedBrowser;
            this.ServiceAccessKeyID = serviceAccessKeyID;
            this.ServiceAuthSessionID = serviceAuthSessionID;
        }

        #region Properties

        [JsonProperty(PropertyName = "authSessionID")]
        public string AuthSessionID { get; private set; }

        [JsonProperty(PropertyName = "accessKeyID")]
        public int AccessKeyID { get; private set; }

        /// <summary>
        /// Numeric value kept apart from AccessKeyType; nothing in this class keeps the two in
        /// step.
        /// </summary>
        [JsonProperty(PropertyName = "accessKeyTypeID")]
        public int AccessKeyTypeID { get; private set; }

        /// <summary>
        /// The only property here with a public setter. ChangeStatusToExpired changes
        /// AuthSessionStatus but leaves this value as it was.
        /// </summary>
        [JsonProperty(PropertyName = "authSessionStatusID")]
        public int AuthSessionStatusID { get; set; }

        [JsonProperty(PropertyName = "accessKeyType")]
        public AccessKeyTypeEnum AccessKeyType { get; private set; }

        [JsonProperty(PropertyName = "startDate")]
        public DateTime StartDate { get; private set; }

        [JsonProperty(PropertyName = "lastRenewDate")]
        public DateTime? LastRenewDate { get; private set; }

        /// <summary>
        /// Remaining lifetime in whole seconds as of the last CalculateExpireIn call;
        /// CheckIsExpired treats zero or below as expired.
        /// </summary>
        [JsonProperty(PropertyName = "expireIn")]
        public long ExpireIn { get; private set; }

        [JsonProperty(PropertyName = "expireDate")]
        public DateTime ExpireDate { get; private set; }

        [JsonProperty(PropertyName = "endDate")]
        public DateTime? EndDate { get; private set; }

        [JsonProperty(PropertyName = "authSessionStatus")]
        public AuthSessionStatusEnum AuthSessionStatus { get; private set; }

        [JsonProperty(PropertyName = "installID")]
        public int? InstallID { get; private set; }

        [JsonProperty(PropertyName = "userID")]
        public int? UserID { get; private set; }

        [JsonProperty(PropertyName = "detectedIP")]
        public string DetectedIP { get; private set; }

        [JsonProperty(PropertyName = "detectedBrowser")]
        public string DetectedBrowser { get; private set; }

        [JsonProperty(PropertyName = "informedIP")]
        public string InformedIP { get; private set; }

        [JsonProperty(PropertyName = "informedBrowser")]
        public string InformedBrowser { get; private set; }

        [JsonProperty(PropertyName = "serviceAccessKeyID")]
        public int? ServiceAccessKeyID { get; private set; }

        [JsonProperty(PropertyName = "serviceAuthSessionID")]
        public string ServiceAuthSessionID { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// While EndDate is empty, this computes the seconds from the local clock to ExpireDate,
        /// and the long cast cuts toward zero: 90.7 seconds ahead gives 90, and a date 5 seconds
        /// past gives -5. A session that has an EndDate gets 0.
        /// </summary>
        public void CalculateExpireIn()
        {
            //Off: Calcula o tempo que a chave irá expirar e converte para segundos
            if (!this.EndDate.HasValue)
            {
                this.ExpireIn = (long)this.ExpireDate.Subtract(DateTime.Now).TotalSeconds;
            }
            else
            {
                this.ExpireIn = 0;
            }
        }

        /// <summary>
        /// True when the status is InactivedByExpiration or the stored ExpireIn is 0 or less. It
        /// does not recompute ExpireIn, so a stale value gives a stale answer.
        /// </summary>
        public bool CheckIsExpired()
        {
            //On: Verifica se a sessão está inativa
            return this.AuthSessionStatus == AuthSessionStatusEnum.InactivedByExpiration || this.ExpireIn <= 0;
        }

        /// <summary>
        /// Sets the expiration status and stamps EndDate with the local time, so a later
        /// CalculateExpireIn sets ExpireIn to 0.
        /// </summary>
        public void ChangeStatusToExpired()
        {
            this.AuthSessionStatus = AuthSessionStatusEnum.InactivedByExpiration;
            this.EndDate = DateTime.Now;
        }

        #endregion

    }

}
