/*
 * Reads and writes the company's fiscal settings for the current install through stored
 * procedures, always keyed by the install's client id. Every read goes through the same
 * configuration procedure, each mapped onto a different model (general, desktop, NFC-e, NF-e,
 * CT-e, CF-e, NFS-e). `GetFiscalConfiguration` maps one result onto all of those models at once.
 * Most updates send a subset of columns to one shared update procedure. The NFC-e, NF-e and CT-e
 * updates also rebuild the shared authorized-download list by deleting it and inserting the
 * caller's entries. NFS-e settings are saved through a separate procedure, with their activities
 * sent as a table-valued parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.DataAccess.Location;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Configuration
{
    using Fiscal = RalsaZo.Models.Fiscal.Fiscal;

    /// <summary>
    /// Holds no state besides the install attributes and logger, so each call is an independent
    /// round trip to the database.
    /// </summary>
    public class FiscalDataAccess
    {
        /// <summary>
        /// Supplies the ClientId sent as "installID" (or "InstallID") on every procedure call,
        /// which limits all reads and writes to one install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed unchanged to every Database call and to the other data access classes this class
        /// creates.
        /// </summary>
        private readonly ILogger logger;

        public FiscalDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the general fiscal settings. The procedure is read as two result sets: the first
        /// gives the settings row, the second gives NFS-e activity rows.
        /// </summary>
        public Fiscal Get()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            var result = Database.QueryMultiple<Fiscal, FiscalNfseActivity>("CompanyFiscalConfigurationGet", parameters, logger);
            // Takes the first row of the first result set; extra rows are ignored, and no rows
            // yields null.
            var fiscal = result.Result1.FirstOrDefault();

            // Activities are attached only when the second set has at least one row; otherwise
            // NFseActivities keeps whatever value the Fiscal instance already had.
            if (result.Result2 != null && result.Result2.Count > 0)
            {
                fiscal.NFseActivities = result.Result2.ToList();
            }

            return fiscal;
        }

        /// <summary>
        /// Atualiza as configurações fiscais
        /// </summary>
        public void Update(Fiscal config)
        {
            DateTime defaultData = DateTime.MinValue;

            // A null HostedCertificateDate turns into an empty string, which does not parse, so
            // the branch is skipped and the value stays null. A date parses and enters the
            // branch, where only the minimum value is cleared to null.
            if (DateTime.TryParse(config.HostedCertificateDate.ToString(), out defaultData))
            {
                if (config.HostedCertificateDate <= DateTime.MinValue)
                    config.HostedCertificateDate = null;
            }

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("taxRegimeID", config.TaxRegimeID);
            parameters.Add("crtID", config.CrtID);
            parameters.Add("useHostedCertificate", config.UseHostedCertificate);
            parameters.Add("hostedCertificateFile", config.HostedCertificateFile);
            parameters.Add("hostedCertificatePassword", config.HostedCertificatePassword);
            parameters.Add("hostedCertificateDaysToExpire", config.HostedCertificateDaysToExpire);
            parameters.Add("HostedCertificateDate", config.HostedCertificateDate);
            parameters.Add("sendInvoiceEmail", config.SendInvoiceEmail);
            // The recipient address is stored only when invoice email is enabled. For example,
            // SendInvoiceEmail false with an address filled in still sends null.
            parameters.Add("fiscalRecipientEmail", config.SendInvoiceEmail ? config.FiscalRecipientEmail : null);
            parameters.Add("isCnpjActive", config.IsCnpjActive);

            // Shares this update procedure with every other Update method here, each passing a
            // different set of named parameters.
            Database.Execute("CompanyFiscalConfigurationUpdate", parameters, logger);
        }

        /// <summary>
        /// Sends only the install id and the five hosted-certificate fields to the shared update
        /// procedure. No date normalization is done here, unlike in Update, so the date is passed
        /// exactly as the caller set it.
        /// </summary>
        public void UpdateHostedCertificate(Fiscal config)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("useHostedCertificate", config.UseHostedCertificate);
            parameters.Add("hostedCertificateFile", config.HostedCertificateFile);
            parameters.Add("hostedCertificatePassword", config.HostedCertificatePassword);
            parameters.Add("hostedCertificateDaysToExpire", config.HostedCertificateDaysToExpire);
            parameters.Add("HostedCertificateDate", config.HostedCertificateDate);

            Database.Execute("CompanyFiscalConfigurationUpdate", parameters, logger);
        }

        /// <summary>
        /// Retorna as configurações fiscais para emissão em Desktop
        /// </summary>
        public FiscalDesktop GetDesktop()
        {
            // Maps the same configuration procedure onto the desktop model. This returns null when
            // the procedure yields no row.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            return Database.QuerySingleOrDefault<FiscalDesktop>("CompanyFiscalConfigurationGet", parameters, logger);
        }

        /// <summary>
        /// Atualiza as configurações fiscais para emissão em Desktop
        /// </summary>
        public void UpdateDesktop(FiscalDesktop config)
        {
            // Sends only the desktop client server IP and port along with the install id.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("desktopClientServerIP", config.DesktopClientServerIP);
            parameters.Add("desktopClientServerPort", config.DesktopClientServerPort);


            Database.Execute("CompanyFiscalConfigurationUpdate", parameters, logger);
        }

        /// <summary>
        /// Retorna as configurações fiscais para emissão de NFCe
        /// </summary>
        public FiscalNfce GetNfce()
        {
            // Reads the NFC-e settings row, then fills AuthorizedDownloadList with a second query.
            // The list comes from the same table that the NF-e and CT-e reads use.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            var result = Database.QuerySingleOrDefault<FiscalNfce>("CompanyFiscalConfigurationGet", parameters, logger);
            result.AuthorizedDownloadList = GetInvoiceDownloadAllowed();

            return result;
        }

        /// <summary>
        /// Atualiza as configurações fiscais para emissão de NFCe
        /// </summary>
        public void UpdateNfce(FiscalNfce config)
        {

            // Production and homologation values are sent side by side, so one call writes both
            // environments' NFC-e settings together with crtID.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("crtID", config.CrtID);
            parameters.Add("useNfce", config.UseNfce);
            parameters.Add("nfceProvider", config.NfceProvider);
            parameters.Add("nfceInvoiceNumber", config.NfceInvoiceNumber);
            parameters.Add("nfceInvoiceSerie", config.NfceInvoiceSerie);
            parameters.Add("nfceDefaultCfopID", config.NfceDefaultCfopID);
            parameters.Add("nfceDefaultObservation", config.NfceDefaultObservation);
            parameters.Add("nfceQrCodeID", config.NfceQrCodeID);
            parameters.Add("nfceQrCodeCSC", config.NfceQrCodeCSC);
            parameters.Add("nfcePrintFormat", config.NfcePrintFormat);
            parameters.Add("isHomologIssueNfce", config.IsHomologIssueNfce);
            parameters.Add("nfceProviderHomolog", config.NfceProviderHomolog);
            parameters.Add("nfceInvoiceNumberHomolog", config.NfceInvoiceNumberHomolog);
            parameters.Add("nfceInvoiceSerieHomolog", config.NfceInvoiceSerieHomolog);
            parameters.Add("nfceDefaultCfopIDHomolog", config.NfceDefaultCfopIDHomolog);
            parameters.Add("nfceDefaultObservationHomolog", config.NfceDefaultObservationHomolog);
            parameters.Add("nfceQrCodeIDHomolog", config.NfceQrCodeIDHomolog);
            parameters.Add("nfceQrCodeCSCHomolog", config.NfceQrCodeCSCHomolog);
            parameters.Add("nfcePrintFormatHomolog", config.NfcePrintFormatHomolog);
            Database.Execute("CompanyFiscalConfigurationUpdate", parameters, logger);

   
            // Deletes every authorized-download entry for the install before inserting the
            // submitted ones, so the stored list ends up equal to the caller's list. The delete
            // runs after the settings update and before any insert, each as its own Execute call.
            var parametersDeletePrev = new DynamicParameters();
            parametersDeletePrev.Add("installID", installAttributes.ClientId);
            Database.Execute("InvoiceDownloadAllowedDelete", parametersDeletePrev, logger);

            // A null list and an empty list behave the same. In both cases the delete has already
            // run, so the install ends with no authorized-download entries.
            if (config.AuthorizedDownloadList != null)
            {
                foreach (var item in config.AuthorizedDownloadList)
                {
                    var parametersAllowed = new DynamicParameters();
                    parametersAllowed.Add("InstallID", installAttributes.ClientId);
                    parametersAllowed.Add("DocumentAllowed", item.DocumentAllowed);
                    // Inserts one row per item in list order; nothing here removes duplicates.
                    Database.Execute("InvoiceDownloadAllowedInsert", parametersAllowed, logger);
                }
            }
           

        }

        /// <summary>
        /// Retorna as configurações fiscais para emissão de NFe
        /// </summary>
        public FiscalNfe GetNfe()
        {
            // Same pattern as GetNfce: the settings row is mapped to FiscalNfe, then the shared
            // authorized-download list is attached.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            var result = Database.QuerySingleOrDefault<FiscalNfe>("CompanyFiscalConfigurationGet", parameters, logger);
            result.AuthorizedDownloadList = GetInvoiceDownloadAllowed();

            return result;
        }

        /// <summary>
        /// Atualiza as configurações fiscais para emissão de NFe
        /// </summary>
        public void UpdateNfe(FiscalNfe config)
        {
            // Reads the stored NF-e settings first, because the stored HasNfeEmission flag decides
            // whether the caller's UseNfe value can be kept.
            var nfeConfig = GetNfe();

            // When emission is already recorded, UseNfe is forced to true. For example, a caller
            // sending UseNfe false for an install with HasNfeEmission true still stores true. The
            // caller's config object is changed in place.
            if (nfeConfig.HasNfeEmission)
            {
                config.UseNfe = true;
            }
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("crtID", config.CrtID);
            parameters.Add("useNfe", config.UseNfe);
            parameters.Add("nfeProvider", config.NfeProvider);
            parameters.Add("nfeInvoiceNumber", config.NfeInvoiceNumber);
            parameters.Add("nfeInvoiceSerie", config.NfeInvoiceSerie);
            parameters.Add("nfeIEST", config.NfeIEST);
            parameters.Add("nfePrintOrientationID", config.NfePrintOrientationID);
            parameters.Add("NfeDefaultShippingTypeID", config.NfeDefaultShippingTypeID);
            parameters.Add("NfeDefaultAdditionalInformation", config.NfeDefaultAdditionalInformation);
            parameters.Add("NfeDefaultConsumerPresenceCode", config.NfeDefaultConsumerPresenceCode);
            parameters.Add("NfeProviderHomolog", config.NfeProviderHomolog);
            parameters.Add("NfeInvoiceNumberHomolog", config.NfeInvoiceNumberHomolog);
            parameters.Add("NfeInvoiceSerieHomolog", config.NfeInvoiceSerieHomolog);
            parameters.Add("NfeDefaultShippingTypeIDHomolog", config.NfeDefaultShippingTypeIDHomolog);
            parameters.Add("NfeDefaultConsumerPresenceCodeHomolog", config.NfeDefaultConsumerPresenceCodeHomolog);
            parameters.Add("NfePrintOrientationIDHomolog", config.NfePrintOrientationIDHomolog);
            parameters.Add("NfeIESTHomolog", config.NfeIESTHomolog);
            parameters.Add("NfeDefaultAdditionalInformationHomolog", config.NfeDefaultAdditionalInformationHomolog);
            // IsHomologIssue is the NF-e homologation switch; NFC-e and CT-e send
            // IsHomologIssueNfce and IsHomologIssueCte instead.
            parameters.Add("IsHomologIssue", config.IsHomologIssue);
            Database.Execute("CompanyFiscalConfigurationUpdate", parameters, logger);


            // Rebuilds the same authorized-download list that UpdateNfce and UpdateCte rebuild.
            // Saving any one of those three screens replaces the entries the others show.
            var parametersDeletePrev = new DynamicParameters();
            parametersDeletePrev.Add("installID", installAttributes.ClientId);
            Database.Execute("InvoiceDownloadAllowedDelete", parametersDeletePrev, logger);

            if (config.AuthorizedDownloadList != null)
            {
                foreach (var item in config.AuthorizedDownloadList)
                {
                    var parametersAllowed = new DynamicParameters();
                    parametersAllowed.Add("InstallID", installAttributes.ClientId);
                    parametersAllowed.Add("DocumentAllowed", item.DocumentAllowed);
                    Database.Execute("InvoiceDownloadAllowedInsert", parametersAllowed, logger);
                }
            }

        }

        /// <summary>
        /// Retorna as configurações fiscais para emissão de CTe
        /// </summary>
        public FiscalCte GetCte()
        {
            // Reads the CT-e settings row and attaches the shared authorized-download list, the
            // same way as the NFC-e and NF-e reads.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            var result = Database.QuerySingleOrDefault<FiscalCte>("CompanyFiscalConfigurationGet", parameters, logger);
            result.AuthorizedDownloadList = GetInvoiceDownloadAllowed();

            return result;
        }

        /// <summary>
        /// Atualiza as configurações fiscais para emissão de CTe
        /// </summary>
        public void UpdateCte(FiscalCte config)
        {
            // Writes CT-e production and homologation settings, plus crtID, in one update call.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("crtID", config.CrtID);
            parameters.Add("useCte", config.UseCte);
            parameters.Add("cteProvider", config.CteProvider);
            parameters.Add("cteInvoiceNumber", config.CteInvoiceNumber);
            parameters.Add("cteInvoiceSerie", config.CteInvoiceSerie);
            parameters.Add("cteIEST", config.CteIEST);
            parameters.Add("ctePrintOrientationID", config.CtePrintOrientationID);
            parameters.Add("cteDefaultAdditionalInformation", config.CteDefaultAdditionalInformation);
            parameters.Add("cteProviderHomolog", config.CteProviderHomolog);
            parameters.Add("cteInvoiceNumberHomolog", config.CteInvoiceNumberHomolog);
            parameters.Add("cteInvoiceSerieHomolog", config.CteInvoiceSerieHomolog);
            parameters.Add("ctePrintOrientationIDHomolog", config.CtePrintOrientationIDHomolog);
            parameters.Add("cteIESTHomolog", config.CteIESTHomolog);
            parameters.Add("cteDefaultAdditionalInformationHomolog", config.CteDefaultAdditionalInformationHomolog);
            parameters.Add("IsHomologIssueCte", config.IsHomologIssueCte);

            Database.Execute("CompanyFiscalConfigurationUpdate", parameters, logger);



            // Same delete-then-insert replacement as in UpdateNfce and UpdateNfe, applied to the
            // list shared by all three.
            var parametersDeletePrev = new DynamicParameters();
            parametersDeletePrev.Add("installID", installAttributes.ClientId);
            Database.Execute("InvoiceDownloadAllowedDelete", parametersDeletePrev, logger);

            if (config.AuthorizedDownloadList != null)
            {
                foreach (var item in config.AuthorizedDownloadList)
                {
                    var parametersAllowed = new DynamicParameters();
                    parametersAllowed.Add("InstallID", installAttributes.ClientId);
                    parametersAllowed.Add("DocumentAllowed", item.DocumentAllowed);
                    Database.Execute("InvoiceDownloadAllowedInsert", parametersAllowed, logger);
                }
            }

        }

        /// <summary>
        /// Retorna as configurações fiscais para emissão de CFe
        /// </summary>
        public FiscalCfe GetCfe()
        {
            // Returns the CF-e view of the configuration row directly. There is no download list,
            // so this is a single query.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.QuerySingleOrDefault<FiscalCfe>("CompanyFiscalConfigurationGet", parameters, logger);
        }

        /// <summary>
        /// Atualiza as configurações fiscais para emissão de CFe
        /// </summary>
        public void UpdateCfe(FiscalCfe config)
        {
            // Sends the CF-e device and default values with crtID; no authorized-download list is
            // involved.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("crtID", config.CrtID);
            parameters.Add("useCfe", config.UseCfe);
            parameters.Add("cfeModel", config.CfeModel);
            parameters.Add("cfeBrand", config.CfeBrand);
            parameters.Add("cfeDefaultCfopID", config.CfeDefaultCfopID);
            parameters.Add("cfeActivationCode", config.CfeActivationCode);
            parameters.Add("cfeSerialNumber", config.CfeSerialNumber);
            parameters.Add("cfeSignature", config.CfeSignature);
            parameters.Add("cfeDefaultObservation", config.CfeDefaultObservation);

            Database.Execute("CompanyFiscalConfigurationUpdate", parameters, logger);
        }

        /// <summary>
        /// Retorna a configuração fiscal da empresa.
        /// </summary>
        public FiscalConfiguration GetFiscalConfiguration()
        {
            // Builds every fiscal view from a single execution of the configuration procedure
            // instead of one query per model.
            var fiscalConfiguration = new FiscalConfiguration();
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            var reader = Database.ExecuteReader("CompanyFiscalConfigurationGet", parameters, logger);

            // The reader is loaded into a DataTable because a data reader can be consumed only
            // once. The buffered table can then hand out a fresh reader for each of the seven
            // mappings below.
            DataTable dt = new DataTable();
            dt.Load(reader);

            // Each Parse call gets its own reader from the table and keeps only the first row. An
            // empty result leaves all seven properties null.
            fiscalConfiguration.Fiscal = Dapper.SqlMapper.Parse<Fiscal>(dt.CreateDataReader()).FirstOrDefault();
            fiscalConfiguration.FiscalDesktop = Dapper.SqlMapper.Parse<FiscalDesktop>(dt.CreateDataReader()).FirstOrDefault();
            fiscalConfiguration.FiscalNfce = Dapper.SqlMapper.Parse<FiscalNfce>(dt.CreateDataReader()).FirstOrDefault();
            fiscalConfiguration.FiscalNfe = Dapper.SqlMapper.Parse<FiscalNfe>(dt.CreateDataReader()).FirstOrDefault();
            fiscalConfiguration.FiscalNfse = Dapper.SqlMapper.Parse<FiscalNfse>(dt.CreateDataReader()).FirstOrDefault();
            fiscalConfiguration.FiscalCfe = Dapper.SqlMapper.Parse<FiscalCfe>(dt.CreateDataReader()).FirstOrDefault();
            fiscalConfiguration.FiscalCte = Dapper.SqlMapper.Parse<FiscalCte>(dt.CreateDataReader()).FirstOrDefault();

            // Loads the full company record only to check its billing address for the NFS-e rule
            // below.
            Company company = new CompanyDataAccess(installAttributes, logger).GetFull();

            // Retorna configurações de NFS-e
            if ((fiscalConfiguration.FiscalNfse != null && fiscalConfiguration.FiscalNfse.UseNfse) ||
                (company.BillingAddress != null && company.BillingAddress.StateIbgeCode == 53))
            {
                // Replaces the flat NFS-e mapping with GetNfseConfig's result, which also carries
                // the activity list and the resolved city. It runs when NFS-e is enabled or when
                // the billing address state IBGE code equals 53.
                fiscalConfiguration.FiscalNfse = GetNfseConfig();
            }


            return fiscalConfiguration;
        }

        /// <summary>
        /// Returns the authorized-download entries for the install. The three Get methods that
        /// expose AuthorizedDownloadList all call this.
        /// </summary>
        public List<FiscalInvoiceDownloadAllowed> GetInvoiceDownloadAllowed()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<FiscalInvoiceDownloadAllowed>("InvoiceDownloadAllowedGet", parameters, logger);
        }

        /// <summary>
        /// Retorna as configurações fiscais para emissão de NFS-e
        /// </summary>
        public FiscalNfse GetNfseConfig()
        {
            // Reads the configuration procedure as two result sets, the NFS-e settings row and its
            // activities, then adds the city from the company address.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            var result = Database.QueryMultiple<FiscalNfse, FiscalNfseActivity>("CompanyFiscalConfigurationGet", parameters, logger);

            // Takes the first settings row; any extra rows are ignored.
            var fiscalNfse = result.Result1.FirstOrDefault();
            // Unlike Get, this always assigns the activity list, so an empty second result set
            // gives an empty list rather than the previous value.
            fiscalNfse.Activities = result.Result2.ToList();
            // Fetches the company address with these fixed arguments; its CityIbgeCode drives the
            // city lookup below.
            var addres = new CompanyAddressDataAccess(installAttributes, logger).Get(null, true, false, false);

            // The city is looked up only for a positive IBGE code; otherwise City is left as the
            // mapping produced it.
            if (addres != null && addres.CityIbgeCode > 0)
            {
                fiscalNfse.City = new LocationDataAccess(installAttributes, logger).CityGet(null, addres.CityIbgeCode);
            }

            return fiscalNfse;
        }

        /// <summary>
        /// Atualiza as configurações fiscais para emissão de NFS-e
        /// </summary>
        public void SaveNfseConfig(FiscalNfse config)
        {
            // Builds the activity table first so it can be attached as the last parameter.
            // Settings go to ConfigSaveNfse rather than the shared update procedure.
            var nfseActivityTableValueParameter = CreateNfseActivityListParameter(config.Activities);
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("useNfse", config.UseNfse);
            parameters.Add("nfseInvoiceNumber", config.NfseInvoiceNumber);
            parameters.Add("nfseInvoiceSerie", config.NfseInvoiceSerie);
            parameters.Add("nfsePrintOrientationID", config.NfsePrintOrientationID);
            parameters.Add("nfsePrintFormat", config.NfsePrintFormat);
            parameters.Add("nfseUser", config.NfseUser);
            parameters.Add("nfsePassword", config.NfsePassword);
            parameters.Add("NfsePrimaryAuthenticationKey", config.NfsePrimaryAuthenticationKey);

            // The federal environment, special tax regime, default observation and incentive tax
            // are added only when they have a value. When left out, they are not sent to the
            // procedure at all, rather than sent as null.
            if (config.NfseFederalEnvironment != null)
                parameters.Add("NfseFederalEnvironment", config.NfseFederalEnvironment);

            if (config.NfseSpecialTaxRegime != null)
                parameters.Add("nfseSpecialTaxRegime", config.NfseSpecialTaxRegime);

            // An empty observation is treated like null and not sent. For example, "" is skipped
            // while " " is sent.
            if (!String.IsNullOrEmpty(config.NfseDefaultObservation))
                parameters.Add("nfseDefaultObservation", config.NfseDefaultObservation);

            if (config.NfseIncentiveTax != null)
                parameters.Add("nfseIncentiveTax", config.NfseIncentiveTax);

            // Passes the activity rows as a table-valued parameter of type
            // dbo.NfseActivityTableType. A null or empty activity list still sends a table, just
            // one with no rows.
            parameters.Add("NfseActivityList", Database.GetTableValueParameter(nfseActivityTableValueParameter, "dbo.NfseActivityTableType"));

            Database.Execute("ConfigSaveNfse", parameters, logger);
        }

        /// <summary>
        /// Returns the NFS-e activities for the install from their own procedure, separate from the
        /// list that GetNfseConfig reads.
        /// </summary>
        public List<FiscalNfseActivity> FiscalNfseActivityList()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<FiscalNfseActivity>("FiscalNfseActivityList", parameters, logger);
        }

        /// <summary>
        /// Converts the activity list into a DataTable whose columns define the rows of the NFS-e
        /// table-valued parameter.
        /// </summary>
        private DataTable CreateNfseActivityListParameter(List<FiscalNfseActivity> Items)
        {
            DataTable result = new DataTable();

            // Columns are added in a fixed order with explicit types. Rows.Add below fills them by
            // position, so any new column needs a matching value in the same place.
            result.Columns.Add("ID", typeof(int));
            result.Columns.Add("ActivityCode", typeof(string));
            result.Columns.Add("TaxCode", typeof(string));
            result.Columns.Add("Cnae", typeof(string));
            result.Columns.Add("IsMainActivity", typeof(bool));
            result.Columns.Add("Aliquote", typeof(decimal));


            // A null or empty list skips the loop and returns the table with its columns but no
            // rows.
            if (Items != null && Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    // Values are given in the same order as the columns; ID, ActivityCode,
                    // TaxCode, Cnae, IsMainActivity, then Aliquote.
                    result.Rows.Add(item.ID,
                                    item.ActivityCode,
                                    item.TaxCode,
                                    item.Cnae,
                                    item.IsMainActivity,
                                    item.Aliquote);
                }
            }

            return result;
        }

    }
}
