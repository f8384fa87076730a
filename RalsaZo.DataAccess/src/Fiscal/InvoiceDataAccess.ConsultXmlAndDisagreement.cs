/*
 * Stores a received electronic invoice XML as an invoice manifest, and provides stored-procedure
 * access for invoice disagreement records and their control events. SaveConsultXML reads the
 * access key and either a summary (resNFe) or a full processed invoice (nfeProc) from the XML. It
 * links the manifest to an existing invoice and an existing manifest row, uploads the raw XML
 * once, inserts or updates the manifest, and adds a control entry for full invoices. The
 * disagreement methods each build Dapper DynamicParameters scoped to installAttributes.ClientId
 * and call a stored procedure through Database.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// The raw XML is parsed twice: once as an XmlDocument for the XPath access-key lookup, and
        /// once as an XDocument for the LINQ field extraction. The method returns the manifest as
        /// re-read from the database after saving.
        /// </summary>
        public InvoiceManifest SaveConsultXML(string xml)
        {
            // Matches on local name, so namespaces are ignored. A missing or empty element yields
            // DateTime.Today instead of failing. Otherwise Convert.ToDateTime parses the text
            // using the current culture.
            var getDateTime = new Func<IEnumerable<XElement>, string, DateTime>((elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value) ? DateTime.Today : Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            });
            
            // Returns the value of the first matching descendant in document order, or an empty
            // string when none exists. Because it searches all descendants, a nested element with
            // the same name can be the one picked.
            var getString = new Func<IEnumerable<XElement>, string, string>((elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? "" : elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            });

            // Takes the first infNFe element's Id attribute and strips "NFe". With no infNFe
            // element it returns an empty string.
            string getNfeKey(XDocument doc)
            {
                var ide = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe");
                return (ide == null ? "" : ide.Attribute("Id").Value).Replace("NFe", "");
            }
          
            var xmlDocument = new System.Xml.XmlDocument();

            xmlDocument.LoadXml(xml);

            // The chNFe node must exist, since InnerXml is read directly, and its text must hold
            // at least 34 characters for the fixed-position slices below.
            string accessKey = xmlDocument.SelectSingleNode("//*[local-name()='chNFe']").InnerXml; 
            // Fixed slices of the key: two characters from 0, two from 20, three from 22, nine
            // from 25. For example, digits "000001234" at positions 25–33 parse to invoice number
            // 1234.
            string ufSigla = accessKey.Substring(0, 2); 
            string modelo = accessKey.Substring(20, 2); 
            string serie = accessKey.Substring(22,3); 
            string numero = accessKey.Substring(25,9);

            var doc = XDocument.Parse(xml);
            int invoiceId = 0;

            InvoiceManifest invoiceManifest = new InvoiceManifest();

            // The raw text is searched, so the summary branch wins whenever "resNFe" appears
            // anywhere, even if "nfeProc" is also present. If neither marker appears, the empty
            // default manifest continues to the save steps.
            if (xml.Contains("resNFe"))
            {
                // Only the first resNFe element is used. All of its fields go through getString
                // and getDateTime, so missing values become empty strings or today's date.
                var resNFe = new
                {
                    resNFe = doc.Descendants().Where(x => x.Name.LocalName == "resNFe")
                             .Select(
                                x => new
                                {
                                    chNFe = getString(x.Descendants(), "chNFe"),
                                    CNPJ = getString(x.Descendants(), "CNPJ"),
                                    CPF = getString(x.Descendants(), "CPF"),
                                    xNome = getString(x.Descendants(), "xNome"),
                                    dhRecbto = getDateTime(x.Descendants(), "dhRecbto"),
                                    Ie = getString(x.Descendants(), "IE"),
                                    tpNf = getString(x.Descendants(), "tpNF"),
                                    dEmi = getDateTime(x.Descendants(), "dEmi"),
                                    cSitNFe = getString(x.Descendants(), "cSitNFe"),
                                    nProt = getString(x.Descendants(), "nProt"),
                                    vNF = getString(x.Descendants(), "vNF"),

                                }).FirstOrDefault(),
                };

                // Looks up an existing invoice by the access key taken from the summary body, not
                // the key found by the XPath search.
                invoiceId = this.InvoiceManifestGetInvoiceIDByDanfe(resNFe.resNFe.chNFe);

                // A summary is stored as pending with sequence 0. Key model "55" maps to NFe and
                // every other model maps to NFCe. With invariant culture, a vNF of "1500.75"
                // becomes 1500.75, and an empty vNF becomes 0.
                invoiceManifest = new InvoiceManifest()
                {
                    StateCode = int.Parse(ufSigla),
                    Cnpj = resNFe.resNFe.CNPJ,
                    Protocol = resNFe.resNFe.nProt,
                    InvoiceModel = int.Parse(modelo) == 55 ? (int)InvoiceModelEnum.NFe : (int)InvoiceModelEnum.NFCe,
                    Xml = xml,
                    InvoiceNumber = int.Parse(numero),
                    InvoiceSerie = int.Parse(serie),
                    InvoiceValue = !string.IsNullOrEmpty(resNFe.resNFe.vNF) ? double.Parse(resNFe.resNFe.vNF, System.Globalization.CultureInfo.InvariantCulture) : 0,
                    Danfe = resNFe.resNFe.chNFe,
                    IssueDate = resNFe.resNFe.dhRecbto,
                    SendStatusID = 63, //Pendente (NFe)
                    CurrentManifestSequence = 0,
                    Status = "Pendente",
                    InvoiceID = invoiceId,
                    SupplierName = !string.IsNullOrEmpty(resNFe.resNFe.xNome) ? resNFe.resNFe.xNome : "",
                };
            }
            else if (xml.Contains("nfeProc"))
            {
                // Each group matches only an element with the expected direct parent, such as emit
                // directly under infNFe, so elements with the same name elsewhere are skipped.
                // emit, ICMSTot and infProt must all be present, because their properties are read
                // without null checks below.
                var nfeProc = new
                {
                    chNFe = getNfeKey(doc),
                    ide = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide")
                     .Select(
                        x => new
                        {
                            mod = getString(x.Descendants(), "mod"),
                            dhEmi = getDateTime(x.Descendants(), "dhEmi"),
                        }).FirstOrDefault(),

                    Emit = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit")
                     .Select(
                        x => new
                        {
                            CNPJ = getString(x.Descendants(), "CNPJ"),
                            xNome = getString(x.Descendants(), "xNome"),
                            uf = getString(x.Descendants(), "uf")
                        }).FirstOrDefault(),
                    
                    ICMSTot = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot")
                     .Select(
                        x => new
                        {
                            vNF = double.Parse(getString(x.Descendants(), "vNF"), System.Globalization.CultureInfo.InvariantCulture),
                        }).FirstOrDefault(),
                    
                    infProt = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "protNFe" && x.Name.LocalName == "infProt")
                        .Select(x => new
                        {
                            nProt = getString(x.Descendants(), "nProt"),
                            dhRecbto = getDateTime(x.Descendants(), "dhRecbto"),
                            digVal = getString(x.Descendants(), "digVal")
                        }).FirstOrDefault(),
                };

                invoiceId = this.InvoiceManifestGetInvoiceIDByDanfe(nfeProc.chNFe);

                // A full processed invoice is saved as "Manifestada" with status 65. The issue
                // date comes from the protocol receipt time, not from dhEmi.
                invoiceManifest = new InvoiceManifest()
                {
                    StateCode = int.Parse(ufSigla),
                    Cnpj = nfeProc.Emit.CNPJ,
                    Protocol = nfeProc.infProt.nProt,
                    InvoiceModel = int.Parse(modelo) == 55 ? (int)InvoiceModelEnum.NFe : (int)InvoiceModelEnum.NFCe,
                    Xml = xml,
                    InvoiceNumber = int.Parse(numero),
                    InvoiceSerie = int.Parse(serie),
                    InvoiceValue = nfeProc.ICMSTot.vNF,
                    Danfe = nfeProc.chNFe,
                    IssueDate = nfeProc.infProt.dhRecbto,
                    SendStatusID = 65,
                    CurrentManifestSequence = 0,
                    Status = "Manifestada",
                    InvoiceID = invoiceId,
                    SupplierName = nfeProc.Emit.xNome,
                };
            }

            // Cleared on both paths, so saving never carries a last-manifest date from the XML.
            invoiceManifest.LastManifestDate = null;

            // A positive result from InvoiceManifestExists is used directly as the ID for
            // InvoiceManifestGet. Copying that ID makes the save below an update, and copying
            // XmlUrl stops the XML from being uploaded again.
            if (InvoiceManifestExists(invoiceManifest) > 0)
            {
                InvoiceManifest invoiceManifestFile = this.InvoiceManifestGet(InvoiceManifestExists(invoiceManifest));

                if (invoiceManifestFile != null)
                {
                    invoiceManifest.InvoiceManifestID = invoiceManifestFile.InvoiceManifestID;
                    invoiceManifest.XmlUrl = invoiceManifestFile.XmlUrl;
                }
            }

            if (!string.IsNullOrEmpty(invoiceManifest.Xml))
            {
                // The name is a timestamp to the millisecond, followed by a 32-character lowercase
                // GUID without hyphens and the suffix "_InvoiceManifest".
                var fileTitle = string.Format("{0}_{1}_InvoiceManifest", DateTime.Now.ToString("yyyyMMdd_HHmmssfff"), Guid.NewGuid().ToString().ToLower().Replace("-", ""));

                try
                {
                    // Upload happens only when no URL is stored yet, so an existing manifest keeps
                    // its original file.
                    if (string.IsNullOrEmpty(invoiceManifest.XmlUrl))
                    {
                        invoiceManifest.XmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.XmlInvoice, installAttributes.ClientId, fileTitle, invoiceManifest.Xml);
                    }
                }
                catch (Exception s3Erro)
                {
                    var s3ErrorMessage = string.Format("Invoice S3 Error -- Erro ao gravar Xml InvoiceManifest no S3 -- {0}", s3Erro.Message);
                    this.logger.WriteError(s3Erro, s3ErrorMessage, null, MethodBase.GetCurrentMethod());
                }
            }

            // The ID stays 0 only when no existing manifest was found. The control entry and the
            // final read use InvoiceManifestID, so it must be set once this step finishes.
            if (invoiceManifest.InvoiceManifestID == 0)
            {
                this.InvoiceManifestInsert(invoiceManifest);
            }
            else
            {
                invoiceManifest.InvoiceID = invoiceId;
                this.InvoiceManifestUpdate(invoiceManifest);
            }

            // Only full processed invoices get a control entry. It records status 65, response
            // code 135 and the install's current time.
            if (xml.Contains("nfeProc"))
            {
                var invoiceManifestControl = new InvoiceManifestControl()
                {
                    InvoiceManifestID = invoiceManifest.InvoiceManifestID,
                    Xml = invoiceManifest.Xml,
                    Protocol = invoiceManifest.Protocol,
                    SendStatusID = 65,
                    LastResponse = "Lote de evento processado. Evento registrado e vinculado a NFe.",
                    LastResponseCode = 135,
                    InstallID = installAttributes.ClientId,
                    EventDate = installAttributes.GetNow()
                };

                // Runs before the insert so it can act on the control entry before it is written.
                this.BeforeSaveInvoiceManifestControl(invoiceManifestControl);
                this.InvoiceManifestControlInsert(invoiceManifestControl);
            }

            return InvoiceManifestGet(invoiceManifest.InvoiceManifestID);
        }

        /// <summary>
        /// The new ID returned by the procedure is written back into the passed object.
        /// </summary>
        public void InvoiceDisagreementInsert(InvoiceDisagreement invoiceDisagreement)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("AccessKey", invoiceDisagreement.AccessKey);
            parameters.Add("InvoiceNumber", invoiceDisagreement.InvoiceNumber);
            parameters.Add("InvoiceSerie", invoiceDisagreement.InvoiceSerie);
            parameters.Add("Justification", invoiceDisagreement.Justification);
            parameters.Add("IssueDate", invoiceDisagreement.IssueDate);
            parameters.Add("DisagreementStatus", invoiceDisagreement.DisagreementStatus);
            // Insert always sends model 6 and ignores the object's InvoiceModel, while the update
            // sends the object's value.
            parameters.Add("InvoiceModel", 6);
            parameters.Add("XmlUrl", invoiceDisagreement.XmlUrl);
            parameters.Add("Sequence", invoiceDisagreement.Sequence);

            int invoiceDisagreementID = Database.ExecuteScalar("InvoiceDisagreementInsert", parameters, logger);
            invoiceDisagreement.InvoiceDisagreementID = invoiceDisagreementID;
        }
        
        public void InvoiceDisagreementUpdate(InvoiceDisagreement invoiceDisagreement)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InvoiceDisagreementID", invoiceDisagreement.InvoiceDisagreementID);
            parameters.Add("AccessKey", invoiceDisagreement.AccessKey);
            parameters.Add("InvoiceNumber", invoiceDisagreement.InvoiceNumber);
            parameters.Add("InvoiceSerie", invoiceDisagreement.InvoiceSerie);
            parameters.Add("Justification", invoiceDisagreement.Justification);
            parameters.Add("IssueDate", invoiceDisagreement.IssueDate);
            parameters.Add("DisagreementStatus", invoiceDisagreement.DisagreementStatus);
            parameters.Add("InvoiceModel", invoiceDisagreement.InvoiceModel);
            parameters.Add("XmlUrl", invoiceDisagreement.XmlUrl);
            parameters.Add("Sequence", invoiceDisagreement.Sequence);

            // The scalar result is discarded. The caller's object is not changed.
            Database.ExecuteScalar("InvoiceDisagreementUpdate", parameters, logger);
        }

        /// <summary>
        /// Reads two result sets: the first supplies the disagreement row and the second its
        /// control entries. The method returns null when the first set is empty, and the controls
        /// are attached only when a row exists.
        /// </summary>
        public InvoiceDisagreement InvoiceDisagreementGet(int invoiceDisagreementCteID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("InvoiceDisagreementID", invoiceDisagreementCteID);

            // 180 is passed through as the query's extra numeric argument.
            var result = Database.QueryMultiple<InvoiceDisagreement, InvoiceDisagreementControl>("InvoiceDisagreementGet", parameters, logger, 180);
            var item = result.Result1.FirstOrDefault();

            if (item != null)
            {
                item.InvoiceDisagreementControl = result.Result2;
            }

            return item;
        }

        /// <summary>
        /// Each optional field is sent only when it has a value, so nulls and empty strings are
        /// left out of the call instead of being passed as parameters. Returns whatever scalar the
        /// procedure yields.
        /// </summary>
        public int InvoiceDisagreementControlInsert(InvoiceDisagreementControl invoiceDisagreementControl)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InvoiceDisagreementID", invoiceDisagreementControl.InvoiceDisagreementID);

            if (invoiceDisagreementControl.EventDate != null)
            {
                parameters.Add("EventDate", invoiceDisagreementControl.EventDate);
            }
            if (!string.IsNullOrEmpty(invoiceDisagreementControl.LastResponse))
            {
                parameters.Add("LastResponse", invoiceDisagreementControl.LastResponse);
            }
            if (invoiceDisagreementControl.LastResponseCode != null)
            {
                parameters.Add("LastResponseCode", invoiceDisagreementControl.LastResponseCode);
            }
            if (invoiceDisagreementControl.SendStatusID != null)
            {
                parameters.Add("SendStatusID", invoiceDisagreementControl.SendStatusID);
            }
            if (!string.IsNullOrEmpty(invoiceDisagreementControl.XmlUrl))
            {
                parameters.Add("XmlUrl", invoiceDisagreementControl.XmlUrl);
            }
            if (!string.IsNullOrEmpty(invoiceDisagreementControl.Protocol))
            {
                parameters.Add("Protocol", invoiceDisagreementControl.Protocol);
            }
            if (invoiceDisagreementControl.CertificateValidity != null)
            {
                parameters.Add("CertificateValidity", invoiceDisagreementControl.CertificateValidity);
            }
            if (!string.IsNullOrEmpty(invoiceDisagreementControl.CertificateIssuer))
            {
                parameters.Add("CertificateIssuer", invoiceDisagreementControl.CertificateIssuer);
            }
            if (!string.IsNullOrEmpty(invoiceDisagreementControl.CertificateType))
            {
                parameters.Add("CertificateType", invoiceDisagreementControl.CertificateType);
            }
            if (!string.IsNullOrEmpty(invoiceDisagreementControl.CertificateSubject))
            {
                parameters.Add("CertificateSubject", invoiceDisagreementControl.CertificateSubject);
            }

            return Database.ExecuteScalar("InvoiceDisagreementControlInsert", parameters, logger);
        }

        /// <summary>
        /// Filters are added only when supplied, so omitting one leaves that criterion out of the
        /// procedure call. Paging uses the page and pageSize given: with defaults, page 1 holds up
        /// to 20 records.
        /// </summary>
        public PagedList<InvoiceDisagreement> InvoiceDisagreementPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? InvoiceNumberFrom = null, int? InvoiceNumberTo = null, DateTime? IssueDateFrom = null, DateTime? IssueDateTo = null, int? Status = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }
            if (InvoiceNumberFrom != null)
            {
                parameters.Add("InvoiceNumberFrom", InvoiceNumberFrom);
            }
            if (InvoiceNumberTo != null)
            {
                parameters.Add("InvoiceNumberTo", InvoiceNumberTo);
            }
            if (IssueDateFrom != null)
            {
                parameters.Add("IssueDateFrom", IssueDateFrom);
            }
            if (IssueDateTo != null)
            {
                parameters.Add("IssueDateTo", IssueDateTo);
            }
            if (Status != null)
            {
                parameters.Add("Status", Status);
            }

            // The page values are passed both as parameters and as arguments to ExecutePagedList,
            // which supplies the items and the total count.
            var result = Database.ExecutePagedList<InvoiceDisagreementPagedListRecord>("InvoiceDisagreementPagedList", page, pageSize, parameters, logger);
            var items = new List<InvoiceDisagreement>();

            // Copies ten fields from each record into a new InvoiceDisagreement. Control entries
            // are not loaded in list results.
            foreach (var item in result.Items)
            {
                items.Add(
                    new InvoiceDisagreement()
                    {
                        InvoiceDisagreementID = item.InvoiceDisagreementID,
                        AccessKey = item.AccessKey,
                        InvoiceNumber = item.InvoiceNumber,
                        InvoiceSerie = item.InvoiceSerie,
                        SendStatusID = item.SendStatusID,
                        Justification = item.Justification,
                        IssueDate = item.IssueDate,
                        DisagreementStatus = item.DisagreementStatus,
                        InvoiceModel = item.InvoiceModel,
                        XmlUrl = item.XmlUrl
                    });
            }

            // The total count comes from the paged query, not from the number of items on this
            // page.
            return new PagedList<InvoiceDisagreement>(page, pageSize, result.TotalItems, items);
        }
    }
}
