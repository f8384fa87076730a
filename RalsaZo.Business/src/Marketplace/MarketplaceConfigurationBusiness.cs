/*
 * Loads, completes, validates and saves the marketplace configuration of the current install, and
 * keeps it in step with the company's fiscal configuration and address. Get reads the stored
 * configuration and fills every empty field from the company records through
 * GetDefaultMarketplace, which may store the completed object by calling Save with isGetReturn
 * false. Get then builds the error list that decides IsValid. Save stamps the install ID, trims
 * and cuts both sides to the same lengths, inserts or updates the configuration, writes changed
 * values back to the company records and reconciles the shipping rows.
 */
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Marketplace;
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Utils;

namespace RalsaZo.Business.Marketplace
{
    /// <summary>
    /// Each call builds new data-access and business objects from installAttributes and logger,
    /// which are the only state the class keeps between calls.
    /// </summary>
    public class MarketplaceConfigurationBusiness
    {
        #region Atributos
        /// <summary>
        /// Its ClientId is stamped as InstallID on the configurations this class creates or saves,
        /// and it is handed to every data-access and business object built here.
        /// </summary>
        private InstallAttributes installAttributes;
        private readonly ILogger logger;
        #endregion

        #region Construtor
        public MarketplaceConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Returns the configuration completed from company data, with ErrorList and IsValid
        /// recomputed on every call, so any ErrorList set on the stored object is replaced.
        /// </summary>
        public MarketplaceConfiguration Get()
        {
            MarketplaceConfiguration item = new MarketplaceConfigurationDataAccess(installAttributes, logger).Get();
            // se vier nulo retorna vazio
            if (item == null)
            {
                // A missing record becomes an empty configuration for this install, and
                // GetDefaultMarketplace then fills it and may insert it through its own Save call.
                item = new MarketplaceConfiguration { InstallID = installAttributes.ClientId };
            }
            // Runs before validation, so the error list judges the values taken over from the
            // company records and not just the stored ones.
            GetDefaultMarketplace(ref item);
            item.ErrorList = GetErrorListMarketplaceConfiguration(item);
            // Valid only when no rule added a message; a configuration complete except for an
            // invalid notification e-mail gets one entry and IsValid false.
            item.IsValid = item.ErrorList.Count == 0;
            return item;
        }

