namespace RalsaZo.Business.Partners.InfraCommerce
{
    /// <summary>
    /// Onboarding data for the e-commerce partner, with one instance for each installation
    /// requesting membership.
    /// </summary>
    public class InfraCommerceInstallation
    {
        /// <summary>
        /// Id da instalação que deseja aderência
        /// </summary>
        public string installId { get; set; }
        /// <summary>
        /// Razão social do cliente
        /// </summary>
        public string corporateName { get; set; }
        /// <summary>
        /// Nome fantasia
        /// </summary>
        public string tradeName { get; set; }
        /// <summary>
        /// CNPJ
        /// </summary>
        public string documentNr { get; set; }
        /// <summary>
        /// Código de atividade principal
        /// </summary>
        public string cnae { get; set; }
        /// <summary>
        /// Segmento principal
        /// </summary>
        public string segmentId { get; set; }
        /// <summary>
        /// Inscrição Estadual. 
        /// </summary>
        public string stateSubscription { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }
    }
}
