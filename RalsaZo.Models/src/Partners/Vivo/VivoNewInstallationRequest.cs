namespace RalsaZo.Models.Partners.Vivo
{
    using RalsaZo.Models.Common;

    /// <summary>
    /// Modelo que representa a requisição para efetuar uma nova instalação no Vivo WebSales
    /// </summary>
    [IgnoreAngularGenerator]
    public class VivoNewInstallationRequest
    {
        /// <summary>
        /// Acrônimo da loja
        /// </summary>
        public string StoreAcronym { get; set; }

        /// <summary>
        /// Dados do Oeprador
        /// </summary>
        public VivoUser User { get; set; }

        /// <summary>
        /// Dados da Empresa
        /// </summary>
        public VivoCompany Company { get; set; }

        /// <summary>
        /// Every field is set here and the type has no parameterless constructor, so callers supply
        /// store, operator and company together.
        /// </summary>
        public VivoNewInstallationRequest(string storeAcronym, VivoUser user, VivoCompany company)    
        {
            StoreAcronym = storeAcronym;
            User = user;
            Company = company;
        }
    }
}