        /// <summary>
        /// Persists the configuration, mirrors changed fiscal and address fields onto the company
        /// records and makes the stored shipping rows match the given list. With isGetReturn true
        /// the result is a fresh Get, which can differ from the argument because empty fields are
        /// refilled and validation runs again.
        /// </summary>
        public MarketplaceConfiguration Save(MarketplaceConfiguration marketplaceConfiguration, bool isGetReturn = true)
        {
            marketplaceConfiguration.InstallID = installAttributes.ClientId;

            // Both company records are loaded before sanitizing so that SaveCompany can compare
            // them with the marketplace values.
            CompanyConfiguration company = new CompanyConfigurationDataAccess(installAttributes, logger).Get();
            var companyAddress = new CompanyAddressDataAccess(installAttributes, logger).Get(null, true, false, false);

            // Picks the first company address whose zip code, after RemoveSpecialCharacters,
            // equals the loaded address's zip code and whose street number matches ignoring case,
            // so "12A" matches "12a". When the loaded address has no street number, the zip code
            // alone decides. A match replaces the loaded address as the one compared and updated.
            var nyCompanyAddress = new CompanyAddressDataAccess(installAttributes, logger)
                .List()
                .Where(x =>
                    Library.Text.RemoveSpecialCharacters(x.ZipCode, false, true, false, false, "")
                        == Library.Text.RemoveSpecialCharacters(companyAddress.ZipCode, false, true, false, false, "")
                    && (string.IsNullOrEmpty(companyAddress.StreetNumber)
                        || x.StreetNumber?.ToLower() == companyAddress.StreetNumber.ToLower()))
                .FirstOrDefault();

            if (nyCompanyAddress != null)
            {
                companyAddress = nyCompanyAddress;
            }

            // Both sides go through the same trims and length limits before SaveCompany, so values
            // that differ only by surrounding spaces, or by formatting of CNPJ and zip code, do
            // not count as changes.
            SanitazeMarketplaceConfiguration(marketplaceConfiguration);
            SanitazeCompanyConfiguration(company, companyAddress);

            if (marketplaceConfiguration.ShippingConfigurationList == null)
            {
                // An absent list is saved as empty, and SaveMultiples then deletes every shipping
                // row that its List call returns.
                marketplaceConfiguration.ShippingConfigurationList = new List<MarketplaceConfigurationShipping>();
            }

            // A LastUpdateDate with no value marks a configuration that is not yet stored. Both
            // branches set it to now and clear LastExecuteDate, so every save leaves
            // LastExecuteDate empty.
            if (!marketplaceConfiguration.LastUpdateDate.HasValue)
            {
                marketplaceConfiguration.LastUpdateDate = System.DateTime.Now;
                marketplaceConfiguration.LastExecuteDate = null;
                new MarketplaceConfigurationDataAccess(installAttributes, logger).Insert(marketplaceConfiguration);
            }
            else
            {
                marketplaceConfiguration.LastUpdateDate = System.DateTime.Now;
                marketplaceConfiguration.LastExecuteDate = null;
                new MarketplaceConfigurationDataAccess(installAttributes, logger).Update(marketplaceConfiguration);
            }
            // Runs after the configuration itself is written, using the sanitized values, and only
            // updates the company records, never inserts them.
            SaveCompany(company, companyAddress, marketplaceConfiguration);
            new MarketplaceConfigurationShippingBusiness(installAttributes, logger).SaveMultiples(marketplaceConfiguration.ShippingConfigurationList);
            // With false the caller gets its own sanitized object back, and its ErrorList and
            // IsValid are not recomputed.
            if (isGetReturn)
            {
                marketplaceConfiguration = Get();
            }
            return marketplaceConfiguration;
        }

