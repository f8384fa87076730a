/*
 * Gathers issuer settings: environment, certificate name and password, logo, company and address,
 * tax regime code, NFS-e credentials and options; the company and address types come from the
 * invoice-issuer models through aliases.
 */
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
#region Usings


#endregion

using RalsaZo.Models.Configuration;

namespace RalsaZo.Models.Fiscal
{
    public class IssuerData
    {
        #region Properties

        public int environment { get; set; }

        public string nameCert { get; set; }

        public string passwordCert { get; set; }

        public string Logo { get; set; }

        /// <summary>
        /// Company and Address use the aliased types above, not types of this namespace.
        /// </summary>
        public CompanyConfiguration Company { get; set; }

        public CompanyAddress Address { get; set; }

        public int CompanyCrt { get; set; }

        public string nfseUser { get; set; }

        public string nfsePassword { get; set; }

        public string NfsePrimaryAuthenticationKey { get; set; }

        /// <summary>
        /// NfseFederalEnvironment is a plain bool, so an unset value reads as false.
        /// </summary>
        public bool NfseFederalEnvironment { get; set; }

        /// <summary>
        /// Nullable, so null means no special tax regime was set.
        /// </summary>
        public int? NfseSpecialTaxRegime { get; set; }

        #endregion
    }
}
