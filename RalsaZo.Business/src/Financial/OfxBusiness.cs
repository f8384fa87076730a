using RalsaZo.DataAccess.Financial;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using static RalsaZo.Library.Text;

namespace RalsaZo.Business.Financial
{
    /// <summary>
    ///     Lógica de negócio dos arquivos OFX.
    /// </summary>
    public class OfxBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;

        #region Constructors

        public OfxBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Public

        #region Import

        /// <summary>
        /// Importa o arquivo OFX e retorna o objeto resultado da importação.
        /// </summary>
        /// <param name="stream">Stream com o conteudo do arquivo ofx.</param>
        /// <returns>OfxFile resultante da importação.</returns>
        public OfxFile Import(Stream stream)
        {
            string ofxText = null;
            try
            {
                OfxFile resultFile = new OfxFile();
                byte[] arrayBuffer;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    arrayBuffer = memoryStream.ToArray();
                }
                // The stream is read from its current position to the end and is always decoded as
                // UTF-8.
                ofxText = Encoding.UTF8.GetString(arrayBuffer, 0, arrayBuffer.Length);
                ofxText = RemoveSpecialCharacters(ofxText);
                // These lines, with tabs and blank lines dropped, are only used by the
                // second-format branch of TransformOfxBaseText.
                string[] ofxContentBase = ofxText.Replace("\t", "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                string tmpData = string.Empty;

                //Extrai o código do banco do arquivo.
                tmpData = this.ExtractDataFromTag("<BANKID>", ofxText);

                //Caso não consiga extrair o código do banco, assume o BS2 como banco padrão.
                int bankNumber = 745;

                // TryParse writes 0 when it fails, so the default has to be set again. An absent
                // or empty tag keeps 745, and a non-numeric value such as "ABC" also ends at 745.
                if (!string.IsNullOrEmpty(tmpData) && !int.TryParse(tmpData, out bankNumber))
                {
                    bankNumber = 745;
                }

                resultFile.Bank = bankNumber;

                //Extrai a conta do arquivo.
                tmpData = this.ExtractDataFromTag("<ACCTID>", ofxText);
                tmpData = tmpData.Replace("-", "").Trim();
                // Hyphens are removed first. Then everything up to the first '/' is dropped and
                // only digits and dots remain, so "0001/12345-6" becomes "123456". Without a '/',
                // IndexOf gives -1 and the whole value is kept.
                resultFile.Account = Regex.Replace(tmpData.Substring(tmpData.IndexOf('/') + 1), "[^0-9.]", "");

                //Extrai a data inicial do arquivo.
                tmpData = this.ExtractDataFromTag("<DTSTART>", ofxText);
                // The tag value must start with yyyyMMdd, which is rearranged into "dd/MM/yyyy". A
                // value shorter than 8 characters makes Substring throw, and the outer catch wraps
                // that exception.
                resultFile.StartDate = tmpData.Length > 0 ? tmpData.Substring(6, 2) + "/" + tmpData.Substring(4, 2) + "/" + tmpData.Substring(0, 4) : string.Empty;
                DateTime parsedDate;
                // DateTime.TryParse uses the current culture, so the day-first string only passes
                // where that order is accepted. An empty date always fails here.
                if (!DateTime.TryParse(resultFile.StartDate, out parsedDate))
                {
                    throw new Exception($"O arquivo OFX possui data de inicio inválida \"{resultFile.StartDate}\".");
                }

                //Extrai a data final do arquivo.
                tmpData = this.ExtractDataFromTag("<DTEND>", ofxText);
                resultFile.EndDate = tmpData.Length > 0 ? tmpData.Substring(6, 2) + "/" + tmpData.Substring(4, 2) + "/" + tmpData.Substring(0, 4) : string.Empty;
                if (!DateTime.TryParse(resultFile.EndDate, out parsedDate))
                {
                    throw new Exception($"O arquivo OFX possui data de final inválida \"{resultFile.EndDate}\".");
                }

                //Busca a conta no banco de dados de acordo com os dados extraídos do arquivo.
                var erpAccount = new FinancialAccountBusiness(this.installAttributes, this.logger).GetByBankNumber(resultFile.Bank, resultFile.Account);
                if (erpAccount is null)
                {
                    throw new Exception("Conta referenciada no arquivo OFX inexistente");
                }

                //Preenche os dados da conta criando o objeto OfxAccount.
                this.SetAccountData(resultFile, erpAccount);

                // The DataSet is built after SetAccountData has run. TransformOfxBaseText
                // therefore receives the bank number from the ERP account, not the BANKID read
                // from the file, and its per-bank rewrites depend on that order.
                DataSet datasetOfx = new DataSet();
                datasetOfx.ReadXml(this.TransformOfxBaseText(ofxText, resultFile.Bank, ofxContentBase));
                // Only Tables[0] is read as the transaction list, and a file whose transform
                // yields no rows is rejected.
                if (datasetOfx.Tables.Count == 0 || datasetOfx.Tables[0].Rows.Count == 0)
                {
                    throw new Exception("O arquivo OFX não possui transações.");
                }

                resultFile.Entries = new OfxDataAccess(this.installAttributes, this.logger).LoadOfxEntriesFromXml(
                    resultFile.AccountID,
                    datasetOfx.Tables[0]);

                return resultFile;
            }
            catch (Exception ex)
            {
                // ofxText is still null when the failure happens before decoding, and the log then
                // carries no file text. Every exception, including the ones thrown above, leaves
                // as InvalidOperationException with the message prefixed.
                this.logger.WriteError(ex, $"Erro na importação do arquivo Ofx -- {ex.Message}", ofxText, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException($"Erro na importação do arquivo Ofx -- {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Importa o arquivo OFX com todos os dados e retorna o objeto resultado da importação.
        /// </summary>
        /// <param name="stream">Stream com o conteudo do arquivo ofx.</param>
        /// <returns>OfxFile resultante da importação.</returns>
        public OfxFile ImportFull(Stream stream)
        {
            if (!OfxHelper.IsOFX(stream))
            {
                // This check sits outside the try, so a rejected format is neither logged nor
                // wrapped in InvalidOperationException.
                throw new FileFormatException("Formato do arquivo inválido.");
            }
            string ofxText = null;
            try
            {
                OfxFile currentFile = new OfxFile();
                byte[] arrayBuffer;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    arrayBuffer = memoryStream.ToArray();
                }
                ofxText = Encoding.UTF8.GetString(arrayBuffer, 0, arrayBuffer.Length);
                ofxText = RemoveSpecialCharacters(ofxText);
                string[] ofxContentBase = ofxText.Replace("\t", "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                string tmpData = string.Empty;

                //Extrai o código do banco do arquivo.
                tmpData = this.ExtractDataFromTag("<BANKID>", ofxText);

                //Caso não consiga extrair o código do banco, assume o BS2 como banco padrão.
                int bankNumber = 745;

                if (!string.IsNullOrEmpty(tmpData) && !int.TryParse(tmpData, out bankNumber))
                {
                    bankNumber = 745;
                }

                currentFile.Bank = bankNumber;

                //Extrai a conta do arquivo.
                tmpData = this.ExtractDataFromTag("<ACCTID>", ofxText);
                tmpData = tmpData.Replace("-", "").Trim();
                currentFile.Account = Regex.Replace(tmpData.Substring(tmpData.IndexOf('/') + 1), "[^0-9.]", "");

                //Extrai a data inicial do arquivo.
                tmpData = this.ExtractDataFromTag("<DTSTART>", ofxText);
                currentFile.StartDate = tmpData.Length > 0 ? tmpData.Substring(6, 2) + "/" + tmpData.Substring(4, 2) + "/" + tmpData.Substring(0, 4) : string.Empty;
                DateTime parsedDate;
                if (!DateTime.TryParse(currentFile.StartDate, out parsedDate))
                {
                    throw new Exception($"O arquivo OFX possui data de inicio inválida \"{currentFile.StartDate}\".");
                }

                //Extrai a data final do arquivo.
                tmpData = this.ExtractDataFromTag("<DTEND>", ofxText);
                currentFile.EndDate = tmpData.Length > 0 ? tmpData.Substring(6, 2) + "/" + tmpData.Substring(4, 2) + "/" + tmpData.Substring(0, 4) : string.Empty;
                if (!DateTime.TryParse(currentFile.EndDate, out parsedDate))
                {
                    throw new Exception($"O arquivo OFX possui data de final inválida \"{currentFile.EndDate}\".");
                }

                //Busca a conta no banco de dados de acordo com os dados extraídos do arquivo.
                var erpAccount = new FinancialAccountBusiness(this.installAttributes, this.logger).GetByBankNumber(currentFile.Bank, currentFile.Account);
                if (erpAccount is null)
                {
                    throw new Exception("Conta referenciada no arquivo OFX inexistente");
                }

                //Preenche os dados da conta criando o objeto OfxAccount.
                this.SetAccountData(currentFile, erpAccount);

                DataSet datasetOfx = new DataSet();
                datasetOfx.ReadXml(this.TransformOfxBaseText(ofxText, currentFile.Bank, ofxContentBase));
                if (datasetOfx.Tables.Count == 0 || datasetOfx.Tables[0].Rows.Count == 0)
                {
                    throw new Exception("O arquivo OFX não possui transações.");
                }

                // Unlike Import, this load receives the whole file object. Each entry is then
                // stamped with the ERP bank, agency and formatted account that SetAccountData
                // stored.
                currentFile.Entries = new OfxDataAccess(this.installAttributes, this.logger).LoadOfxEntriesFullFromXml(currentFile, datasetOfx.Tables[0]);
                currentFile.Entries.ForEach(e =>
                {
                    e.AccountID = currentFile.AccountID;
                    e.BankID = currentFile.Bank;
                    e.Agency = currentFile.Agency;
                    e.Account = currentFile.Account;
                    // erpAccount.Bank was already dereferenced in SetAccountData, so only a null
                    // Slug reaches the fallback literal.
                    e.BankName = erpAccount.Bank.Slug ?? "BS2";
                });
                return currentFile;
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Erro na importação do arquivo Ofx -- {ex.Message}", ofxText, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException($"Erro na importação do arquivo Ofx -- {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Realiza as ações necessárias (Liquidar, Compensar, Conciliar) para atualizar um evento financeiro a partir de uma entrada do Ofx.
        /// </summary>
        /// <param name="ofxFileEntry">Entrada do Ofx com o evento financeiro a ser atualizado.</param>
        public void UpdateFinancialEvent(OfxFileEntry ofxFileEntry)
        {
            new OfxDataAccess(this.installAttributes, this.logger).UpdateFinancialEvent(ofxFileEntry);
        }

        /// <summary>
        /// Realiza o cadastro da Entrada Financeira.
        /// </summary>
        /// <param name="ofxFileEntry">Entrada do Ofx com os dados da Entrada Financeira a ser cadastrada.</param>
        public void InsertFinancialEntry(OfxFileEntry ofxFileEntry)
        {
            new OfxDataAccess(this.installAttributes, this.logger).InsertFinancialEntry(ofxFileEntry);
        }

        /// <summary>
        /// Realiza a exclusão da Entrada Financeira.
        /// </summary>
        /// <param name="entryID">EntryID da Entrada Financeira a ser excluída.</param>
        public void DeleteFinancialEntry(int entryID)
        {
            new OfxDataAccess(this.installAttributes, this.logger).DeleteFinancialEntry(entryID);
        }

        public int DiscarFileEntry(int accountID, string code, string date)
        {
            return new OfxDataAccess(installAttributes, logger).DiscardFileEntry(accountID, code, date);
        }
        public void RecoverFileEntry(int discardID)
        {
            new OfxDataAccess(installAttributes, logger).RecoverFileEntry(discardID);
        }

        public OfxFileEntry AcceptSuggestedEvent(OfxFileEntry ofxFileEntry)
        {
            return new OfxDataAccess(this.installAttributes, this.logger).AcceptSuggestedEvent(ofxFileEntry);
        }

        public void UnlinkFinancialEntry(int entryID)
        {
            new OfxDataAccess(this.installAttributes, this.logger).UnlinkFinancialEntry(entryID);
        }

        public OfxFileEntry AddFinancialEntry(OfxFileEntry ofxFileEntry)
        {
            return new OfxDataAccess(this.installAttributes, this.logger).AddFinancialEntry(ofxFileEntry);
        }

        #endregion

        #region Private

        /// <summary>
        ///     Obtém o valor que a tag possui.
        /// </summary>
        /// <param name="tagToSearch">Tag que será extraída.</param>
        /// <param name="fullText">Texto completo do arquivo onde será extraída a tag.</param>
        /// <returns>Valor da tag no arquivo Ofx.</returns>
        private string ExtractDataFromTag(string tagToSearch, string fullText)
        {
            // Only the first occurrence of the tag is read. The value ends at the first line break
            // or '<' and is trimmed, so both "<BANKID>0341\r\n" and "<BANKID>0341</BANKID>" give
            // "0341". An absent tag gives an empty string, never null.
            if (!fullText.Contains(tagToSearch))
            {
                return string.Empty;
            }

            var startIndex = fullText.IndexOf(tagToSearch);
            var subString = fullText.Substring(startIndex).Substring(tagToSearch.Length);
            if (subString.Contains("\r\n"))
            {
                subString = subString.Substring(0, subString.IndexOf("\r\n"));
            }

            if (subString.Contains("\n"))
            {
                subString = subString.Substring(0, subString.IndexOf("\n"));
            }

            if (subString.Contains("<"))
            {
                subString = subString.Substring(0, subString.IndexOf("<"));
            }

            return subString.Trim();
        }

        /// <summary>
        ///     Transforma o txt do arquivo ofx em um objeto Stream de acordo com o xml padrão do ofx.
        /// </summary>
        /// <param name="text">Texto do arquivo ofx.</param>
        /// <returns>Objeto Stream que pode ser lido pelo objeto "DataSet.ReadXml" posteriormente.</returns>
        private Stream TransformOfxBaseText(string text, int bankID, string[] ofxContentLines)
        {
            StreamWriter writer = new StreamWriter(new MemoryStream());

            // Files that already carry closing tags for TRNTYPE and DTPOSTED are edited as text.
            // Any other layout is rebuilt from the split lines by OfxFinancerData.
            if (text.IndexOf("</TRNTYPE>") != -1 && text.IndexOf("</DTPOSTED>") != -1) //1° Formato
            {
                if (bankID == 399)
                {
                    // Replace drops every identical copy at once, and each pass removes at least
                    // the first element, so the loop ends. Each <NAME> needs a later </NAME>, or
                    // the computed length goes negative and Substring throws.
                    while (text.IndexOf("<NAME>") != -1)
                    {
                        text = text.Replace(
                            text.Substring(
                                text.IndexOf("<NAME>"),
                                (text.IndexOf("</NAME>") + 7) - text.IndexOf("<NAME>")),
                            "");
                    }
                }

                // Only a DTUSER value of exactly 14 characters matches and is removed; values of
                // other lengths stay in the text.
                text = Regex.Replace(text, @"<DTUSER>..............</DTUSER>", "");
                // The text is cut to run from the first <STMTTRN> up to, but not including,
                // </BANKTRANLIST>, and is wrapped in one <root>. This keeps the header blocks out
                // of ReadXml. Both markers must exist or Substring throws.
                text = "<root>\n" + text.Substring(text.IndexOf("<STMTTRN>"), text.IndexOf("</BANKTRANLIST>") - text.IndexOf("<STMTTRN>")) + "</root>";

                text = text.Replace("[", "");
                text = text.Replace("]", "");

                // Removes each run made of a hyphen, any one character, a colon and "BRT".
                text = Regex.Replace(text, @"-.:BRT", "");

                // One REFNUM element is removed per pass, and each one needs its closing tag, as
                // with NAME above.
                while (text.IndexOf("<REFNUM>") != -1)
                {
                    text = text.Remove(text.IndexOf("<REFNUM>"), 
                        (text.IndexOf("</REFNUM>") + 9) - text.IndexOf("<REFNUM>"));
                }

                // Each posting date is cut to its first 8 characters, and shorter values stay
                // whole. The rewritten tag uses placeholder markers so this loop stops finding it;
                // they become DTPOSTED again only after the loop.
                while (text.IndexOf("<DTPOSTED>") != -1)
                {
                    string data = text.Substring(text.IndexOf("<DTPOSTED>") + 10, text.IndexOf("</DTPOSTED>") - text.IndexOf("<DTPOSTED>") - 10);
                    data = "<comeco_dt>" + data.Substring(0, data.Length > 8 ? 8 : data.Length) + "<fim_dt>";
                    text = text.Replace(text.Substring(text.IndexOf("<DTPOSTED>"), text.IndexOf("</DTPOSTED>") - text.IndexOf("<DTPOSTED>") + 10), data);
                }

                text = text.Replace("<comeco_dt>", "<DTPOSTED>");
                text = text.Replace("<fim_dt>", "</DTPOSTED>");
            
                writer.Write(text);
            }
            else //2° Formato
            {
                var transacoesTemp = new XElement(OfxFinancerData.ToXElement(ofxContentLines));
                var transactionsXml = transacoesTemp.ToString();
                // This literal is removed verbatim wherever it appears.
                transactionsXml = transactionsXml.Replace("100000[-03:EST]", "");
                // For bank 41, NAME is dropped only when MEMO is also present. For 745, a file
                // with NAME and no MEMO gets NAME renamed to MEMO, preceded by a CHECKNUM of 0.
                if (transactionsXml.IndexOf("<NAME>") != -1 && transactionsXml.IndexOf("<MEMO>") != -1 && bankID == 41)
                {
                    while (transactionsXml.IndexOf("<NAME>") != -1)
                    {
                        transactionsXml = transactionsXml.Replace(transactionsXml.Substring(transactionsXml.IndexOf("<NAME>"), (transactionsXml.IndexOf("</NAME>") + 7) - transactionsXml.IndexOf("<NAME>")), "");
                    }
                }
                else if (transactionsXml.IndexOf("<NAME>") != -1 && transactionsXml.IndexOf("<MEMO>") == -1 && bankID == 745)
                {
                    transactionsXml = Regex.Replace(transactionsXml, "<NAME>", "<CHECKNUM>0</CHECKNUM><MEMO>");
                    transactionsXml = Regex.Replace(transactionsXml, "</NAME>", "</MEMO>");
                }
                // Every comma in the XML becomes a dot, including decimal commas in amounts and
                // commas inside text fields.
                writer.Write(transactionsXml.Replace(",", "."));
            }

            // Flush pushes the buffered text into the MemoryStream, and the rewind lets ReadXml
            // start at the beginning. The writer is left undisposed, so the returned stream stays
            // open.
            writer.Flush();
            writer.BaseStream.Seek(0, SeekOrigin.Begin);

            return writer.BaseStream;
        }

        /// <summary>
        ///     Guarda informações da conta corrente do arquivo ofx.
        /// </summary>
        /// <param name="currentFile">Objeto que contem as informações do arquivo atualmente importado.</param>
        /// <param name="erpAccount">Conta corrente do erp.</param>
        private void SetAccountData(OfxFile currentFile, FinancialAccount erpAccount)
        {
            // int.Parse throws on a non-numeric BankNumber, and the caller's catch wraps it.
            currentFile.Bank = int.Parse(erpAccount.Bank.BankNumber);
            currentFile.AccountID = erpAccount.AccountID;
            // The digit is appended only when present: number "1234" with digit "5" gives
            // "1234-5", and with no digit "1234". Account likewise overwrites the digits-only
            // value parsed from the file.
            currentFile.Agency = erpAccount.AgencyNumber +
                                 (string.IsNullOrEmpty(erpAccount.AgencyDigit)
                                     ? string.Empty
                                     : "-" + erpAccount.AgencyDigit);
            currentFile.Account = erpAccount.AccountNumber +
                                  (string.IsNullOrEmpty(erpAccount.AccountDigit)
                                      ? string.Empty
                                      : "-" + erpAccount.AccountDigit);
        }

        #endregion

        #endregion
    }
}
