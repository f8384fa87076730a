/*
 * Builds a CompanyExpress from stored company settings and address. The constructor only keeps the
 * install attributes and logger, and GetCompany passes them to the configuration and address
 * business classes on each call.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners.SofwareExpress;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Partners
{
    public class SofwareExpressBusiness
    {
        /// <summary>
        /// Shared by both lookups in GetCompany, so the company data comes from the install these
        /// attributes describe.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public SofwareExpressBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Builds the company data for the card-terminal provider from company configuration 1 and
        /// the main address.
        /// </summary>
        public CompanyExpress GetCompany()
        {
            // Nothing is cached here, so every call reads the configuration and address again.
            CompanyExpress companyExpress = new CompanyExpress();
            CompanyConfiguration companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            CompanyAddress companyAddress = new CompanyAddressBusiness(installAttributes, logger).Get(null, true, false, false);

            // The configuration is read without a null check, so a null result from the lookup
            // throws here before any field is filled.
            companyExpress.OfficialName = companyConfiguration.OfficialName;
            companyExpress.AlternativeName = companyConfiguration.AlternativeName;
            companyExpress.EmailComercial = companyConfiguration.Email;
            companyExpress.Cnpj = companyConfiguration.Cnpj;
            companyExpress.Phone = companyConfiguration.Phone;
            // The address is attached only when it has a real id; otherwise the field keeps its
            // default.
            if (companyAddress != null && companyAddress.CompanyAddressID > 0)
            {
                companyExpress.CompanyAddres = companyAddress;
            }
            
            return companyExpress;
        }
    }
}
