using Dapper;

using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.BoaVista;
using RalsaZo.Utils;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Partners
{
    public class BoaVistaDataAccess
    {
        /// <summary>
        /// Installation details.
        /// </summary>
        private readonly InstallAttributes installAttributes;

        /// <summary>
        /// ERP logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Instantiate the data acesss class.
        /// </summary>
        /// <param name="installAttributes">Installation details.</param>
        /// <param name="logger">ERP logger.</param>
        public BoaVistaDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Get the list of installations that should have Boa Vista's remittance process executed.
        /// </summary>
        /// <returns>List of installations.</returns>
        public List<int> GetInstallList()
        {
            var parameter = new DynamicParameters();

            // Get data from the store procedure.
            return Database.Query<int>("BoaVistaGetInstallList", parameter, logger);
        }

        /// <summary>
        /// Get the installation according to the company's cnpj attached in the file
        /// </summary>
        /// <param name="cnpj"></param>
        /// <returns>Installation ID, if any.</returns>
        public long GetInstallFromFile(string cnpj)
        {
            // Prepare parameters.
            var parameter = new DynamicParameters();
            parameter.Add("cnpj", cnpj);

            // Get data from the store procedure.
            return Database.QuerySingleOrDefault<int>("BoaVistaGetInstallFromCnpj", parameter, logger);
        }

        /// <summary>
        /// Gets a row containing the remittance data.
        /// </summary>
        /// <param name="queryExecutionTimeout">Query execution timeout in seconds. Default is 60 seconds.</param>
        /// <returns>Remittance data.</returns>
        public RemittanceData GetRemittanceData(int queryExecutionTimeout = 60)
        {
            // Prepare paramenters.
            var parameter = new DynamicParameters();
            // The data is scoped to the installation this instance was built for.
            parameter.Add("InstallID", installAttributes.ClientId);

            var response = new RemittanceData();

            // Get data from the store procedure
            ResultMultiple<Header, Cadastro, Contrato, Parcela, ParcelaFutura, Contestacao> results =
                Database.QueryMultiple<Header, Cadastro, Contrato, Parcela, ParcelaFutura, Contestacao>(
                    commandText: "BoaVistaProcessInstallData",
                    parameters: parameter,
                    logger: logger,
                    commandTimeout: queryExecutionTimeout);

            // Return header content.
            response.Header = results.Result1.FirstOrDefault();

            // Return trailler content.
            response.Trailer = new Trailer() {
                CnpjFonte = response.Header.CnpjFonte
            };

            // Return collection of customers and contracts.
            response.Cadastros = new List<Cadastro>();

            // If there is no customer to be processed, return only the header.
            if ((results.Result2?.Count() ?? 0) == 0)
            {
                return response;
            }
            
            // Contracts are materialised once so the child lists set below stay on the same
            // instances that are later attached to customers.
            var contratos = results.Result3.ToList();
            contratos.ForEach(c => {
                c.Parcelas = results.Result4.Where(x => x.NumeroUnico == c.NumeroUnico).ToList();
                c.ParcelasFuturas = results.Result5.Where(x => x.NumeroUnico == c.NumeroUnico).ToList();
                // Without grouping, && binds tighter than ||: this takes type "O" disputes
                // matching the contract's NumeroUnico, plus type "C" disputes matching its
                // Identificacao whatever their NumeroUnico.
                c.Contestacoes = results.Result6.Where(x => x.NumeroUnico == c.NumeroUnico && x.TipoContestacao == "O" || x.Identificacao == c.Identificacao && x.TipoContestacao == "C").ToList();
            });

            // Customer rows repeat per contract, so rows with equal identity, name, address, phone
            // and email merge into one Cadastro. Example: two rows for one customer with
            // NumeroUnico 10 and 11 give one Cadastro holding both contracts.
            results.Result2.ToList().ForEach(c => {
                // All these fields must match to merge; a customer whose address differs between
                // rows stays as two separate entries.
                Cadastro existing = response.Cadastros.FirstOrDefault(x => x.TipoCliente == c.TipoCliente &&
                             x.Identificacao == c.Identificacao &&
                             x.NomeCliente == c.NomeCliente &&
                             x.LogradouroEnderecoCliente == c.LogradouroEnderecoCliente &&
                             x.NumeroEnderecoCliente == c.NumeroEnderecoCliente &&
                             x.ComplementoEnderecoCliente == c.ComplementoEnderecoCliente &&
                             x.BairroEnderecoCliente == c.BairroEnderecoCliente &&
                             x.CEPEnderecoCliente == c.CEPEnderecoCliente &&
                             x.MunicipioEnderecoCliente == c.MunicipioEnderecoCliente &&
                             x.UFEnderecoCliente == c.UFEnderecoCliente &&
                             x.DDDTelefoneCliente == c.DDDTelefoneCliente &&
                             x.NumeroTelefoneCliente == c.NumeroTelefoneCliente &&
                             x.EmailCliente == c.EmailCliente);

                // A merged row adds its contracts to the first matching entry, and its own object
                // is dropped.
                if (existing != null)
                {
                    existing.Contratos.AddRange(contratos.Where(ct => ct.NumeroUnico == c.NumeroUnico).ToList());
                }
                else
                {
                    // Each new entry starts with a fresh list, so contracts from other rows never
                    // leak into it.
                    c.Contratos = new List<Contrato>();
                    c.Contratos.AddRange(contratos.Where(ct => ct.NumeroUnico == c.NumeroUnico).ToList());

                    response.Cadastros.Add(c);
                }
            });

            return response;
        }

        /// <summary>
        /// Persists the file provided by Boa Vista in the database.
        /// </summary>
        /// <param name="fileDate">File date.</param>
        /// <param name="fileName">File name.</param>
        public void RemittanceFileInsert(DateTime fileDate, string fileName)
        {
            // Prepare paramenters.
            var parameter = new DynamicParameters();
            parameter.Add("InstallID", installAttributes.ClientId);
            parameter.Add("FileDate", fileDate);
            parameter.Add("FileName", fileName);

            Database.Execute("BoaVistaRemittanceFileInsert", parameter, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Register a log of the Boa Vista process.
        /// </summary>
        /// <param name="referenceDate">Reference date for the process.</param>
        /// <param name="processInstallDataResult">Internal execution result.</param>
        /// <param name="startedAt">Internal execution start date.</param>
        public void BoaVistaExecutionLogInsert(DateTime referenceDate, ProcessInstallDataResultEnum processInstallDataResult, DateTime startedAt)
        {
            // Prepare paramenters.
            var parameter = new DynamicParameters();
            parameter.Add("InstallID", installAttributes.ClientId);
            parameter.Add("ReferenceDate", referenceDate);
            // The status is stored by enum name, so renaming an enum member changes the stored
            // text.
            parameter.Add("ExecutionStatus", processInstallDataResult.ToString());
            parameter.Add("StartedAt", startedAt);
            // Only Success and SuccessWithoutTransactions count as non-errors; any other enum
            // value is logged with IsError set.
            parameter.Add("IsError", processInstallDataResult != ProcessInstallDataResultEnum.OK && processInstallDataResult != ProcessInstallDataResultEnum.NO_DATA);

            Database.Execute("BoaVistaExecutionLogInsert", parameter, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Gets all the necessary data to do process the data.
        /// </summary>
        /// <returns>The list of tables.</returns>
        public BaseData LoadBaseData()
        {
            var response = new BaseData();

            var parameter = new DynamicParameters();
            parameter.Add("InstallID", installAttributes.ClientId);

            ResultMultiple<CompanyPartnerConfig, PartnerConfig, RemittanceContestation, RemittanceFile> results =
                Database.QueryMultiple<CompanyPartnerConfig, PartnerConfig, RemittanceContestation, RemittanceFile>(
                    commandText: "BoaVistaLoadBaseData",
                    parameters: parameter,
                    logger: logger,
                    commandTimeout: 180);

            // A default Account is used when no company config row exists or its JSON is empty, so
            // callers never get a null Account.
            response.Account = new Account();
            CompanyPartnerConfig companyPartnerConfig = results.Result1.FirstOrDefault();
            if (companyPartnerConfig != null && !string.IsNullOrEmpty(companyPartnerConfig.ConfigJson))
            {
                response.Account = JsonHelper.Deserialize<Account>(companyPartnerConfig.ConfigJson);
            }

            // The second result set (PartnerConfig) is read but not mapped into the response.
            response.Contestations = results.Result3.ToList();
            response.Files = results.Result4.ToList();

            // Each contestation takes its occurrence from Ocurrencies by matching contestation
            // code; with no match, Ocurrency stays null.
            response.Contestations.ForEach(ct =>
            {
                ct.Ocurrency = response.Ocurrencies.FirstOrDefault(x => x.ContestationCode == ct.ContestationCode)?.Ocurrency;
            });

            return response;
        }

        /// <summary>
        /// Obtains a contest from Track&Trace by its identification.
        /// </summary>
        /// <param name="contestationID">Contestation identification.</param>
        /// <returns>Contestation details.</returns>
        public RemittanceContestation RemittanceContestationGet(long contestationID)
        {
            // Prepare paramenters.
            var parameter = new DynamicParameters();
            parameter.Add("InstallID", this.installAttributes.ClientId);
            parameter.Add("ContestationID", contestationID);

            // This passes the command type explicitly, unlike the other calls here that rely on
            // the helper's default.
            return Database.QueryFirstOrDefault<RemittanceContestation>("BoaVistaRemittanceContestationGet", parameter, logger, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Inserts a contest in Track&Trace.
        /// </summary>
        /// <param name="installID">Installation identification.</param>
        /// <param name="contestationID">Unique contestation identification.</param>
        /// <param name="document">Document to be contested.</param>
        /// <param name="invoiceID">Document's invoice number.</param>
        /// <param name="contestationType">Contestation type: O for occurrence and C for contract.</param>
        /// <param name="contestationDate">Contestation date.</param>
        /// <param name="occurrency">Remitance occurrency's code.</param>
        /// <param name="contestationCode">Track&Trace's contest code obtained from Track&Trace's datasbase.</param>
        /// <param name="justification">Contestation's justification.</param>
        public void RemittanceContestationInsert(
            long installID,
            long contestationID, 
            string document, 
            int invoiceID, 
            string contestationType, 
            DateTime contestationDate,
            string occurrency,
            int contestationCode = default(int),
            string justification = null)
        {
            var parameter = new DynamicParameters();
            // This takes the installation as an argument rather than using the one this instance
            // was built with, so disputes can be recorded for another installation.
            parameter.Add("InstallID", installID);
            parameter.Add("ContestationID", contestationID);
            parameter.Add("Document", document);
            parameter.Add("InvoiceID", invoiceID);
            parameter.Add("ContestationType", contestationType);
            parameter.Add("ContestationDate", contestationDate);
            parameter.Add("Occurrency", occurrency);
            parameter.Add("ContestationCode", contestationCode);
            // Justification is only sent when it has text, so the procedure's own default applies
            // for null or empty input.
            if (!string.IsNullOrEmpty(justification))
            {
                parameter.Add("Justification", justification);
            }

            Database.Execute("BoaVistaRemittanceContestationInsert", parameter, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Update a contestation in Track&Trace and returns the updated contestation.
        /// </summary>
        /// <param name="contestation">Contestation to be updated.</param>
        /// <returns>Updated contestation.</returns>
        public RemittanceContestation RemittanceContestationUpdate(RemittanceContestation contestation)
        {
            var parameter = new DynamicParameters();
            parameter.Add("InstallID", this.installAttributes.ClientId);
            parameter.Add("ContestationID", contestation.ContestationID);
            parameter.Add("ContestationCode", contestation.ContestationCode);
            parameter.Add("Justification", contestation.Justification);

            Database.Execute("BoaVistaRemittanceContestationUpdate", parameter, logger, commandTimeout: 180);
            // The row is read back after the update so the caller gets values as stored, including
            // any the procedure sets.
            RemittanceContestation updatedContestation = RemittanceContestationGet(contestation.ContestationID);
            return updatedContestation;
        }

        /// <summary>
        /// Obtains the list of logs to be sent to Boa Vista.
        /// </summary>
        /// <returns>List of tracking logs.</returns>
        public List<TrackingLog> GetTrackingLogList()
        {
            var parameter = new DynamicParameters();

            // Get data from the store procedure.
            return Database.Query<TrackingLog>("BoaVistaTrackingLogList", parameter, logger);
        }

        /// <summary>
        /// Register the tracking log for the Boa Vista process.
        /// </summary>
        /// <param name="trackingLog">Tracking log details.</param>
        public void TrackingLogInsert(TrackingLog trackingLog)
        {
            // Prepare paramenters.
            var parameter = new DynamicParameters();
            parameter.Add("InstallID", installAttributes.ClientId);
            parameter.Add("Cnpj", trackingLog.Cnpj);
            parameter.Add("OfficialName", trackingLog.OfficialName);
            parameter.Add("SourceDevice", trackingLog.SourceDevice);
            parameter.Add("SourceIP", trackingLog.SourceIP);
            parameter.Add("SourceIPLocation", trackingLog.SourceIPLocation);
            parameter.Add("TrackingLogDate", trackingLog.TrackingLogDate);
            parameter.Add("OperationalSystem", trackingLog.OperationalSystem);
            parameter.Add("Log", trackingLog.Log);

            Database.Execute("BoaVistaTrackingLogInsert", parameter, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Updates the tracking log for Boa Vista process.
        /// </summary>
        /// <param name="trackingLogs">Tracking logs to be updated.</param>
        public void TrackingLogUpdate(List<TrackingLog> trackingLogs)
        {
            var ids = string.Empty;
            // Builds a comma-separated list with a trailing comma. Example: installs 5 and 9 give
            // "5,9,"; an empty list gives an empty string. The procedure must accept this format.
            trackingLogs.ForEach(a => { ids += $"{a.InstallID.ToString()},"; });

            // Prepare paramenters.
            var parameter = new DynamicParameters();
            parameter.Add("InstallIDList", ids);

            Database.Execute("BoaVistaTrackingLogUpdate", parameter, logger, commandTimeout: 180);
        }
    }
}
