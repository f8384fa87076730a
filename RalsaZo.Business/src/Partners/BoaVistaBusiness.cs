/*
 * Runs a credit-data integration with a partner over SFTP: it saves and activates the partner
 * configuration, builds and uploads a daily remittance text file for each install, and pulls
 * return files back through Amazon S3 to scan them. The daily run goes in a fixed order: first the
 * tracking log is uploaded, then a remittance file is made per install, then return files are
 * downloaded and parsed, and finally a summary is emailed. One StringBuilder is passed through the
 * return-file steps and collects error and contestation lines that end up in the email. Most steps
 * catch and log their own exceptions, and rethrow only when a throwError flag or an admin call
 * asks for it.
 */
using Dapper;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Library.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.BoaVista;
using RalsaZo.Utils;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ILogger = RalsaZo.Erp.Interfaces.Logging.ILogger;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Each instance is bound to one install through its InstallAttributes, and it reads that
    /// install's partner configuration once, in the constructor.
    /// </summary>
    public class BoaVistaBusiness
    {
        InstallAttributes installAttributes;
        ILogger logger;
        /// <summary>
        /// Snapshot of the saved partner configuration, taken at construction. It is a fresh
        /// default Account when nothing has been saved yet.
        /// </summary>
        Account _account;
        PartnersDataAccess partnersDataAccess;
        PartnersBusiness partnersBusiness;
        BoaVistaDataAccess boavistaDataAccess;
        /// <summary>
        /// Format string for log titles; {0} receives the step-specific text.
        /// </summary>
        string _logMessage = "Integração - Cadastro Positivo Boa Vista - BOAVISTA - {0}";


        /// <summary>
        /// The data-access and partner helpers are built from the same InstallAttributes, so every
        /// query and config read runs against this instance's install.
        /// </summary>
        public BoaVistaBusiness(InstallAttributes installAttributes, ILogger logger) {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this._account = new Account();
            this.partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.boavistaDataAccess = new BoaVistaDataAccess(installAttributes, logger);

            // An empty ConfigJson keeps the default Account, so IsActive reports false until a
            // configuration with IsActive set has been saved.
            CompanyPartnerConfig configGet = this.partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.BoaVista);

            if (!string.IsNullOrEmpty(configGet.ConfigJson)) {
                this._account = JsonHelper.Deserialize<Account>(configGet.ConfigJson);
            }
        }

        /// <summary>
        /// Returns the configuration cached at construction. ConfigSave does not replace it, so a
        /// later save shows up only in a new instance, apart from the deactivation flag that
        /// ConfigSave clears.
        /// </summary>
        public Account AccountGet() {
            return this._account;
        }

        /// <summary>
        /// Saves the partner configuration. Activating it first writes a tracking-log entry built
        /// from the company data and the request metadata. If that entry cannot be written, the
        /// configuration is still saved, but as inactive, and an InvalidOperationException is then
        /// thrown so the caller knows.
        /// </summary>
        public Account ConfigSave(Account boavistaAccount, string sourceIP, string userAgent, bool isMobile, string urlReferer) { 
            // Captured before the try block because the catch below overwrites
            // boavistaAccount.IsActive, and the check after saving must compare against what was
            // requested.
            bool requestedActive = boavistaAccount.IsActive;
            try
            {
                if (boavistaAccount.IsActive)
                {
                    // inserir log de rastreio
                    this.TrackingLogInsert(sourceIP, userAgent, isMobile, urlReferer);
                }
                else
                {
                    // An explicit deactivation also clears the cached flag, so IsActive reports
                    // the switch-off at once.
                    this._account.IsActive = false;
                }
            }
            catch (Exception e) {
                // Any failure in TrackingLogInsert lands here, including invalid-CNPJ and
                // missing-name validation and parse errors. The account is then persisted as
                // inactive.
                boavistaAccount.IsActive = false;
            }

            try {
                // The account is stored as JSON through the same partner-config store the
                // constructor reads from.
                PartnersBusiness partnersBusiness = new PartnersBusiness(this.installAttributes, this.logger);
                partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.BoaVista, JsonHelper.Serialize<Account>(boavistaAccount, true, false, false), null, true);

                // This is true only when activation was requested and the tracking insert just
                // failed. The inactive configuration is already saved, so the exception tells the
                // caller it was switched off.
                if (requestedActive && !boavistaAccount.IsActive)
                {
                    throw new InvalidOperationException("CNPJ inválido. Dados informados divergentes do cadastro. Verifique as configurações da empresa.");
                }

                return boavistaAccount;
            } catch (Exception ex) {
                // The validation exception thrown above also passes through here, so it is logged
                // before it reaches the caller.
                logger.WriteError(ex, String.Format(_logMessage, "Erro ao salvar configurações"), ex.Message, MethodInfo.GetCurrentMethod());
                throw ex;
            }
        }

        /// <summary>
        /// Persists the account JSON like ConfigSave does, but with no tracking log and no
        /// activation check.
        /// </summary>
        void ConfigUpdate(Account boavistaAccount)
        {
            try
            {
                PartnersBusiness partnersBusiness = new PartnersBusiness(this.installAttributes, this.logger);
                partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.BoaVista, JsonHelper.Serialize<Account>(boavistaAccount, true, false, false), null, true);

            }
            catch (Exception ex)
            {
                logger.WriteMessage(String.Format(_logMessage, "Erro ao atualizar configurações"), ex.Message, MethodInfo.GetCurrentMethod());
                throw ex;
            }
        }

        /// <summary>
        /// Reflects the constructor snapshot, or false after ConfigSave has cleared the flag.
        /// </summary>
        public bool IsActive()
        {
            return this._account.IsActive;
        }

        public BaseData LoadBaseData()
        {
            return this.boavistaDataAccess.LoadBaseData();
        }

        /**
        * Processa remessa diaria
        */
        public void ProcessRemittanceInstalls(List<int> installList = null, int queryExecutionTimeout = 60) {
            // A non-null list means an admin triggered the run, and only then does a failure reach
            // the caller.
            bool isCalledFromAdmin = installList != null;

            try
            {
                // este é o dia em que está sendo processado a remessa
                // a resposta do banco guarda o dia anterior
                DateTime remittanceDate = DateTime.Now;

                // The tracking-log file is uploaded before any remittance, and its failures are
                // logged without stopping the run, since throwError defaults to false.
                this.ProcessTrackingData(remittanceDate);

                // Taken after the tracking step, so the first install's elapsed time in the email
                // does not include the tracking upload.
                DateTime StartDateTime = DateTime.Now;

                // processar remessa diaria
                var resultList = this.ProcessRemittanceData(remittanceDate, queryExecutionTimeout, installList, throwError: false);

                // processar arquivo de retorno
                StringBuilder sb = new StringBuilder();
                // The return step runs with throwError false and writes its problems into sb. A
                // bad return file therefore does not prevent the email from being sent.
                this.ProcessReturnData(sb, throwError: false);

                // enviar resultados por email
                this.SendNotificationEmail(resultList, StartDateTime, sb);

            }
            catch (Exception ex)
            {
                logger.WriteError(ex, String.Format(_logMessage, "Erro no processamento diário"), ex.Message, MethodInfo.GetCurrentMethod());

                // Scheduled runs swallow the error after logging it, while admin-triggered runs
                // see it.
                if (isCalledFromAdmin) {
                    throw ex;
                }
            }

        }

        /// <summary>
        /// Produces one result per install id, with the status and a timestamp taken right after
        /// that install finishes. SendNotificationEmail uses those timestamps to work out
        /// per-install durations.
        /// </summary>
        public List<ProcessInstallDataResult> ProcessRemittanceData(DateTime remittanceDate, int queryExecutionTimeout, List<int> installList = null, bool throwError = false)
        {
            List<ProcessInstallDataResult> resultList = new List<ProcessInstallDataResult>();
            
            if (!throwError) {
                installList = GetInstallList();
            }

            installList.ForEach((i) => {
                // A separate instance per install makes the data access and configuration read use
                // that install's id instead of this instance's.
                BoaVistaBusiness bs = new BoaVistaBusiness(InstallAttributes.CreateFake(i, ""), logger);
                var status = bs.ProcessInstallData(remittanceDate, queryExecutionTimeout, throwError);
                resultList.Add(new ProcessInstallDataResult { InstallId =  i, Status = status, TimeStamp = DateTime.Now });

            });

            return resultList;
        }

        /// <summary>
        /// Builds and uploads one install's remittance file and records the outcome in the
        /// execution log. The return value is NO_DATA when there are no registrations or none of
        /// them has a contract, OK after a successful upload, and ERROR on failure unless
        /// throwError is set.
        /// </summary>
        public ProcessInstallDataResultEnum ProcessInstallData(DateTime remittanceDate, int queryExecutionTimeout = 60, bool throwError = false)
        {
            DateTime StartDateTime = DateTime.Now; 
            try
            {
                
                // Each query here is given queryExecutionTimeout; the default is 60.
                RemittanceData data = boavistaDataAccess.GetRemittanceData(queryExecutionTimeout);

                // verificar se tem cadastros
                if (data.Cadastros == null || data.Cadastros.Count == 0)
                {
                    boavistaDataAccess.BoaVistaExecutionLogInsert(remittanceDate, ProcessInstallDataResultEnum.NO_DATA, StartDateTime);
                    return ProcessInstallDataResultEnum.NO_DATA;
                }

                // verificar se tem contratos
                if (!data.Cadastros.Any(x => x.Contratos != null && x.Contratos.Count > 0))
                {
                     boavistaDataAccess.BoaVistaExecutionLogInsert(remittanceDate, ProcessInstallDataResultEnum.NO_DATA, StartDateTime);
                    return ProcessInstallDataResultEnum.NO_DATA;
                } 


                // The OK row is written before the file is generated. A failure in the steps after
                // it also adds an ERROR row for the same run.
                this.boavistaDataAccess.BoaVistaExecutionLogInsert(remittanceDate, ProcessInstallDataResultEnum.OK, StartDateTime);

                
                // gerar nome arquivo
                string codigoCliente = "1".PadLeft(5, '0');
                // The first segment is taken from the header's CnpjFonte, padded to 14 digits,
                // keeping the first 8. For example, 1234567000190 becomes 01234567000190 and then
                // 01234567. The configured BoaVista:Cnpj, the date as yyyyMMdd and the client code
                // 00001 follow. A missing BoaVista:Cnpj setting throws.
                string fileName = String.Format("GALVOVAN711_{0}_{1}_{2}_{3}",
                    data.Header.CnpjFonte.ToString().PadLeft(14, '0').Substring(0, 8), // CNPJ Boa Vista
                    RalsaZo.Library.Configuration.GetString("BoaVista:Cnpj", defaultValue: null, throwException: true),
                    remittanceDate.ToString("yyyyMMdd"),
                    codigoCliente
                );

                // gerar conteudo do arquivo
                string fileContent = this.WriteFile(data);

                // upload no SFTP 
                this.UploadFile(fileContent, fileName);


                // capturar ultimo arquivo uploadado e registrar
                boavistaDataAccess.RemittanceFileInsert(remittanceDate, fileName);


                // RemittanceFileInsert above runs only after UploadFile returns, so a file is
                // recorded only once the upload has not thrown.
                return ProcessInstallDataResultEnum.OK;
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, String.Format(this._logMessage, "Erro ao processar dados da remessa"), ex.Message, MethodInfo.GetCurrentMethod());

                if(throwError) {
                    throw ex;
                }

                // Reached only when throwError is false, so the caller receives ERROR instead of
                // an exception.
                this.boavistaDataAccess.BoaVistaExecutionLogInsert(remittanceDate, ProcessInstallDataResultEnum.ERROR, StartDateTime);
                return ProcessInstallDataResultEnum.ERROR;
            }
        }

        /// <summary>
        /// Writes the header line, then each registration followed by its contracts. Each contract
        /// is followed by its parcels, its future parcels and its contestations, and the trailer
        /// line comes last. Null or empty child lists are skipped.
        /// </summary>
        private string WriteFile(RemittanceData data)
        {
            StringBuilder conteudoArquivo = new StringBuilder();
            conteudoArquivo.AppendLine(data.Header.GetAsTextLine());

            if (data.Cadastros?.Any() ?? false)
            {
                data.Cadastros.ForEach(c => {
                    conteudoArquivo.AppendLine(c.GetAsTextLine());
                    // The trailer counters are incremented from whatever values they already hold,
                    // and they must be complete before the trailer line is written at the end.
                    data.Trailer.RegistrosCadastro++;

                    if (c.Contratos?.Any() ?? false)
                    {
                        c.Contratos.ForEach(ct =>
                        {
                            conteudoArquivo.AppendLine(ct.GetAsTextLine());
                            data.Trailer.RegistrosContrato++;

                            if (ct.Parcelas?.Any() ?? false)
                            {
                                ct.Parcelas.ForEach(p => {
                                    conteudoArquivo.AppendLine(p.GetAsTextLine());
                                    data.Trailer.RegistrosParcela++;
                                });
                            }

                            if (ct.ParcelasFuturas?.Any() ?? false)
                            {
                                ct.ParcelasFuturas.ForEach(pf => {
                                    conteudoArquivo.AppendLine(pf.GetAsTextLine());
                                    // Future parcels add to the same RegistrosParcela counter as
                                    // regular parcels. For example, a contract with 3 parcels and
                                    // 2 future parcels adds 5.
                                    data.Trailer.RegistrosParcela++;
                                });
                            }

                            if (ct.Contestacoes?.Any() ?? false)
                            {
                                ct.Contestacoes.ForEach(ctc => {
                                    conteudoArquivo.AppendLine(ctc.GetAsTextLine());
                                    data.Trailer.RegistrosContestacao++;
                                });
                            }
                        });
                    }
                });
            }

            // Written last so its counts cover every line above it. For example, 2 registrations,
            // one contract and one contestation give counts of 2, 1 and 1.
            conteudoArquivo.AppendLine(data.Trailer.GetAsTextLine());

            string result = conteudoArquivo.ToString();

            return result;
        }

        private List<int> GetInstallList()
        {
            return this.boavistaDataAccess.GetInstallList();
        }

        private long GetInstallFromFile(string cnpj)
        {
            return this.boavistaDataAccess.GetInstallFromFile(cnpj);
        }

        /// <summary>
        /// Writes the text to the remittance folder on the partner SFTP server under fileName.
        /// Host, user and password must be configured, or the configuration reads throw before any
        /// connection is made.
        /// </summary>
        private void UploadFile(string fileContent, string fileName)
        {
            string host = RalsaZo.Library.Configuration.GetString("BoaVista:Host", defaultValue: null, throwException: true);
            // Port 9922 is used when BoaVista:Port is not set.
            int port = RalsaZo.Library.Configuration.GetInt32("BoaVista:Port", defaultValue: 9922, throwException: true);
            string user = RalsaZo.Library.Configuration.GetString("BoaVista:User", defaultValue: null, throwException: true);
            string pass = RalsaZo.Library.Configuration.GetString("BoaVista:Pass", defaultValue: null, throwException: true);
            // A relative path, resolved against the login directory of the SFTP user.
            string folder = @"cadastropositivo/remessa";

            using (var client = new SftpClient(host, port, user, pass))
            {
                try
                {
                    client.Connect();
                    client.ChangeDirectory(folder);
                    client.BufferSize = 4 * 1024; // bypass Payload error large files
                    using (var ms = new MemoryStream())
                    {
                        // The upload is written as UTF-8 without a byte-order mark.
                        var encoding = new UTF8Encoding(false);
                        var sw = new StreamWriter(ms, encoding);

                        try
                        {
                            sw.Write(fileContent);
                            sw.Flush();

                            // The writer leaves the stream positioned at its end. Without
                            // rewinding, the upload would start at the end and send nothing.
                            ms.Seek(0, SeekOrigin.Begin);
                            client.UploadFile(ms, fileName);
                        }
                        finally
                        {
                            // Disposing the writer also closes the MemoryStream, which is fine
                            // because the upload has already finished by then.
                            sw.Dispose();
                        }

                    }
                }
                finally
                {
                    client.Disconnect();
                }

            }
        }

        /// <summary>
        /// Builds a plain-text report and sends it both to the log and by email. The report has
        /// counts per status, the return-file messages collected in sb, and one line per install
        /// with its duration. Any exception is logged and swallowed, so reporting never fails the
        /// daily run.
        /// </summary>
        private void SendNotificationEmail(List<ProcessInstallDataResult> resultList, DateTime StartDateTime, StringBuilder sb) {
            try
            {
            StringBuilder sbMessage = new StringBuilder();
            sbMessage.AppendLine("                    Boa Vista                        ");
            sbMessage.AppendLine("Processo de geração dos arquivos do Cadastro Positivo");
            sbMessage.AppendLine("");

            if (resultList == null || resultList.Count == 0)
            {
                sbMessage.AppendLine("Nenhum arquivo na lista de resultados!");


            }
            else
            {

                sbMessage.AppendLine("Total Arquivos Gerados:");


                // Lists one count line for each status that actually occurs; statuses with no
                // results are left out.
                var groupedResult = resultList.GroupBy(r => r.Status);
                
                foreach (var grp in groupedResult)
                {
                   
                    sbMessage.AppendLine(String.Format("Contagem {0}:  {1}.",
                        grp.Key,
                        resultList.Count(r => r.Status == grp.Key)));
                }

                sbMessage.AppendLine("");
                sbMessage.AppendLine("Resultado da validação dos arquivos.");
                sbMessage.Append(sb);

                sbMessage.AppendLine("");
                sbMessage.AppendLine("");
                sbMessage.AppendLine("Por instalação:");
                foreach (var result in resultList)
                {
                    // StartDateTime is moved forward after each row, so each duration covers only
                    // its own install. For example, a start at 10:00:00.000 and a first result at
                    // 10:00:03.250 prints 3s 250ms; a second result at 10:00:05.000 prints 1s
                    // 750ms.
                    TimeSpan diff = result.TimeStamp - StartDateTime;
                    StartDateTime = result.TimeStamp;

                    sbMessage.AppendLine(String.Format("InstallId {0}: {1} - {2} - {3}s {4}ms.",
                        result.InstallId,
                        result.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss"),
                        result.Status,
                        Math.Floor(diff.TotalSeconds),
                        diff.Milliseconds
                     ));

                }


            }

            logger.WriteMessage("Boa Vista -- Processo de geração dos arquivos do Cadastro Positivo", sbMessage.ToString(), MethodInfo.GetCurrentMethod());

            // Other email settings come from the application settings, while the sender and
            // recipient are fixed here.
            EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
            emailConfig.FromAddress = new System.Net.Mail.MailAddress("ti@erp.example");
            emailConfig.ToAddressList.Add(new System.Net.Mail.MailAddress("ti@erp.example"));
            RalsaZo.Utils.Application.SendEmail(logger, emailConfig, "Boa Vista - Cadastro Positivo", sbMessage.ToString());
            }
            catch(Exception ex) {
                // Covers failures in both building the report and sending it.
                logger.WriteError(ex, "Boa Vista -- erro no processo de geração do email do Cadastro Positivo", ex.Message, MethodInfo.GetCurrentMethod());

            }

        }

        /// <summary>
        /// Uploads all pending tracking-log entries as one file and then marks them through
        /// TrackingLogUpdate. If the upload throws, the update is skipped, so the same entries are
        /// picked up again next time.
        /// </summary>
        public void ProcessTrackingData(DateTime remittanceDate, bool throwError = false)
        {
            try
            {
                var resultList = this.GetTrackingLogList();
                this.ProcessTrackinLogData(remittanceDate, resultList);
                // Runs only after ProcessTrackinLogData returns without throwing.
                this.TrackingLogUpdate(resultList);

            }
            catch (Exception ex)
            {
                logger.WriteError(ex, String.Format(_logMessage, "Erro no processar Log de Rastreio"), ex.Message, MethodInfo.GetCurrentMethod());

                if (throwError)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds the tracking file name and content and uploads it with UploadFile to the same
        /// remittance folder. An empty list still uploads a file, with empty content.
        /// </summary>
        private void ProcessTrackinLogData(DateTime remittanceDate, List<TrackingLog>  trackingLogList)
        {
            // CNPJ da empresa integradora
            int cnpjRalsaZo = 13998916;
            string codigoCliente = "1".PadLeft(5, '0');

            // Same pattern as the remittance file name, but the first segment is the fixed
            // integrator number above instead of a value from the data.
            string fileName = String.Format("GALVOVAN710_{0}_{1}_{2}_{3}",
                cnpjRalsaZo.ToString(),
                RalsaZo.Library.Configuration.GetString("BoaVista:Cnpj", defaultValue: null, throwException: true),
                remittanceDate.ToString("yyyyMMdd"),
                codigoCliente
            );

            StringBuilder conteudoArquivo = new StringBuilder();
            // Every tracking entry produces two lines, a log-record line followed by a
            // registration line, both built from the same entry.
            trackingLogList.ForEach(t => {
                // registro de log de rastreio
                LogRastreio log = new LogRastreio(t);
                conteudoArquivo.AppendLine(log.GetAsTextLine());

                // dados do integrador
                DadosCadastro dadosIntegrador = new DadosCadastro(t);
                conteudoArquivo.AppendLine(dadosIntegrador.GetAsTextLine()); 
            });

            string fileContent = conteudoArquivo.ToString();
            this.UploadFile(fileContent, fileName);
            
        }

        private List<TrackingLog> GetTrackingLogList()
        {
            return this.boavistaDataAccess.GetTrackingLogList();
        }

        private void TrackingLogUpdate(List<TrackingLog> trackingLogList)
        {
            this.boavistaDataAccess.TrackingLogUpdate(trackingLogList);
        }

        /// <summary>
        /// Validates the company registration of install company id 1 and stores one tracking row.
        /// The row holds the current install time, the CNPJ digits, the official name, the source
        /// IP and its location, the device and operating system, and the referer. Any exception
        /// thrown here is caught by ConfigSave, which then saves the account as inactive.
        /// </summary>
        private void TrackingLogInsert(string sourceIP, string userAgent, bool isMobile, string urlReferer) { 
            CompanyConfigurationBusiness companyConfigurationBusiness = new CompanyConfigurationBusiness(this.installAttributes, this.logger);

            // The company configuration is looked up with id 1.
            CompanyConfiguration company = companyConfigurationBusiness.Get(1);

            // validar cnpj
            if (company == null || string.IsNullOrEmpty(company?.Cnpj))
            {
                throw new InvalidOperationException("CNPJ inválido verifique as configurações da empresa.");
            }

            // Non-digit characters are stripped before parsing. For example, 12.345.678/0001-95
            // becomes 12345678000195. A value with no digits at all makes Int64.Parse throw a
            // FormatException, which is handled the same way as an invalid CNPJ.
            long cnpjLong = Int64.Parse(RalsaZo.Library.Text.GetNumericCharacters(company.Cnpj));
            if (!RalsaZo.Library.Validation.IsCnpj(cnpjLong))
            {
                throw new InvalidOperationException("CNPJ inválido verifique as configurações da empresa.");
            }

            if (string.IsNullOrEmpty(company.OfficialName)) {
                throw new InvalidOperationException("Razão Social inválida verifique as configurações da empresa.");
            }

            // preencher tracking log
            TrackingLog TrackingLog = new TrackingLog();
            // Leading zeros are lost when the long is turned back into text.
            TrackingLog.TrackingLogDate = this.installAttributes.GetNow();
            TrackingLog.Cnpj = cnpjLong.ToString();
            TrackingLog.OfficialName = company.OfficialName;
            
            TrackingLog.SourceIP = sourceIP;
            // Only the isMobile flag decides the device; the user agent is not used for it.
            TrackingLog.SourceDevice = isMobile ? "celular" : "desktop";
            if (TrackingLog.SourceDevice == "desktop")
            {
                // These are plain case-sensitive substring checks against lowercase tokens, tried
                // in order. A desktop agent that contains both windows and linux is reported as
                // Windows.
                if (userAgent.Contains("windows"))
                {
                    TrackingLog.OperationalSystem = "Windows";
                }
                else if (userAgent.Contains("iphone;") || userAgent.Contains("ipad;") || userAgent.Contains("macintosh;")  || userAgent.Contains("mac os")) {
                    TrackingLog.OperationalSystem = "Apple Mac OS";
                }
                else if (userAgent.Contains("linux"))
                {
                    TrackingLog.OperationalSystem = "Linux";
                }
                else
                {
                    TrackingLog.OperationalSystem = "Outros";
                }
            }
            else { 
                // On mobile, anything that is not matched as Apple is reported as Android.
                if (userAgent.Contains("iphone;") || userAgent.Contains("ipad;") || userAgent.Contains("macintosh;") || userAgent.Contains("mac os"))
                {
                    TrackingLog.OperationalSystem = "Apple";
                }
                else
                {
                    TrackingLog.OperationalSystem = "Android";
                }
            }

            
            TrackingLog.Log = urlReferer;
            // When the lookup returns null, the location is recorded as Brazil. Otherwise it reads
            // as Country - City/Region.
            IpProperties ipProperties = RalsaZo.Utils.IPLocationHelper.GetCountryByIP(TrackingLog.SourceIP);
            TrackingLog.SourceIPLocation = (ipProperties == null) ? "Brazil" : String.Format("{0} - {1}/{2}", ipProperties.Country, ipProperties.City, ipProperties.Region);

            this.boavistaDataAccess.TrackingLogInsert(TrackingLog);
        }


        /// <summary>
        /// Moves return files from SFTP into S3, then parses everything waiting in S3. Problems are
        /// added to sb for the email.
        /// </summary>
        public void ProcessReturnData(StringBuilder sb, bool throwError = false)
        {
            try
            {
                // baixar arquivos do BoaVista
                this.DownloadFiles(sb);

                // processar arquivos e atualizar banco
                this.ProcessReturnFiles(sb);

            } catch (Exception ex) {
                logger.WriteError(ex, String.Format(_logMessage, "Erro ao processar arquivos de retorno"), ex.Message, MethodInfo.GetCurrentMethod());

                if (throwError)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Copies each non-empty file in the SFTP return folder to the boavista/ prefix of the S3
        /// bucket, then deletes it from SFTP. Failures for a single file are logged and the loop
        /// continues. Connection or configuration failures are added to sb.
        /// </summary>
        public void DownloadFiles(StringBuilder sb)
        {
            try
            {
                string host = RalsaZo.Library.Configuration.GetString("BoaVista:Host", defaultValue: null, throwException: true);
                int port = RalsaZo.Library.Configuration.GetInt32("BoaVista:Port", defaultValue: 9922, throwException: true);
                string user = RalsaZo.Library.Configuration.GetString("BoaVista:User", defaultValue: null, throwException: true);
                string pass = RalsaZo.Library.Configuration.GetString("BoaVista:Pass", defaultValue: null, throwException: true);
                string folder = @"cadastropositivo/retorno";

                var s3SourceFolder = "boavista/";


                using (var client = new SftpClient(host, port, user, pass))
                {
                    try
                    {
                        client.Connect();
                        client.ChangeDirectory(folder);
                        // The listing can include the "." and ".." entries as well as files. An
                        // entry that cannot be read or deleted ends up in the per-file catch
                        // below.
                        var allFiles = client.ListDirectory(".");
                        
                        foreach (var file in allFiles)
                        {
                            try
                            {
                                var s3Key = Path.Combine(s3SourceFolder, file.Name);

                                using (MemoryStream memoryStream = new MemoryStream())
                                {
                                    // The whole file is read once just to see if it is empty, and
                                    // then downloaded again into the stream.
                                    var returnFile = client.ReadAllText(file.FullName);

                                    if (!string.IsNullOrEmpty(returnFile))
                                    {
                                        client.DownloadFile(file.FullName, memoryStream);

                                        AmazonHelper.UploadStream(AmazonHelper.S3Places.CadastroPositivo, 0,
                                               s3Key,
                                              memoryStream);
                                    }
                                }

                                // Runs whether or not the file was uploaded, so an empty file is
                                // removed from SFTP without being copied to S3.
                                client.DeleteFile(file.FullName);
                            }
                            catch (Exception ex)
                            {
                                // Per-file errors are logged but not added to sb, so they do not
                                // appear in the email.
                                logger.WriteError(ex, String.Format(_logMessage, "Erro no download arquivo de retorno " + (file?.Name ?? "??")), ex.Message, MethodInfo.GetCurrentMethod());
                            }
                        }
                    }
                    finally
                    {
                        client.Disconnect();
                    }

                }
            }
            catch (Exception ex)
            {
                sb.AppendLine("Erro no download dos arquivos de retorno: " + ex.Message);
                logger.WriteError(ex, String.Format(_logMessage, "Erro no download dos arquivos de retorno"), ex.Message, MethodInfo.GetCurrentMethod());
            }

        }

        /// <summary>
        /// Parses every object under boavista/ except the prefix itself and anything under backup/.
        /// Each file that parses is moved to boavista/backup/, by copying it and then deleting the
        /// original. Files that fail stay in place and are retried on the next run.
        /// </summary>
        public void ProcessReturnFiles(StringBuilder sb)
        {
            try
            {
                var sourceFolderS3 = "boavista/";
                var s3Config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.CadastroPositivo, 0);
                var s3Client = AmazonHelper.GetS3Client();

                var filesListS3Task = s3Client.ListObjectsAsync(s3Config.BucketName, sourceFolderS3);
                // The asynchronous S3 calls are awaited synchronously, one after another.
                var filesListS3 = filesListS3Task.GetAwaiter().GetResult();
                                                                                                                               
                // Skipping backup/ keys keeps files that were already processed from being parsed
                // again.
                var inputFiles = filesListS3.S3Objects.Where(x => x.Key != sourceFolderS3 && !x.Key.Contains("backup/")).Select(x => x.Key);

                foreach (string fileName in inputFiles)
                {
                    Console.WriteLine(string.Format("Arquivo: {0}", fileName));
                    var inputFileStreamTask = s3Client.GetObjectAsync(s3Config.BucketName, fileName);
                    var inputFileStream = inputFileStreamTask.GetAwaiter().GetResult();

                    // processar arquivo
                    var processed = this.ParseReturnFile(fileName.Substring(sourceFolderS3.Length), inputFileStream.ResponseStream,  sb);

                    // The copy must succeed before the delete runs, so a file is never removed
                    // without a backup copy.
                    if (processed && !fileName.Contains("backup/")) {
                        // move files to processed state
                        s3Client.CopyObjectAsync(s3Config.BucketName, fileName, s3Config.BucketName, fileName.Replace(sourceFolderS3, sourceFolderS3 + "backup/")).GetAwaiter().GetResult();
                        s3Client.DeleteObjectAsync(s3Config.BucketName, fileName).GetAwaiter().GetResult();
                    }
                }

            }
            catch (Exception ex)
            {
                logger.WriteError(ex, String.Format(this._logMessage, "Erro processar arquivos de retorno"), ex.Message, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Sends a file to a parser by the first 11 characters of its name, with the boavista/
        /// prefix already removed. Returning true lets the caller move the file to backup. That
        /// also happens for names that do not start with GALVOVAN and for GALVOVAN names with no
        /// matching case. The parsers catch their own errors, so false comes only from failures
        /// outside them.
        /// </summary>
        public bool ParseReturnFile(string fileName, Stream fileStream, StringBuilder sb)
        {
            try {
                // The comparison is ordinal, so only an exact, case-sensitive prefix matches.
                if (!fileName.StartsWith("GALVOVAN", StringComparison.Ordinal))
                {
                    // outros fornecedores destinam arquivos ao Boa Vista
                    return true;
                }

                // Math.Min keeps Substring from throwing on names shorter than 11 characters.
                switch (fileName.Substring(0, Math.Min(11, fileName.Length)))
                {
                    case "GALVOVAN708":
                        this.ParseRemittanceRegisterFile(fileName, fileStream, sb);
                        break;
                    case "GALVOVAN712":
                        this.ParseRemittanceReturnFile(fileName, fileStream, sb);
                        break;
                    case "GALVOVAN713":
                        this.ParseRemittanceContestationFile(fileStream, sb);
                        break;
                }

                return true;
            }
            catch (Exception ex) {
                logger.WriteError(ex, String.Format(_logMessage, String.Format("Erro ao processar arquivo de retorno - {0}", fileName)), ex.Message, MethodInfo.GetCurrentMethod());
                return false;
            }
        }


        /// <summary>
        /// Adds to sb every line whose record type is neither 1 nor 9, since those are treated as
        /// error content. An empty line makes Substring throw. The catch then logs it and the rest
        /// of the file is not read.
        /// </summary>
        public void ParseRemittanceRegisterFile(string fileName, Stream fileStream, StringBuilder sb)
        {
            // https://cert-arquivos.serasaexperian.com.br/doc/Manual_de_Integracao_-_BVA_2.4.pdf - 10.1 página 55
            
            try {
                
                // verificar se tem status de erro, 
                var line = string.Empty;
                using (var reader = new StreamReader(fileStream, Encoding.UTF8))
                { 
                    while ((line = reader.ReadLine()) != null)
                    {

                        // The record type is the first character of the line.
                        var identificador = line.Substring(0,1);
                        switch (identificador) { 
                            case "1":
                            case "9":
                                break;
                            default:
                                // Erro no conteudo
                                sb.Append("Erro de Integração | Cadastros - ");
                                sb.Append(fileName);
                                sb.Append(" : ");
                                sb.AppendLine(line);
                                break;
                        }
                    }
                }
            }
            catch(Exception ex) {
                logger.WriteError(ex, String.Format(_logMessage, "Erro ao processar arquivo de retorno de cadastros"), ex.Message, MethodInfo.GetCurrentMethod());
            }

        }


        /// <summary>
        /// Uses the same scan as ParseRemittanceRegisterFile, but with a different label for error
        /// lines in the report.
        /// </summary>
        public void ParseRemittanceReturnFile(string fileName, Stream fileStream, StringBuilder sb)
        {
            // https://cert-arquivos.serasaexperian.com.br/doc/Manual_de_Integracao_-_BVA_2.4.pdf - 10.2 página 63
            try
            {

                // verificar se tem status de erro, 
                var line = string.Empty;
                using (var reader = new StreamReader(fileStream, Encoding.UTF8))
                {
                    while ((line = reader.ReadLine()) != null)
                    {

                        var identificador = line.Substring(0, 1);
                        switch (identificador)
                        {
                            case "1":
                            case "9":
                                break;
                            default:
                                // Erro no conteudo
                                sb.Append("Erro de Integração - ");
                                sb.Append(fileName);
                                sb.Append(" : ");
                                sb.AppendLine(line);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, String.Format(_logMessage, "Erro ao processar arquivo de retorno credito"), ex.Message, MethodInfo.GetCurrentMethod());
            }
        }


        /// <summary>
        /// Reads contestation records in order. A type 1 line sets the install for the type 6 lines
        /// that follow it, and a type 9 line ends reading. Lines of any other type are ignored.
        /// </summary>
        public void ParseRemittanceContestationFile(Stream fileStream, StringBuilder sb)
        {
            // https://cert-arquivos.serasaexperian.com.br/doc/Manual_de_Integracao_-_BVA_2.4.pdf - 10.4 página 75
            try
            {
                var line = string.Empty;
                using (var reader = new StreamReader(fileStream, Encoding.UTF8))
                {
                    // Stays at 0 for type 6 lines that come before any type 1 line, and for type 1
                    // lines whose install cannot be found.
                    var installId = 0L;

                    while ((line = reader.ReadLine()) != null)
                    {

                        var identificador = line.Substring(0, 1);
                        switch (identificador)
                        {
                            // GetInstallFromLine returns 0 on failure, so a bad type 1 line does
                            // not stop the loop.
                            case "1":
                                // descobrir a instalação pelo cpf cnpj
                                installId = this.GetInstallFromLine(line);
                                break;
                            case "6":
                                // salvar contestação
                                this.GetRemittanceContestationFromLine(installId, line, sb);
                                break;
                            case "9":
                                // Returning here ends reading and disposes the reader through the
                                // using block.
                                return;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                logger.WriteError(ex, String.Format(_logMessage, "Erro ao processar arquivo de contestações"), ex.Message, MethodInfo.GetCurrentMethod());
            }
        }


        /// <summary>
        /// Splits a pipe-separated type 6 line and stores a contestation for installID. Field 3 is
        /// the document, 4 the numeric contestation id, 5 the type, 6 the date and time, 7 the hash
        /// and 8 the occurrence. A line with too few fields or with fields that do not parse is
        /// logged and skipped.
        /// </summary>
        private void GetRemittanceContestationFromLine(long installID, string line, StringBuilder sb)
        {

            try
            {
                // Lines whose field 7 is empty or has no hyphen are skipped without being stored.
                var fields = line.Split('|');
                
                // verificar se o hash é da GALVOVAN
                if (string.IsNullOrEmpty(fields[7]) || fields[7].IndexOf("-")<0) {
                    return;
                }

                var contestation = new RemittanceContestation();
                contestation.Document = fields[3];
                contestation.ContestationID = int.Parse(fields[4]);
                contestation.ContestationType = fields[5];
                // Field 6 is read by position: characters 0-1 are the day, 2-3 the month, 4-7 the
                // year, and 9-14 are hours, minutes and seconds, with character 8 ignored. The
                // rebuilt text is parsed with the current culture, so the day and month order
                // depends on it.
                contestation.ContestationDate = DateTime.Parse(String.Format("{0}/{1}/{2} {3}:{4}:{5}", 
                    fields[6].Substring(0,2), fields[6].Substring(2,2), fields[6].Substring(4,4),
                    fields[6].Substring(9, 2), fields[6].Substring(11, 2), fields[6].Substring(13, 2)
                    ));

                // The invoice id is the text after the first hyphen in field 7. For example, X-123
                // gives 123. A part that is not numeric leaves it at 0.
                contestation.InvoiceID = 0;
                if (!string.IsNullOrEmpty(fields[7]) && fields[7].IndexOf("-") >= 0)
                {
                    string[] invoiceHash = fields[7].Split('-');
                    if (int.TryParse(invoiceHash[1], out int invoiceId))
                    {
                        contestation.InvoiceID = invoiceId;
                    }
                }

                contestation.Ocurrency = fields[8];

                // The row is stored before the report line is written. A failure while formatting
                // that line cannot undo the insert.
                this.boavistaDataAccess.RemittanceContestationInsert(installID, contestation.ContestationID,
                    contestation.Document, contestation.InvoiceID, contestation.ContestationType, contestation.ContestationDate.Value,
                    contestation.Ocurrency, 0,null);

                // A failure while writing the report line is ignored, so it cannot turn a stored
                // contestation into a logged error.
                try {
                    sb.AppendLine(String.Format("Contestação - InstallId: {0} Tipo: {1} Date: {2} ", installID, contestation.ContestationType, contestation.ContestationDate?.ToString("yyy-MM-dd")));
                }
                catch (Exception ex) { 
                    // ignorar erro de log no email
                }

            }
            catch (Exception ex)
            {
                logger.WriteError(ex, String.Format(_logMessage, "Erro inserir contestação"), ex.Message, MethodInfo.GetCurrentMethod());
            }

        }


        /// <summary>
        /// Returns the install that matches the document in field 1 of a type 1 line. It returns 0
        /// when that field is empty or when the split or lookup throws.
        /// </summary>
        private long GetInstallFromLine(string line)
        {
            try
            {
                var fields = line.Split('|');
                // A line with no pipe has no field 1 and throws in the indexer, which the catch
                // turns into 0.
                if (string.IsNullOrEmpty(fields[1])) {
                    return 0;
                }

                return this.GetInstallFromFile(fields[1]);
            }
            catch (Exception ex){
                logger.WriteError(ex, String.Format(_logMessage, "Erro inserir contestação"), ex.Message, MethodInfo.GetCurrentMethod());
                    return 0;
            }
        }

        /// <summary>
        /// Saves changes to an existing contestation and returns what the data access returns.
        /// Errors are written as a message and rethrown to the caller.
        /// </summary>
        public RemittanceContestation RemittanceContestationUpdate(RemittanceContestation contestation)
        {
            try
            {
                return this.boavistaDataAccess.RemittanceContestationUpdate(contestation);

            }
            catch (Exception ex)
            {
                logger.WriteMessage(String.Format(_logMessage,"Erro ao salvar contestação"), ex.Message, MethodInfo.GetCurrentMethod());
                throw ex;
            }

        }


    }
}
