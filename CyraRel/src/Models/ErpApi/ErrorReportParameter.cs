/*
 * Payload for an error report sent to the ERP. It holds the installation id and authorization, the
 * program version and client id, the user's contact email and domain, the system's error text, and
 * the user's own description.
 */
namespace RalsaZo.Models.CyraRel
{
    /// <summary>
    /// Relatório de erro enviado ao ERP (/CyraRel/ErrorReport)
    /// </summary>
    public class ErrorReportParameter
    {
        public int InstallID { get; set; }
        public string Authorization { get; set; }
        public string Version { get; set; }
        public string ClientID { get; set; }
        public string ContactEmail { get; set; }
        public string ContactDomain { get; set; }
        public string SystemMessage { get; set; }
        public string UserMessage { get; set; }

        /// <summary>
        /// Empty constructor for object initializers and for serializers that need a default
        /// constructor.
        /// </summary>
        public ErrorReportParameter()
        {
        }

        /// <summary>
        /// Assigns each argument to the property of the same name. No argument is checked, so null
        /// strings pass through unchanged.
        /// </summary>
        public ErrorReportParameter(int installID, string authorization, string version, string clientID, string contactEmail, string contactDomain, string systemMessage, string userMessage)
        {
            this.InstallID = installID;
            this.Authorization = authorization;
            this.Version = version;
            this.ClientID = clientID;
            this.ContactEmail = contactEmail;
            this.ContactDomain = contactDomain;
            this.SystemMessage = systemMessage;
            this.UserMessage = userMessage;
        }
    }
}
