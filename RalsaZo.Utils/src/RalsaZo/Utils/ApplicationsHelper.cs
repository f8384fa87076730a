/*
 * More static helpers on the same partial class: checks on XML and GTIN strings, readable dumps of
 * ADO.NET and Dapper parameter lists for logging, and URLs, addresses, names and domains for each
 * business source. It also covers string cleanup, Brazilian local time by state code, random
 * passwords, signed JSON Web Tokens and a tolerant Base64 decoder. The URL builders share one
 * shape: a null domain returns null and the domain is trimmed and lowercased. Development and
 * Homologation then pick shared hosts before any source is considered, and otherwise the source ID
 * chooses a partner host, with the main host as fallback. GetNow and GetFormattedNow use the same
 * state-to-offset table.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Dapper;
using RalsaZo.Library;
using RalsaZo.Models.Common;

namespace RalsaZo.Utils
{
    public partial class Application
    {
        public static bool IsValidXml(string xml)
        {
            // Quick prefilter before parsing: the text must contain an element holding plain text
            // with no nested tags, such as '<a>x</a>'. A well-formed document made only of empty
            // or nested elements is rejected.
            var matchExpression = new System.Text.RegularExpressions.Regex("<\\w+>[^<]+</\\w+>");
            if (String.IsNullOrEmpty(xml) || !matchExpression.IsMatch(xml)) return false;

            try
            {
                // With XmlResolver set to null, LoadXml does not resolve external references; any
                // parse error means invalid.
                var doc = new System.Xml.XmlDocument { XmlResolver = null };
                doc.LoadXml(xml);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts any characters as long as the length is 8, 12, 13 or 14; null or empty is false.
        /// </summary>
        public static bool IsValidGtin(string gtin)
        {
            if (String.IsNullOrEmpty(gtin)) return false;

            if (gtin.Length != 8 && gtin.Length != 12 && gtin.Length != 13 && gtin.Length != 14) return false;

            return true;
        }

        public static string GetDbParameteresText(List<DbParameter> parameters)
        {
            System.Text.StringBuilder strParams = new System.Text.StringBuilder();
            foreach (DbParameter param in parameters)
            {
                if (strParams.Length > 0)
                    strParams.Append(", ");

                // Both null and DBNull print as null.
                if (param.Value == null || param.Value == DBNull.Value)
                    strParams.AppendFormat("{0}=null", param.ParameterName);
                else if (param.Value is System.Data.DataTable)
                {
                    strParams.AppendFormat("{0}=\r\n", param.ParameterName);
                    System.Data.DataTable tbl = (System.Data.DataTable)param.Value;
                    for (int row = 0; row < tbl.Rows.Count; row++)
                    {
                        // Row numbers are zero-based against the total count, so a two-row table
                        // prints 'row 0/2' and 'row 1/2'.
                        strParams.AppendFormat("[row {0}/{1} (", row, tbl.Rows.Count);
                        for (int col = 0; col < tbl.Columns.Count; col++)
                        {
                            if (col > 0)
                                strParams.Append(", ");

                            // Empty DataRow cells hold DBNull, which formats as an empty string,
                            // so such cells print as 'name=' with nothing after it.
                            if (tbl.Rows[row][col] != null)
                                strParams.AppendFormat("{0}={1}", tbl.Columns[col].ColumnName, tbl.Rows[row][col]);
                            else
                                strParams.AppendFormat("{0}=null", tbl.Columns[col].ColumnName);
                        }

                        strParams.Append(")]");
                    }

                    strParams.Append("\r\n");
                }
                else
                    strParams.AppendFormat("{0}={1}", param.ParameterName, param.Value);
            }

            return strParams.ToString();
        }

        /// <summary>
        /// Same text format as GetDbParameteresText, but each value is read from Dapper's
        /// DynamicParameters by name through Get&lt;object&gt;.
        /// </summary>
        public static string GetDapperParameteresText(DynamicParameters parameters)
        {
            System.Text.StringBuilder strParams = new System.Text.StringBuilder();
            foreach (var paramName in parameters.ParameterNames)
            {
                if (strParams.Length > 0)
                    strParams.Append(", ");

                var param = parameters.Get<object>(paramName);

                if (param == null || param == DBNull.Value)
                    strParams.AppendFormat("{0}=null", paramName);
                else if (param is System.Data.DataTable)
                {
                    strParams.AppendFormat("{0}=\r\n", paramName);
                    System.Data.DataTable tbl = (System.Data.DataTable)param;
                    for (int row = 0; row < tbl.Rows.Count; row++)
                    {
                        strParams.AppendFormat("[row {0}/{1} (", row, tbl.Rows.Count);
                        for (int col = 0; col < tbl.Columns.Count; col++)
                        {
                            if (col > 0)
                                strParams.Append(", ");

                            if (tbl.Rows[row][col] != null)
                                strParams.AppendFormat("{0}={1}", tbl.Columns[col].ColumnName, tbl.Rows[row][col]);
                            else
                                strParams.AppendFormat("{0}=null", tbl.Columns[col].ColumnName);
                        }

                        strParams.Append(")]");
                    }

                    strParams.Append("\r\n");
                }
                else
                    strParams.AppendFormat("{0}={1}", paramName, param);
            }

            return strParams.ToString();
        }

        public static string GetInstallUrl(string domain, ApplicationEnvironmentEnum environment, int sourceID)
        {
            if (domain == null)
                return null;

            domain = domain.Trim().ToLower();

            // Development and Homologation are checked before sourceID, so every source shares
            // those hosts. The remaining branches serve Production and any other value such as
            // Test or None, which is why BRABEDOR still picks its homolog partner host for a
            // non-Production value here. Source ID 89 is compared as a literal.
            if (environment == ApplicationEnvironmentEnum.Development)
                return "https://" + domain + ".dev.ralsazo.example";
            else if (environment == ApplicationEnvironmentEnum.Homologation)
                return "https://" + domain + ".homolog.ralsazo.example";
            else if (sourceID == BusinessSources.GESTAO_MEI)
                return "https://" + domain + ".parceiro-a.example";
            else if (sourceID == BusinessSources.WAVE)
                return "https://" + domain + ".parceiro-b.example";
            else if (sourceID == BusinessSources.CYLENO)
                return "https://" + domain + ".parceiro-c.example";
            else if (sourceID == BusinessSources.FENVALIX)
                return "https://" + domain + ".parceiro-d.example";
            else if (sourceID == BusinessSources.GESTOR_RECIFE)
                return "https://" + domain + ".parceiro-e.example";
            else if (sourceID == 89)
                return "https://" + domain + ".parceiro-f.example";
            else if (sourceID == BusinessSources.TERRA)
                return "https://" + domain + ".parceiro-g.example";
            else if (sourceID == BusinessSources.BRABEDOR)
                return environment != ApplicationEnvironmentEnum.Production ? "https://" + domain + ".parceiro-h-homolog.example" : "https://" + domain + ".parceiro-h.example";
            else if (sourceID == BusinessSources.CLARO)
                return "https://" + domain + ".parceiro-i.example";
            else
                return "https://" + domain + ".ralsazo.example";
        }

        public static string GetApiUrl(ApplicationEnvironmentEnum environment, int sourceID, int installID)
        {
            // sourceID matters only in the default branch, and installID only for Test; Test with
            // installID 42 gives a host beginning 'api-erp--42'.
            switch (environment)
            {
                case ApplicationEnvironmentEnum.Test:
                    return string.Format($"https://api-erp--{installID}.test.ralsazo.example");
                case ApplicationEnvironmentEnum.Development:
                    return "https://api-erp.dev.ralsazo.example";
                case ApplicationEnvironmentEnum.Homologation:
                    return "https://api-erp.homolog.ralsazo.example";
                default:
                    // Production, and any value without its own case, use the partner API host for
                    // WAVE and the main API host for every other source.
                    if (sourceID == BusinessSources.WAVE)
                        return "https://api-erp.parceiro-b.example";
                    return "https://api-erp.ralsazo.example";
            }
        }

        public static string RemoveSpecialCharacters(string str)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Keeps ASCII letters, digits and spaces only. Accented letters are dropped whole, so
            // 'São' becomes 'So' unless RemoveDiacritics runs first. A null string throws.
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == ' ')
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        public static string RemoveDiacritics(string text)
        {
            // FormD splits a letter like 'ã' into 'a' plus a combining tilde. Dropping
            // NonSpacingMark characters and recomposing with FormC turns 'Ação' into 'Acao'.
            var normalizedString = text.Normalize(System.Text.NormalizationForm.FormD);
            var stringBuilder = new System.Text.StringBuilder();

            foreach(char currentChar in normalizedString)
            {
                var unicodeCategory = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(currentChar);
                if (unicodeCategory != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(currentChar);
                }
            }

            return (stringBuilder.ToString().Normalize(System.Text.NormalizationForm.FormC));
        }

        /// <summary>
        /// Remove os caracteres que não são numeros da string 
        /// </summary>
        public static string OnlyNumbers(string str)
        {
            if (str == null)
                return null;

            // Char.IsDigit accepts any Unicode decimal digit, not only 0 to 9; '123.456-78' gives
            // '12345678'.
            return new string(str.Where(Char.IsDigit).ToArray());
        }

        public static DateTime GetNow(string stateUF, bool isEventDate = false)
        {
            // The result is UtcNow shifted to the state's wall-clock time. It keeps
            // DateTimeKind.Utc, so converting it again as if it were UTC would shift it twice.
            DateTime now = DateTime.UtcNow;

            // The state code is uppercased and trimmed, so ' am ' matches. A null code throws, and
            // unknown codes get the -3 hour offset.
            switch (stateUF.ToUpper().Trim())
            {
                // https://www.timeanddate.com/time/zone/brazil
                case "AM":
                // These states use UTC-4, AC uses UTC-5, and all others UTC-3. The offsets are
                // fixed and must stay in step with GetFormattedNow.
                case "RO":
                case "RR":
                case "MS":
                case "MT":
                    now = now.AddHours(-4);
                    break;
                case "AC":
                    now = now.AddHours(-5);
                    break;
                default:
                    now = now.AddHours(-3);
                    break;
            }

            // Event dates are pushed one minute past the computed local time.
            if (!isEventDate)
                return now;

            return now.AddMinutes(1);
        }

        /// <summary>
        /// Appends the offset for stateUF to dateNow, giving 'yyyy-MM-ddTHH:mm:ss-03:00' for a
        /// default state. dateNow is expected to already be that state's local time, as GetNow
        /// returns it.
        /// </summary>
        public static string GetFormattedNow(string stateUF, DateTime dateNow)
        {
            switch (stateUF.ToUpper().Trim())
            {
                // https://www.timeanddate.com/time/zone/brazil
                case "AM":
                case "RO":
                case "RR":
                case "MS":
                case "MT":
                    return @$"{dateNow.ToString("yyyy-MM-ddTHH:mm:ss")}-04:00";
                case "AC":
                    return @$"{dateNow.ToString("yyyy-MM-ddTHH:mm:ss")}-05:00";
                default:
                    return @$"{dateNow.ToString("yyyy-MM-ddTHH:mm:ss")}-03:00";
            }
        }

        public static string GetEcommerceUrl(string domain, ApplicationEnvironmentEnum environment, int sourceID)
        {
            if (domain == null)
                return null;

            domain = domain.Trim().ToLower();

            // Same order as GetInstallUrl, but with store hosts: shared dev and homolog store
            // hosts first, then a store host per source. BRABEDOR again picks its homolog store
            // host for any non-Production value that gets this far.
            if (environment == ApplicationEnvironmentEnum.Development)
                return "https://" + domain + ".shopping.dev.ralsazo.example";
            else if (environment == ApplicationEnvironmentEnum.Homologation)
                return "https://" + domain + ".shopping.homolog.ralsazo.example";
            else if (sourceID == BusinessSources.GESTAO_MEI)
                return "https://" + domain + ".shopping.parceiro-a.example";
            else if (sourceID == BusinessSources.WAVE)
                return "https://" + domain + ".loja.parceiro-b.example";
            else if (sourceID == BusinessSources.CYLENO)
                return "https://" + domain + ".loja.parceiro-c.example";
            else if (sourceID == BusinessSources.FENVALIX)
                return "https://" + domain + ".loja.parceiro-d.example";
            else if (sourceID == BusinessSources.GESTOR_RECIFE)
                return "https://" + domain + ".loja.parceiro-e.example";
            else if (sourceID == BusinessSources.VIVO)
                return "https://" + domain + ".loja.parceiro-f.example";
            else if (sourceID == BusinessSources.TERRA)
                return "https://" + domain + ".loja.parceiro-g.example";
            else if (sourceID == BusinessSources.BRABEDOR)
                return environment != ApplicationEnvironmentEnum.Production ? "https://" + domain + ".loja.parceiro-h-homolog.example" : "https://" + domain + ".loja.parceiro-h.example";
            else if (sourceID == BusinessSources.CLARO)
                return "https://" + domain + ".loja.parceiro-i.example";
            else
                return "https://" + domain + ".shopping.ralsazo.example";
        }

        /// <summary>
        /// Obtém o e-mail para redirecionamento de mensagens de envio de email
        /// </summary>
        public static string GetEmailRedirectClient(string domain, int sourceID)
        {
           // Environment plays no part here. A null domain yields an address with an empty local
           // part, since string concatenation treats null as empty.
           if (sourceID == BusinessSources.GESTAO_MEI)
                return domain + "@clientes.parceiro-a.example";
            else if (sourceID == BusinessSources.WAVE)
                return domain + "@clientes.parceiro-b.example";
            else if (sourceID == BusinessSources.CYLENO)
                return domain + "@clientes.parceiro-c.example";
            else if (sourceID == BusinessSources.FENVALIX)
                return domain + "@clientes.parceiro-d.example";
            else if (sourceID == BusinessSources.GESTOR_RECIFE)
                return domain + "@clientes.parceiro-e.example";
            else if (sourceID == BusinessSources.VIVO)
                return domain + "@clientes.parceiro-f.example";
            else if (sourceID == BusinessSources.TERRA)
                return domain + "@clientes.parceiro-g.example";
            else if (sourceID == BusinessSources.BRABEDOR)
                return domain + "@clientes.parceiro-h.example";
            else if (sourceID == BusinessSources.CLARO)
                return domain + "@clientes.parceiro-i.example";
            else
                return domain + "@clientes.ralsazo.example";
        }

        /// <summary>
        /// Obtém o nome da aplicação
        /// </summary>
        public static string GetApplicationName(int sourceID)
        {
            // Only four sources have their own names; all others, including sources with their own
            // hosts, fall back to the main product name.
            if (sourceID == BusinessSources.GESTAO_MEI)
                return "Parceiro A";
            else if (sourceID == BusinessSources.WAVE)
                return "Parceiro B";
            else if (sourceID == BusinessSources.CYLENO)
                return "Parceiro C";
            else if (sourceID == BusinessSources.CLARO)
                return "Parceiro I";
            else
                return "RalsaZo";
        }

        public static string GetApplicationEmail(int sourceID)
        {
            // Returns one contact mailbox per source; source ID 89 is compared as a literal, and
            // unlisted sources get the main address.
            if (sourceID == BusinessSources.GESTAO_MEI)
                return "parceiro-a@ralsazo.example";
            else if (sourceID == BusinessSources.WAVE)
                return "copiloto@parceiro-b.example";
            else if (sourceID == BusinessSources.CYLENO)
                return "contato@parceiro-c.example";
            else if (sourceID == BusinessSources.FENVALIX)
                return "contato@parceiro-d.example";
            else if (sourceID == 89)
                return "contato@parceiro-f.example";
            else if (sourceID == BusinessSources.TERRA)
                return "contato@parceiro-g.example";
            else if (sourceID == BusinessSources.BRABEDOR)
                return "contato@parceiro-h.example";
            else if (sourceID == BusinessSources.GESTOR_RECIFE)
                return "contato@parceiro-e.example";
            else if (sourceID == BusinessSources.CLARO)
                return "contato@parceiro-i.example";
            else
                return "ralsazo@erp.ralsazo.example";
        }

        public static string GetApplicationDomain(int sourceID)
        {
            // Returns only the suffix with its leading dot, ready to append to a subdomain;
            // environment is not considered.
            if (sourceID == BusinessSources.GESTAO_MEI)
                return ".parceiro-a.example";
            else if (sourceID == BusinessSources.WAVE)
                return ".parceiro-b.example";
            else if (sourceID == BusinessSources.CYLENO)
                return ".parceiro-c.example";
            else if (sourceID == BusinessSources.FENVALIX)
                return ".parceiro-d.example";
            else if (sourceID == BusinessSources.GESTOR_RECIFE)
                return ".parceiro-e.example";
            else if (sourceID == BusinessSources.VIVO)
                return ".parceiro-f.example";
            else if (sourceID == BusinessSources.TERRA)
                return ".parceiro-g.example";
            else if (sourceID == BusinessSources.BRABEDOR)
                return ".parceiro-h.example";
            else if (sourceID == BusinessSources.CLARO)
                return ".parceiro-i.example";
            else
                return ".ralsazo.example";
        }

        public static string GeneratePassword()
        {
            // 25 lowercase letters, with 'l' left out.
            const string chars = "abcdefghijkmnopqrstuvwxyz";
            using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                // Local function: four random bytes are read as an unsigned 32-bit value and
                // reduced modulo maxValue, giving 0 to maxValue-1.
                int Next(int maxValue)
                {
                    var bytes = new byte[4];
                    random.GetBytes(bytes);
                    return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
                }

                // The result is always ten characters: six letters, then four digits, each from
                // Next(9) and so from 0 to 8.
                return string.Empty + chars[Next(chars.Length)] + chars[Next(chars.Length)] + chars[Next(chars.Length)] + chars[Next(chars.Length)] + chars[Next(chars.Length)] + chars[Next(chars.Length)] + Next(9) + Next(9) + Next(9) + Next(9);
            }
        }

        public static string BuildJsonWebToken(Dictionary<string, string> keys, string secretKey)
        {
            // The secret is hashed with SHA-256 into a 32-byte key, so a verifier must hash the
            // same secret the same way before checking the signature.
            var sha512 = new System.Security.Cryptography.SHA256Managed();
            var secretKeySha512 = sha512.ComputeHash(System.Text.Encoding.UTF8.GetBytes(secretKey));

            var keyClaims = new System.Security.Claims.Claim[keys.Count];
            var index = 0;
            // Each dictionary entry becomes one claim in enumeration order, with the key as claim
            // type and the value as claim value.
            foreach (var kv in keys)
            {
                keyClaims[index] = new System.Security.Claims.Claim(kv.Key, kv.Value);
                index++;
            }

            var claims = keyClaims;
            // Tokens expire 30 minutes after creation and carry no issuer, audience or not-before
            // value.
            var expiration = DateTime.UtcNow.AddMinutes(30);

            // The algorithm URI is the HMAC-SHA256 identifier, which appears as HS256 in the token
            // header.
            var signingKey = new Microsoft.IdentityModel.Tokens.SigningCredentials(new Microsoft.IdentityModel.Tokens.SymmetricSecurityKey(secretKeySha512), "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256");
            var token = new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(issuer: null, audience: null, claims: claims, notBefore: null, expires: expiration, signingCredentials: signingKey);

            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            // WriteToken returns the compact header.payload.signature form.
            return handler.WriteToken(token);
        }

        public static bool TryFromBase64String(string base64, out string decodedString)
        {
            if (string.IsNullOrEmpty(base64))
            {
                decodedString = string.Empty;
                return false;
            }

            // Surrounding whitespace is trimmed before the length check; inner whitespace is left
            // in place.
            base64 = base64.Trim();

            // Unpadded input is rejected before decoding: 'YQ' fails here, while 'YQ==' decodes to
            // 'a'.
            if (base64.Length % 4 != 0)
            {
                decodedString = string.Empty;
                return false;
            }

            try
            {
                var decodedBytes = System.Convert.FromBase64String(base64);
                // Bytes are read as UTF-8; invalid sequences become replacement characters instead
                // of making the method return false.
                decodedString = System.Text.Encoding.UTF8.GetString(decodedBytes);
                return true;
            }
            catch (FormatException)
            {
                // Only FormatException is caught here, and every failure path leaves decodedString
                // empty rather than null.
                decodedString = string.Empty;
                return false;
            }
        }
    }
}
