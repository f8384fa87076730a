/*
 * Shared static helpers for the application. They load email, HTML, certificate and XSD files
 * deployed beside the executing assembly, and send email with failures logged and wrapped. They
 * also work out the runtime environment from configuration or from request URLs, build domain
 * links for each environment, convert images and format strings, and spell a money amount out in
 * Portuguese words. Template lookups use a white-label subfolder when the install source ID
 * matches one of the listed business sources, and the default folder otherwise. ValueInWords walks
 * the amount in three-digit groups, hands each group to Escreva_parte, and adds scale words and
 * currency units between groups.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace RalsaZo.Utils
{
    public partial class Application
    {
        /// <summary>
        /// These are const, so their values are copied into calling code at compile time; changing
        /// them requires rebuilding the callers.
        /// </summary>
        public const string PAYMENT_TYPE_PAYFASTER_CREDIT = "CREDITPAYFASTER";
        public const string PAYMENT_TYPE_PAYFASTER_BILLET = "BOLETOPAYFASTER";

        // UTILS ------------------------------------------------------------------------------------------------
        public static string GetEmailTemplate(string fileName, int installSourceID)
        {
            // Default template path under EmailTemplates beside the executing assembly, kept when
            // installSourceID matches none of the white-label sources below.
            string path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", fileName));

            // Each matching check overwrites path with that source's _WhiteLabel subfolder and
            // keeps the same file name; an ID that matches no check keeps the default path.
            if (installSourceID == BusinessSources.WAVE)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\wave", fileName));

            if (installSourceID == BusinessSources.CYLENO)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\cyleno", fileName));

            if (installSourceID == BusinessSources.GARNERO)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\garnero", fileName));

            if (installSourceID == BusinessSources.VIVO)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\vivo", fileName));

            if (installSourceID == BusinessSources.BRABEDOR)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\brabedor", fileName));

            if (installSourceID == BusinessSources.CLARO)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\claro", fileName));

            if (installSourceID == BusinessSources.TERRA)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\terra", fileName));

            // GESTOR_RECIFE maps to the drarovia folder, so the folder name cannot be derived from
            // the constant name.
            if (installSourceID == BusinessSources.GESTOR_RECIFE)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\drarovia", fileName));
            
            if (installSourceID == BusinessSources.FENVALIX)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("EmailTemplates", "_WhiteLabel\\fenvalix", fileName));

            // A missing white-label file is not replaced by the default one; the lookup throws
            // with the full path in the message.
            if (!File.Exists(path))
                throw new InvalidOperationException(string.Format("Email Template not found. path={0}", path));

            // The file is read as UTF-8 so accented template text survives, and the whole file is
            // returned as one string.
            using (StreamReader stream = new StreamReader(path, Encoding.UTF8))
            {
                return stream.ReadToEnd();
            }
        }

        public static string GetFilePath(string fileName)
        {
            // Builds a path under the Certificate folder beside the assembly without checking that
            // the file exists.
            return Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), "Certificate\\" + fileName);
        }

        /// <summary>
        /// Iterator method: the filename parsing, the directory scan and the not-found exception
        /// all wait until the caller enumerates, and a caller that stops after the first result
        /// never reaches the final existence check.
        /// </summary>
        public static IEnumerable<string> GetXsdFilePath(InvoiceModelEnum invoiceModel, int invoiceVersion, string filename)
        {
            // The schema name is the text after the last '-', minus a four-character extension.
            // For 'lote-enviNFe.xml', startIndex is 5 and schema is 'enviNFe'. With no '-',
            // LastIndexOf gives -1, so the whole name minus four characters is used.
            int startIndex = filename.LastIndexOf('-') + 1;
            string schema = filename.Substring(startIndex, filename.Length - 4 - startIndex);
            string model;

            // Only CTe has its own schema tree; every other model value resolves to the NFe
            // schemas.
            if (invoiceModel == InvoiceModelEnum.CTe)
                model = "CTe";
            else
                model = "NFe";

            // Version 4 yields the file name 'enviNFe_v4.00.xsd' inside folder '400', following
            // the '{version}00' folder layout.
            string xsdFileName = $"{schema}_v{invoiceVersion}.00.xsd";

            string xsdRelativePath = "XsdData";
            string xsdModelPath = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine(xsdRelativePath, model.ToLower(), $"{invoiceVersion}00"));
            // Matches in subfolders are yielded before the file in the main folder.
            // EnumerateDirectories throws if the model/version folder itself is missing.
            IEnumerable<string> subdirectories = Directory.EnumerateDirectories(xsdModelPath);
            foreach (var sub in subdirectories)
            {
                var pathXSTmp = Path.Combine(sub, xsdFileName);
                if (File.Exists(pathXSTmp))
                    yield return pathXSTmp;
            }

            string path = Path.Combine(xsdModelPath, xsdFileName);

            // The top-level file is required even when subfolders already produced matches; its
            // absence throws after those paths have been yielded.
            if (!File.Exists(path))
                throw new InvalidOperationException(string.Format("XSD Template not found. path={0}", path));

            yield return path;
        }

        /// <summary>
        /// Synchronous send through Library.Mail. Any failure is logged with the config, password
        /// masked, and rethrown as InvalidOperationException with the original as inner exception.
        /// </summary>
        public static void SendEmail(ILogger logger,
                                     EmailConfig config,
                                     string subject,
                                     string message,
                                     bool isHTML = false,
                                     List<Attachment> attachments = null)
        {
            try
            {
                Library.Mail.Send(config: config, subject: subject, message: message, isHTML: isHTML, attachments: attachments);
            }
            catch (Exception ex)
            {
                LogErrorSendEmail(logger, ex, config, subject);
                throw new InvalidOperationException("Erro no envio de e-mail -- " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Only exceptions thrown while starting SendAsync reach this catch. A failure inside the
        /// returned task surfaces when the caller awaits it, without the logging or wrapping done
        /// here.
        /// </summary>
        public static Task SendEmailAsync(ILogger logger,
                                          EmailConfig config,
                                          string subject,
                                          string message,
                                          bool isHTML = false,
                                          List<Attachment> attachments = null)
        {
            try
            {
                return Library.Mail.SendAsync(config: config, subject: subject, message: message, isHTML: isHTML, attachments: attachments);
            }
            catch (Exception ex)
            {
                LogErrorSendEmail(logger, ex, config, subject);
                throw new InvalidOperationException("Erro no envio de e-mail -- " + ex.Message, ex);
            }
        }

        private static void LogErrorSendEmail(ILogger logger, Exception exception, EmailConfig config, string subject)
        {
            try
            {
                // Serializes config and subject together, then replaces every occurrence of the
                // SMTP password in the JSON text before it is logged.
                string data = JsonHelper.Serialize(new { config, subject });
                if (config.SMTPPassword != null)
                    data = data.Replace(config.SMTPPassword, "xxxxx");

                logger.WriteError(exception, "Erro no envio de e-mail -- " + exception.Message, data, MethodBase.GetCurrentMethod());
            }
            catch (Exception exInner)
            {
                // A failure while logging must not hide the original send error. It is logged once
                // more, and if that also fails it is swallowed; the caller still rethrows the send
                // exception.
                try
                {
                    logger.WriteError(exception: exInner, message: "ERROR logging error in SendEmail method -- " + exInner.Message);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Obtém o template html (utilizado no envio de e-mail)
        /// </summary>
        public static string GetHtmlTemplate(string fileName, int installSourceID)
        {
            // Only WAVE has a white-label HTML folder; every other source reads the default
            // HtmlTemplates folder.
            string path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("HtmlTemplates", fileName));

            if (installSourceID == BusinessSources.WAVE)
                path = Library.IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), Path.Combine("HtmlTemplates", "_WhiteLabel\\wave", fileName));

            if (!File.Exists(path))
                throw new InvalidOperationException(string.Format("Html Template not found. path={0}", path));

            using (StreamReader stream = new StreamReader(path, Encoding.UTF8))
            {
                return stream.ReadToEnd();
            }
        }

        public static ApplicationEnvironmentEnum GetEnvironment(ILogger logger = null)
        {
            // Reads 'Environment' from the logger's AppSettings when they hold at least one entry,
            // and from global configuration otherwise; both calls pass 'Homologation' as the
            // default.
            string environment = (logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? Configuration.GetString("Environment", "Homologation", throwIfNotFound: true) : Configuration.GetStringFromDictionary(logger.AppSettings, "Environment", "Homologation", throwIfNotFound: true));
            ApplicationEnvironmentEnum environmentValue;

            // Parsing ignores case, so 'production' is accepted. Unparseable text and an explicit
            // None both lead to the exception below.
            if (!Enum.TryParse(environment, true, out environmentValue))
                environmentValue = ApplicationEnvironmentEnum.None;

            if (environmentValue == ApplicationEnvironmentEnum.None)
                throw new InvalidOperationException("Chave \"Environment\" configurada incorretamente no config. Os valores possíveis são: (Development, Homologation ou Production). Para aplicações que não são iniciadas pela web (não possuem HttpContext) é necessário preencher esse parâmetro no config");

            return environmentValue;
        }

        public static bool IsTest(HttpContext httpContext)
        {
            // The test host suffix must appear after the first character of the display URL; a
            // null context counts as not test.
            return httpContext != null && UriHelper.GetDisplayUrl(httpContext.Request).IndexOf(".test.ralsazo.example", StringComparison.InvariantCultureIgnoreCase) > 0;
        }

        public static ApplicationEnvironmentEnum GetEnvironmentByRequest(HttpRequest request)
        {
            // Development is checked first and also matches the test host suffix, so a test URL
            // reports Development. Anything matched as neither dev nor homolog is Production.
            if (IsDevByRequest(request))
                return ApplicationEnvironmentEnum.Development;
            else if (IsHomologByRequest(request))
                return ApplicationEnvironmentEnum.Homologation;
            else
                return ApplicationEnvironmentEnum.Production;
        }

        public static ApplicationEnvironmentEnum GetEnvironmentByUrl(string url)
        {
            if (IsDevByUrl(url))
                return ApplicationEnvironmentEnum.Development;
            else if (IsHomologByUrl(url))
                return ApplicationEnvironmentEnum.Homologation;
            else
                return ApplicationEnvironmentEnum.Production;
        }

        private static bool IsDevByRequest(HttpRequest request)
        {
            string url = UriHelper.GetDisplayUrl(request).ToLower();
            return IsDevByUrl(url);
        }

        public static bool IsDevByUrl(string url)
        {
            return (url.IndexOf(".dev.ralsazo.example", StringComparison.InvariantCultureIgnoreCase) > 0 || url.IndexOf(".test.ralsazo.example", StringComparison.InvariantCultureIgnoreCase) > 0);
        }

        private static bool IsHomologByRequest(HttpRequest request)
        {
            string url = UriHelper.GetDisplayUrl(request).ToLower();
            return IsHomologByUrl(url);
        }

        private static bool IsHomologByUrl(string url)
        {
            // Lowercased because the IndexOf and StartsWith checks below are case-sensitive.
            url = url.ToLower();
            // host is the URL after '://', so the StartsWith checks below compare against the host
            // name instead of the scheme. Without a scheme, the whole URL is used.
            string host = url.IndexOf("://") >= 0 ? url.Substring(url.IndexOf("://") + 3) : url;
            // Any URL containing 'teste' after its first character counts as homolog, whatever
            // host it is on; the listed host prefixes also count.
            return url.IndexOf(".homolog.ralsazo.example") > 0 ||
                   url.IndexOf(".homolog2.ralsazo.example") > 0 ||
                   url.IndexOf(".homolog3.ralsazo.example") > 0 ||
                   url.IndexOf("teste") > 0 ||
                   host.StartsWith("sample.ralsazo.example") ||
                   host.StartsWith("cliente01.ralsazo.example") ||
                   host.StartsWith("cliente02.ralsazo.example") ||
                   host.StartsWith("cliente03.ralsazo.example") ||
                   host.StartsWith("cliente04.ralsazo.example") ||
                   host.StartsWith("cliente05.ralsazo.example") ||
                   host.StartsWith("cliente06.ralsazo.example") ||
                   host.StartsWith("cliente07.ralsazo.example") ||
                   host.StartsWith("vendasnfce.ralsazo.example") ||
                   host.StartsWith("abc.ralsazo.example") ||
                   host.StartsWith("cliente08.ralsazo.example") ||
                   host.StartsWith("cliente09.ralsazo.example");
        }

        private static bool IsDevOrHomologByRequest(HttpRequest request)
        {
            return IsDevByRequest(request) || IsHomologByRequest(request);
        }

        public static bool IsMobile(HttpRequest request)
        {
            // A null request is treated as not mobile.
            if (request == null)
                return false;

            // A missing User-Agent header yields an empty string. The token checks are
            // case-sensitive substring matches.
            String u = request.Headers["User-Agent"].ToString();
            return u.Contains("BlackBerry") || u.Contains("iPhone") || u.Contains("Android");
        }

        public static string FormatDomainByEnvironment(string domain, HttpRequest request = null)
        {
            // The environment comes from configuration, not from the request; request only refines
            // the Development case.
            ApplicationEnvironmentEnum environment = GetEnvironment();

            switch (environment)
            {
                case ApplicationEnvironmentEnum.Development:
                        // In Development, a request that arrived on the test host gets the homolog
                        // host. For example, domain 'shop' then links to the shop subdomain of the
                        // homolog host instead of the dev host.
                        if (request != null && UriHelper.GetDisplayUrl(request).ToLower().IndexOf(".test.ralsazo.example", StringComparison.InvariantCultureIgnoreCase) > 0)
                            return string.Format("https://{0}.homolog.ralsazo.example/", domain);
                        else
                            return string.Format("https://{0}.dev.ralsazo.example/", domain);
                case ApplicationEnvironmentEnum.Homologation:
                    return string.Format("https://{0}.homolog.ralsazo.example/", domain);
                // Production and any other value, such as Test, produce the main host with a
                // trailing slash.
                default:
                    return string.Format("https://{0}.ralsazo.example/", domain);
            }
        }

        public static string FormatOrEmpty(string value, string template = "")
        {
            // Without a template, the value is returned unchanged, with null turned into empty.
            if (string.IsNullOrEmpty(template))
            {
                if (!string.IsNullOrEmpty(value))
                    return value;

                return string.Empty;
            }

            // With a template, an empty value returns empty instead of the template with a blank;
            // FormatOrEmpty("12", "({0})") gives "(12)".
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            return string.Format(template, value);
        }

        public static string ImageFromUrlToBase64(string path)
        {
            // The data URI is labelled image/png whatever format the downloaded bytes are actually
            // in.
            const string mimeType = "image/png";
            using (WebClient wc = new WebClient())
            {
                // Download failures are not caught and reach the caller.
                var imageBytes = wc.DownloadData(path);
                string strBase64 = Convert.ToBase64String(imageBytes);
                return string.Format("data:{0};base64,{1}", mimeType, strBase64);
            }
        }

        public static bool CheckUrlImage(string path)
        {
            HttpWebResponse response = null;
            var request = (HttpWebRequest)WebRequest.Create(path);
            // HEAD asks only for headers, so the image body is not downloaded.
            request.Method = "HEAD";

            try
            {
                response = (HttpWebResponse)request.GetResponse();
                // Only status 200 counts. HttpWebRequest reports error statuses as WebException,
                // which the catch turns into false.
                return response != null ? response.StatusCode == HttpStatusCode.OK : false;
            }
            catch (WebException ex)
            {
                return false;
            }
            finally
            {
                // The response is closed whether or not the status check passed.
                if (response != null)
                    response.Close();
            }
        }

        /// <summary>
        /// Spells a positive amount in uppercase Portuguese words; for example, 1234.56 gives 'UM
        /// MIL E DUZENTOS E TRINTA E QUATRO REAIS E CINQUENTA E SEIS CENTAVOS'.
        /// </summary>
        public static string ValueInWords(decimal valor)
        {
            // Zero, negatives and amounts of 10^15 or more return a fixed message instead of
            // words.
            if (valor <= 0 | valor >= 1000000000000000)
                return "Valor não suportado pelo sistema";

            // Fixed 18-character layout: 15 integer digits, the separator at index 15, then two
            // cents digits, so every substring below lands on a known group.
            string strValor = valor.ToString("000000000000000.00");
            string extenso = string.Empty;

            // ctr visits 0, 3, 6, 9 and 12 for the trillion, billion, million, thousand and unit
            // groups. The pass at 15 reads the separator plus the cents, which converts to a
            // fraction that Escreva_parte scales by 100.
            for (int ctr = 0; ctr <= 15; ctr += 3)
            {
                extenso += Escreva_parte(Convert.ToDecimal(strValor.Substring(ctr, 3)));
                // A scale word is added only when the running text is non-empty. ' E ' is appended
                // only when some lower group is non-zero.
                if (ctr == 0 & extenso != string.Empty)
                {
                    if (Convert.ToInt32(strValor.Substring(0, 3)) == 1)
                        extenso = extenso + " TRILHÃO" + (Convert.ToDecimal(strValor.Substring(3, 12)) > 0 ? " E " : string.Empty);
                    else if (Convert.ToInt32(strValor.Substring(0, 3)) > 1)
                        extenso = extenso + " TRILHÕES" + (Convert.ToDecimal(strValor.Substring(3, 12)) > 0 ? " E " : string.Empty);
                }
                else if (ctr == 3 & extenso != string.Empty)
                {
                    if (Convert.ToInt32(strValor.Substring(3, 3)) == 1)
                        extenso = extenso + " BILHÃO" + (Convert.ToDecimal(strValor.Substring(6, 9)) > 0 ? " E " : string.Empty);
                    else if (Convert.ToInt32(strValor.Substring(3, 3)) > 1)
                        extenso = extenso + " BILHÕES" + (Convert.ToDecimal(strValor.Substring(6, 9)) > 0 ? " E " : string.Empty);
                }
                else if (ctr == 6 & extenso != string.Empty)
                {
                    if (Convert.ToInt32(strValor.Substring(6, 3)) == 1)
                        extenso = extenso + " MILHÃO" + (Convert.ToDecimal(strValor.Substring(9, 6)) > 0 ? " E " : string.Empty);
                    else if (Convert.ToInt32(strValor.Substring(6, 3)) > 1)
                        extenso += " MILHÕES" + (Convert.ToDecimal(strValor.Substring(9, 6)) > 0 ? " E " : string.Empty);
                }
                else if (ctr == 9 & extenso != string.Empty)
                    if (Convert.ToInt32(strValor.Substring(9, 3)) > 0)
                        extenso = extenso + " MIL" + (Convert.ToDecimal(strValor.Substring(12, 3)) > 0 ? " E " : string.Empty);

                if (ctr == 12)
                {
                    // Whole millions, billions or trillions take ' DE' before the currency word,
                    // so 1000000 gives 'UM MILHÃO DE REAIS'.
                    if (extenso.Length > 8)
                    {
                        if (extenso.Substring(extenso.Length - 6, 6) == "BILHÃO" | extenso.Substring(extenso.Length - 6, 6) == "MILHÃO")
                            extenso += " DE";
                        else if (extenso.Substring(extenso.Length - 7, 7) == "BILHÕES" | extenso.Substring(extenso.Length - 7, 7) == "MILHÕES" | extenso.Substring(extenso.Length - 8, 7) == "TRILHÕES")
                            extenso += " DE";
                        else if (extenso.Substring(extenso.Length - 8, 8) == "TRILHÕES")
                            extenso += " DE";
                    }

                    // REAL is used only when the integer part is exactly 1. An amount below 1 gets
                    // no currency word, so 0.50 gives just 'CINQUENTA CENTAVOS'.
                    if (Convert.ToInt64(strValor.Substring(0, 15)) == 1)
                        extenso += " REAL";
                    else if (Convert.ToInt64(strValor.Substring(0, 15)) > 1)
                        extenso += " REAIS";

                    // Joins reais and centavos only when both parts are present.
                    if (Convert.ToInt32(strValor.Substring(16, 2)) > 0 && extenso != string.Empty)
                        extenso += " E ";
                }

                if (ctr == 15)
                {
                    if (Convert.ToInt32(strValor.Substring(16, 2)) == 1)
                        extenso += " CENTAVO";
                    else if (Convert.ToInt32(strValor.Substring(16, 2)) > 1)
                        extenso += " CENTAVOS";
                }
            }

            return extenso;
        }

        /// <summary>
        /// Spells one group from 0 to 999. Values below 1 are cents and are scaled to 1 to 99
        /// first; zero returns empty.
        /// </summary>
        private static string Escreva_parte(decimal valor)
        {
            if (valor <= 0)
                return string.Empty;

            string[] centenas = { string.Empty, "CENTO", "DUZENTOS", "TREZENTOS", "QUATROCENTOS", "QUINHENTOS", "SEISCENTOS", "SETECENTOS", "OITOCENTOS", "NOVECENTOS" };
            string[] dezAteDezenove = { "DEZ", "ONZE", "DOZE", "TREZE", "QUATORZE", "QUINZE", "DEZESSEIS", "DEZESSETE", "DEZOITO", "DEZENOVE" };
            string[] dezenas = { string.Empty, string.Empty, "VINTE", "TRINTA", "QUARENTA", "CINQUENTA", "SESSENTA", "SETENTA", "OITENTA", "NOVENTA" };
            string[] unidades = { string.Empty, "UM", "DOIS", "TRÊS", "QUATRO", "CINCO", "SEIS", "SETE", "OITO", "NOVE" };

            if (valor > 0 & valor < 1)
                valor *= 100;

            string strValor = valor.ToString("000");
            int centena = Convert.ToInt32(strValor.Substring(0, 1));
            int dezena = Convert.ToInt32(strValor.Substring(1, 1));
            int unidade = Convert.ToInt32(strValor.Substring(2, 1));
            // conector joins the hundreds to the tens. When there are units but no tens, as in
            // 205, the ' E ' comes from the units step instead, giving 'DUZENTOS E CINCO'.
            string conector = centena > 0 ? " E " : string.Empty;

            string montagem;
            // 100 alone is CEM; otherwise the hundred prefix is CENTO, so 115 gives 'CENTO E
            // QUINZE'.
            if (centena == 1)
                montagem = dezena + unidade == 0 ? "CEM" : "CENTO";
            else
                montagem = centenas[centena];

            // Tens of 1 pick the words for 10 to 19, which already include the unit, so the units
            // step below is skipped.
            if (dezena == 1)
                montagem += conector + dezAteDezenove[unidade];
            else if (dezena > 1)
                montagem += conector + dezenas[dezena];

            if (dezena != 1)
            {
                if (unidade != 0 & montagem != string.Empty)
                    montagem += " E ";

                montagem += unidades[unidade];
            }

            return montagem;
        }
    }
}
