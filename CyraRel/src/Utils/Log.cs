using CyraRel.Logging;
using CyraRel.Models;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.CyraRel;
using SharpCompress.Common;
using SharpCompress.Writers.Zip;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using RalsaZo.Interoperability;

namespace CyraRel.Utils
{
    public static class Log
    {
        /// <summary>
        /// How many of the last files Clear keeps when onlyExceeding is set.
        /// </summary>
        private static int MAX_LOGS_KEPT = 30;


        public static void WriteError(String message, Exception exception = null, MethodBase method = null, String additionalInfo = null)
        {
            SaveLog(String.Format("(!) ERROR: {0}", message), exception, method, additionalInfo);
        }


        public static void WriteInformation(String message, MethodBase method = null, String additionalInfo = null)
        {
            SaveLog(message, null, method, additionalInfo);
        }





        /// <summary>
        /// Módulo responsável por salvar o log das ocorrências do sistema.
        /// Caso contenha excessão, o sistema usa a mesma para escrever a mensagem.
        /// </summary>
        /// <param name="message">Mensagem do log</param>
        /// <param name="exception">Excessão</param>
        /// <param name="method">Método de onde foi executado</param>
        /// <param name="additionalInformation">Informação adicional para ser salva no log</param>
        public static void SaveLog(String message, Exception exception = null, MethodBase method = null, String additionalInformation = null)
        {
            try
            {
                var sb = new StringBuilder();

                // Only when message is null or empty does the exception supply the text; both
                // being null throws here, and the catch below drops the entry silently.
                if (String.IsNullOrEmpty(message))
                    message = exception.Message;

                sb.AppendFormat("* LOG: {0}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sb.AppendFormat("- Message: {0}\r\n", message);
                if (method != null)
                    sb.AppendFormat("- Method: {0}\r\n", method.GetFullMethodName());
                if (exception != null)
                    sb.AppendFormat("- Exception:\r\n{0}\r\n", exception.GetFullExceptionMessage());
                if (!String.IsNullOrEmpty(additionalInformation))
                    sb.AppendFormat("- Additional Information:\r\n{0}\r\n", additionalInformation);
                sb.Append("----------------------------------------------------------------------------\r\n");


                var logMessage = sb.ToString();

                // One file per local calendar day, named yyyy-MM-dd.txt, so entries from the same
                // day append to the same file.
                var filePath = Log.GetLogFolder() + String.Format("\\{0}.txt", DateTime.Now.ToString("yyyy-MM-dd"));
                var file = new FileInfo(filePath);
                if(!file.Directory.Exists)
                    file.Directory.Create();

                // Opened in append mode and reopened on every call, so each entry is flushed to
                // disk right away.
                using(var sw = new StreamWriter(filePath, true))
                {
                    sw.Write(logMessage);
                    sw.Close();
                }
            }
            catch
            { }
        }





        /// <summary>
        /// Módulo responsável por retornar a pasta onde ficam armazenados os logs
        /// </summary>
        /// <returns>Pasta ode ficam armazenados os logs</returns>
        private static String GetLogFolder()
        {
            // Logs are kept in a per-install subfolder, log\InstallID, resolved relative to the
            // executing assembly.
            var logFolder = IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), String.Format("log\\{0}", UtilsConfiguration.InstallID), false);
            return logFolder;
        }





        /// <summary>
        /// Clear oldest logs
        /// </summary>
        public static void Clear(Boolean onlyExceeding = false)
        {
            var folderInfo = new DirectoryInfo(GetLogFolder());
            if (!folderInfo.Exists)
                return;

            var logFiles = folderInfo.GetFiles();
            // Deletes from the start of the unsorted GetFiles() array; with onlyExceeding the last
            // MAX_LOGS_KEPT entries survive, e.g. 35 files and 30 kept deletes 5. Without the flag
            // every file, log.zip included, is removed. Daily names sort by date only if the array
            // comes back in name order.
            for (Int32 count = 0; count < logFiles.Length - (onlyExceeding ? MAX_LOGS_KEPT : 0); count++)
                logFiles[count].Delete();
        }