        #region Métodos Privados
        /// <summary>
        /// Adds one Portuguese message per failed rule, in a fixed order. CNPJ and both e-mails are
        /// checked for format only when filled, so each field yields at most one message.
        /// AddressComplement is required here, while AddressCountry is not checked.
        /// </summary>
        private List<string> GetErrorListMarketplaceConfiguration(MarketplaceConfiguration marketplaceConfiguration)
        {
            List<string> items = new List<string>();
            // Empresa 
            if (string.IsNullOrEmpty(marketplaceConfiguration.OfficialName))
            {
                items.Add("Razão social não preenchida");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.Cnpj))
            {
                items.Add("CNPJ não preenchido");
            }
            else
            {
                if (!Validation.IsCnpj(marketplaceConfiguration.Cnpj))
                {
                    items.Add("CNPJ inválido");
                }
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.Ie))
            {
                items.Add("I.E não preenchido");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.ContactEmail))
            {
                items.Add("E-mail não preenchido");
            }
            else
            {
                if (!Validation.IsValidEmail(marketplaceConfiguration.ContactEmail))
                {
                    items.Add("E-mail inválido");
                }
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressStreet))
            {
                items.Add("Endereço não preenchido");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressNumber))
            {
                items.Add("Número do endereço não preenchido");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressComplement))
            {
                items.Add("Complemento do endereço não preenchido");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressZipcode))
            {
                items.Add("CEP não preenchido");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressCity))
            {
                items.Add("Cidade não preenchida");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressState))
            {
                items.Add("Estado não preenchido");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressQuarter))
            {
                items.Add("Bairro não preenchido");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.ContactPhone))
            {
                items.Add("Telefone não preenchido");
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.NotificationEmail))
            {
                items.Add("E-mail para notificação não preenchido");
            }
            else
            {
                if (!Validation.IsValidEmail(marketplaceConfiguration.NotificationEmail))
                {
                    items.Add("E-mail para notificação inválido");
                }
            }
            return items;
        }
        private void SaveCompany(CompanyConfiguration company, CompanyAddress companyAddress, MarketplaceConfiguration marketplaceConfiguration)
        {
            // string.Equals compares the values, so a null Cnpj, OfficialName or Ie on the company
            // counts as a difference when the marketplace value is set.
            bool isSaveCompanyConfiguration = (company != null && marketplaceConfiguration != null && (!string.Equals(company.Cnpj, marketplaceConfiguration.Cnpj) || !string.Equals(company.OfficialName, marketplaceConfiguration.OfficialName) || !string.Equals(company.Ie, marketplaceConfiguration.Ie)));
            // An address field counts as changed only when it has a value that differs from the
            // marketplace one, because a null field makes ?.Equals give null and null == false is
            // false. A stored ZipCode of null against "01234567" triggers nothing, while
            // "01234000" against "01234567" does. The comparison is case-sensitive.
            bool isSaveCompanyAddressConfiguration =
                (companyAddress == null ||
                 marketplaceConfiguration != null &&
                 (companyAddress.ZipCode?.Equals(marketplaceConfiguration.AddressZipcode) == false ||
                  companyAddress.StreetName?.Equals(marketplaceConfiguration.AddressStreet) == false ||
                  companyAddress.StreetNumber?.Equals(marketplaceConfiguration.AddressNumber) == false ||
                  companyAddress.AddressComplement?.Equals(marketplaceConfiguration.AddressComplement) == false ||
                  companyAddress.Quarter?.Equals(marketplaceConfiguration.AddressQuarter) == false ||
                  companyAddress.City?.Equals(marketplaceConfiguration.AddressCity) == false ||
                  companyAddress.StateUF?.Equals(marketplaceConfiguration.AddressState) == false ||
                  companyAddress.Country?.Equals(marketplaceConfiguration.AddressCountry) == false));

            if (isSaveCompanyConfiguration)
            {
                ApplyCompany(ref company, marketplaceConfiguration);
                new CompanyConfigurationDataAccess(installAttributes, logger).Update(company);
            }

            if (isSaveCompanyAddressConfiguration)
            {
                ApplyCompanyAddress(ref companyAddress, marketplaceConfiguration);
                // Every address written here gets AddressTypeID 1, whatever it held before.
                companyAddress.AddressTypeID = 1;
                new CompanyAddressDataAccess(installAttributes, logger).Update(companyAddress);
            }
        }

        /// <summary>
        /// Fills each empty marketplace field from the company configuration or address and saves
        /// the result when ValidUtils.IsNullOrEmpty flagged the listed fields. Both company records
        /// are read without null checks, so both must exist for this method to finish.
        /// </summary>
        private void GetDefaultMarketplace(ref MarketplaceConfiguration marketplaceConfiguration)
        {
            CompanyConfiguration company = new CompanyConfigurationDataAccess(installAttributes, logger).Get();
            CompanyAddress companyAddress = new CompanyAddressDataAccess(installAttributes, logger).Get(null, true, false, false);
            // Evaluated before any field is filled, so it reflects the stored values; Ie and
            // AddressComplement are filled below but are not part of this check.
            bool isSave = ValidUtils.IsNullOrEmpty(
                marketplaceConfiguration.OfficialName, marketplaceConfiguration.Cnpj, marketplaceConfiguration.AddressStreet,
                marketplaceConfiguration.AddressZipcode, marketplaceConfiguration.ContactPhone, marketplaceConfiguration.ContactEmail, marketplaceConfiguration.NotificationEmail,
                marketplaceConfiguration.AddressCity, marketplaceConfiguration.AddressCountry, marketplaceConfiguration.AddressNumber
                , marketplaceConfiguration.AddressQuarter, marketplaceConfiguration.AddressState);
            if (string.IsNullOrEmpty(marketplaceConfiguration.OfficialName))
            {
                marketplaceConfiguration.OfficialName = company.OfficialName;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.Cnpj))
            {
                // A CNPJ taken from the company is kept as digits only and also switches
                // ConfigurationActive off, so a configuration completed this way is left inactive.
                marketplaceConfiguration.Cnpj = Text.GetNumericCharacters(company.Cnpj);
                marketplaceConfiguration.ConfigurationActive = false;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.Ie))
            {
                marketplaceConfiguration.Ie = company.Ie;
            }

            if (string.IsNullOrEmpty(marketplaceConfiguration.ContactPhone))
            {
                marketplaceConfiguration.ContactPhone = company.Phone;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.ContactEmail))
            {
                marketplaceConfiguration.ContactEmail = company.Email;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.NotificationEmail))
            {
                // Both e-mail fields fall back to the same company e-mail.
                marketplaceConfiguration.NotificationEmail = company.Email;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressCity))
            {
                marketplaceConfiguration.AddressCity = companyAddress.City;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressComplement))
            {
                marketplaceConfiguration.AddressComplement = companyAddress.AddressComplement;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressCountry))
            {
                marketplaceConfiguration.AddressCountry = companyAddress.Country;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressNumber))
            {
                marketplaceConfiguration.AddressNumber = companyAddress.StreetNumber;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressQuarter))
            {
                marketplaceConfiguration.AddressQuarter = companyAddress.Quarter;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressState))
            {
                marketplaceConfiguration.AddressState = companyAddress.StateUF;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressStreet))
            {
                marketplaceConfiguration.AddressStreet = companyAddress.StreetName;
            }
            if (string.IsNullOrEmpty(marketplaceConfiguration.AddressZipcode))
            {
                marketplaceConfiguration.AddressZipcode = companyAddress.ZipCode;
            }
            if (isSave)
            {
                // isGetReturn false keeps Save from calling Get, which would run this method again
                // and could keep Get and Save calling each other.
                Save(marketplaceConfiguration, false);
            }
        }

        private void SanitazeMarketplaceConfiguration
            (MarketplaceConfiguration marketplaceConfiguration)
        {
            if (marketplaceConfiguration.OfficialName != null)
            {
                marketplaceConfiguration.OfficialName = Text.MaxLength(marketplaceConfiguration.OfficialName.Trim(), 250);
            }
            if (marketplaceConfiguration.Cnpj != null)
            {
                marketplaceConfiguration.Cnpj = Text.GetNumericCharacters(marketplaceConfiguration.Cnpj);
            }
            if (marketplaceConfiguration.Ie != null)
            {
                marketplaceConfiguration.Ie = Text.MaxLength(marketplaceConfiguration.Ie.Trim(), 20);
            }
            if (marketplaceConfiguration.ContactEmail != null)
            {
                marketplaceConfiguration.ContactEmail = Text.MaxLength(marketplaceConfiguration.ContactEmail.Trim().Replace(" ", ""), 250);
            }
            if (marketplaceConfiguration.AddressStreet != null)
            {
                marketplaceConfiguration.AddressStreet = Text.MaxLength(marketplaceConfiguration.AddressStreet.Trim(), 200);
            }
            if (marketplaceConfiguration.AddressNumber != null)
            {
                marketplaceConfiguration.AddressNumber = Text.MaxLength(marketplaceConfiguration.AddressNumber.Trim(), 50);
            }
            if (marketplaceConfiguration.AddressComplement != null)
            {
                marketplaceConfiguration.AddressComplement = Text.MaxLength(marketplaceConfiguration.AddressComplement.Trim(), 200);
            }
            if (marketplaceConfiguration.AddressZipcode != null)
            {
                // Trimmed, stripped to digits and cut to 8 characters, like the company zip code,
                // so "01234-567" becomes "01234567".
                marketplaceConfiguration.AddressZipcode = Text.MaxLength(Text.GetNumericCharacters(marketplaceConfiguration.AddressZipcode.Trim()), 8);
            }
            if (marketplaceConfiguration.AddressCity != null)
            {
                marketplaceConfiguration.AddressCity = Text.MaxLength(marketplaceConfiguration.AddressCity.Trim(), 100);
            }
            if (marketplaceConfiguration.AddressState != null)
            {
                marketplaceConfiguration.AddressState = Text.MaxLength(marketplaceConfiguration.AddressState.Trim(), 2);
            }
            if (marketplaceConfiguration.AddressCountry != null)
            {
                marketplaceConfiguration.AddressCountry = Text.MaxLength(marketplaceConfiguration.AddressCountry.Trim(), 50);
            }
            if (marketplaceConfiguration.AddressQuarter != null)
            {
                marketplaceConfiguration.AddressQuarter = Text.MaxLength(marketplaceConfiguration.AddressQuarter.Trim(), 200);
            }
            if (marketplaceConfiguration.ContactPhone != null)
            {
                marketplaceConfiguration.ContactPhone = Text.MaxLength(marketplaceConfiguration.ContactPhone.Trim(), 100);
            }
            if (marketplaceConfiguration.NotificationEmail != null)
            {
                marketplaceConfiguration.NotificationEmail = Text.MaxLength(marketplaceConfiguration.NotificationEmail.Trim(), 200);
            }
        }
        /// <summary>
        /// Applies the same rules and limits as SanitazeMarketplaceConfiguration to the fields that
        /// SaveCompany compares, so both sides are compared in the same form. Both arguments must
        /// be non-null.
        /// </summary>
        private void SanitazeCompanyConfiguration(CompanyConfiguration company, CompanyAddress companyAddress)
        {
            if (company.OfficialName != null)
            {
                company.OfficialName = Text.MaxLength(company.OfficialName.Trim(), 250);
            }
            if (company.Cnpj != null)
            {
                company.Cnpj = Text.GetNumericCharacters(company.Cnpj);
            }
            if (company.Ie != null)
            {
                company.Ie = Text.MaxLength(company.Ie.Trim(), 20);
            }

            if (companyAddress.StreetName != null)
            {
                companyAddress.StreetName = Text.MaxLength(companyAddress.StreetName.Trim(), 200);
            }
            if (companyAddress.StreetNumber != null)
            {
                companyAddress.StreetNumber = Text.MaxLength(companyAddress.StreetNumber.Trim(), 50);
            }
            if (companyAddress.AddressComplement != null)
            {
                companyAddress.AddressComplement = Text.MaxLength(companyAddress.AddressComplement.Trim(), 200);
            }
            if (companyAddress.ZipCode != null)
            {
                companyAddress.ZipCode = Text.MaxLength(Text.GetNumericCharacters(companyAddress.ZipCode.Trim()), 8);
            }
            if (companyAddress.City != null)
            {
                companyAddress.City = Text.MaxLength(companyAddress.City.Trim(), 100);
            }
            if (companyAddress.StateUF != null)
            {
                companyAddress.StateUF = Text.MaxLength(companyAddress.StateUF.Trim(), 2);
            }
            if (companyAddress.Country != null)
            {
                companyAddress.Country = Text.MaxLength(companyAddress.Country.Trim(), 50);
            }
            if (companyAddress.Quarter != null)
            {
                companyAddress.Quarter = Text.MaxLength(companyAddress.Quarter.Trim(), 200);
            }
        }
        /// <summary>
        /// Copies CNPJ, official name and I.E. onto the loaded company object, which SaveCompany
        /// then passes to Update.
        /// </summary>
        private void ApplyCompany(ref CompanyConfiguration company, MarketplaceConfiguration marketplaceConfiguration)
        {
            company.Cnpj = marketplaceConfiguration.Cnpj;
            company.OfficialName = marketplaceConfiguration.OfficialName;
            company.Ie = marketplaceConfiguration.Ie;
        }
        /// <summary>
        /// Copies all eight address fields, so an update rewrites every one of them, including
        /// those that were already equal.
        /// </summary>
        private void ApplyCompanyAddress(ref CompanyAddress companyAddress, MarketplaceConfiguration marketplaceConfiguration)
        {
            companyAddress.ZipCode = marketplaceConfiguration.AddressZipcode;
            companyAddress.StreetName = marketplaceConfiguration.AddressStreet;
            companyAddress.StreetNumber = marketplaceConfiguration.AddressNumber;
            companyAddress.AddressComplement = marketplaceConfiguration.AddressComplement;
            companyAddress.Quarter = marketplaceConfiguration.AddressQuarter;
            companyAddress.City = marketplaceConfiguration.AddressCity;
            companyAddress.StateUF = marketplaceConfiguration.AddressState;
            companyAddress.Country = marketplaceConfiguration.AddressCountry;
        }
        #endregion Métodos Privados


        #endregion
    }
}
