/*
 * Reads the stored company configuration and addresses to report CNPJ, phone and zip code for an
 * advertising page, and saves CNPJ and phone back when they are submitted. Get and Save each build
 * fresh CompanyConfigurationBusiness and AdvertiseLogBusiness instances from the shared install
 * attributes and logger, and both read configuration record 1. Each call ends by writing one
 * advertising log entry through AdvertiseLogBusiness.
 */
using RalsaZo.Models.Advertising;
using RalsaZo.Business.Configuration;
using RalsaZo.Models.Configuration;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Advertising
{
    public class AdvertiseCompanyInfoBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public AdvertiseCompanyInfoBusiness(InstallAttributes installAttributes,
                                            ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public AdvertiseCompanyInfo Get(string url, string page, string browser, string ip)
        {
            AdvertiseCompanyInfo advertiseCompanyInfoResult = new AdvertiseCompanyInfo();

            CompanyConfiguration configuration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            List<CompanyAddress> companyAddressList = new CompanyAddressBusiness(installAttributes, logger).List();
            // OrderByDescending is stable, so the first address with InFatAddress == 1 is chosen;
            // with none flagged the first listed address is used, and an empty list gives null.
            CompanyAddress baseAddress = companyAddressList.OrderByDescending(x => x.InFatAddress == 1 ? 1 : 0).FirstOrDefault();

            advertiseCompanyInfoResult.Cnpj = configuration.Cnpj;
            advertiseCompanyInfoResult.Phone = configuration.Phone;
            advertiseCompanyInfoResult.Zipcode = baseAddress != null && !string.IsNullOrEmpty(baseAddress.ZipCode) ? baseAddress.ZipCode : string.Empty;

            // If any of the three values is missing, only the logged page gets a
            // "/complement_data" suffix, so "home" is logged as "home/complement_data"; the
            // returned object is unchanged.
            if (string.IsNullOrEmpty(advertiseCompanyInfoResult.Cnpj) || string.IsNullOrEmpty(advertiseCompanyInfoResult.Phone) || string.IsNullOrEmpty(advertiseCompanyInfoResult.Zipcode))
            {
                page += "/complement_data";
            }

            new AdvertiseLogBusiness(installAttributes, logger).Save(url, page, advertiseCompanyInfoResult.Zipcode, browser, ip);

            return advertiseCompanyInfoResult;
        }

        public void Save(string url, string page, string cnpj, string phone, string zipcode, string browser, string ip)
        {
            CompanyConfigurationBusiness confBusiness = 
                new CompanyConfigurationBusiness(installAttributes, logger);

            CompanyConfiguration companyConfiguration = confBusiness.Get(1, false);

            companyConfiguration.Phone = phone;
            companyConfiguration.Cnpj = cnpj;
            confBusiness.Save(companyConfiguration);

            // The zip code is only logged here; it is not written to any address record.
            new AdvertiseLogBusiness(installAttributes, logger).Save(url, page, zipcode, browser, ip);
        }
    }
}