        /// <summary>
        /// Gera o arquivo zip com os logs para ser envidado em caso de erro
        /// </summary>
        /// <returns>Boleano indicando houve ou não logs gerados</returns>
        public static Boolean GenerateZipFile()
        {
            var folderInfo = new DirectoryInfo(GetLogFolder());
            if (!folderInfo.Exists)
                return false;

            var logFiles = folderInfo.GetFiles();

            if (logFiles.Length < 1)
                return false;

            // Overwrites any previous log.zip in the log folder; only BaseStream is written, so
            // the UTF8 encoding never touches the zip bytes.
            using (var stream = new StreamWriter(GetLogFolder() + "\\log.zip", false, Encoding.UTF8))
            {
                var compressionInfo = new ZipWriterOptions(CompressionType.Deflate);
                using (var writer = new ZipWriter(stream.BaseStream, compressionInfo))
                {

                    foreach (var file in logFiles)
                    {
                        // log.zip sits in the same folder as the daily logs, so it is skipped to
                        // keep it out of itself.
                        if (file.Extension.ToLower() == ".zip") { continue; }

                        using (var fileStream = file.OpenText().BaseStream)
                            writer.Write(file.Name, fileStream, (DateTime?)null);
                    }
                }
                stream.Flush();

                return true;
            }
        }





        /// <summary>
        /// Verifica se o arquivo de Log está liberado, ou seja, o modo de Log está ativado
        /// </summary>
        /// <return>Boleano indicando a liberação do log</return>
        public static Boolean IsLogEnabled()
        {
            // Logging is always reported as enabled while a debugger is attached, whatever the
            // LogEnabled setting holds.
            var isEnabled = System.Diagnostics.Debugger.IsAttached ||
                                Configuration.GetBool("LogEnabled", false, false);
            return isEnabled;
        }





        private static String FormatStringToPost(String text)
        {
            // Null and empty are returned unchanged.
            if (String.IsNullOrEmpty(text))
                return text;

            text = HttpUtility.UrlEncode(text);
            return text;
        }

        /// <summary>
        /// Envia o relatório de erro, junto com os logs compactados quando houver
        /// </summary>
        /// <param name="info">Informações do relatório de erro</param>
        public static void SendErrorReportWebApi(ErrorReportInfo info)
        {
            // Installation and client identity come from UtilsConfiguration; only the contact and
            // message fields come from the caller's report.
            var errorReportParameters = new ErrorReportParameter(
                    UtilsConfiguration.InstallID,
                    UtilsConfiguration.Authorization,
                    UtilsDesktop.GetAppVersion(true),
                    UtilsConfiguration.DesktopClientID,
                    info.ContactEmail,
                    info.ContactDomain,
                    info.SystemMessage,
                    info.UserMessage
                );
            // Null is passed when there is no log folder or it holds no files, so the report goes
            // without an attachment.
            var fullPathZip = GenerateZipFile() ? GetLogFolder() + "\\log.zip" : null;

            UtilsApiErp.ErrorReport(errorReportParameters, fullPathZip);
        }



        /// <summary>
        /// Método responsável por gerar um Logger
        /// </summary>
        /// <param name="installID">Identificador de instalação</param>
        /// <returns>Logger</returns>
        public static Logger GetLogger(Int32 installID = 0)
        {
            RequestInfo requestInfo = new RequestInfo();
            requestInfo.RequestID = Guid.NewGuid().ToString();
            // Zero means no install was given, so the configured InstallID is used; each call gets
            // a fresh RequestID.
            if (installID == 0)
                installID = UtilsConfiguration.InstallID;
            requestInfo.InstallID = installID;

            var logger = new Logger();
            logger.RequestInfo = requestInfo;

            return logger;
        }


        /// <summary>
        /// Retorna o logger para emissão de notas
        /// </summary>
        /// <param name="installID">Identificador de instalação</param>
        /// <returns>LoggerInvoiceIssuer</returns>
        public static LoggerInvoiceIssuer GetLoggerInvoiceIssuer(Int32 installID = 0)
        {
            // Unlike GetLogger, installID is never read here and no InstallID is set on the
            // request info.
            RequestInfoInvoiceIssuer requestInfo = new RequestInfoInvoiceIssuer();
            requestInfo.RequestID = Guid.NewGuid().ToString();
            LoggerInvoiceIssuer logger = new LoggerInvoiceIssuer();
            logger.RequestInfo = requestInfo;

            return logger;
        }
    }
}
