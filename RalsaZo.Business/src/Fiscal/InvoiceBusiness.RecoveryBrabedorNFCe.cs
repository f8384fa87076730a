/*
 * Turns an NF-e or NFC-e XML document that carries a protNFe element into a stored Invoice for the
 * company whose configuration has ID 1. Local helper functions first read the whole document into
 * one anonymous snapshot. The method then checks the issuer's CNPJ against that company and maps
 * the header, totals, items, taxes, payments and protocol from the snapshot onto a new Invoice,
 * finding or creating catalog units and items along the way. A second pass over the items swaps
 * each one for its first autocomplete match. Only then does the duplicate check run, followed by
 * the save of the invoice and of one control row, which needs the InvoiceID that SaveInvoice
 * leaves on the invoice object.
 */
using FluentResults;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.General;
using RalsaZo.Models.Tax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        /// <summary>
        /// Builds and saves an Invoice from an NFe/NFC-e XML string issued by the current company,
        /// then returns the stored invoice reloaded by its ID. It throws InvalidOperationException
        /// when the issuer CNPJ is empty or differs from the company's, or when CheckExists finds
        /// the invoice already imported. Units and catalog items may be created before the
        /// duplicate check runs. With ignoreForBrabedor set, the first barcode lookup by cProd is
        /// skipped and a new item is always saved instead of reusing a matched one.
        /// </summary>
        private Invoice RecoveryBrabedorInvoiceNFCe(string xml, bool ignoreForBrabedor = false)
        {
            // Takes the first element named infNFe anywhere in the document, ignoring namespaces,
            // and strips "NFe" from its Id attribute. For example, Id "NFe3519..." gives
            // "3519...". With no infNFe element it returns an empty string; an infNFe element
            // without an Id attribute throws NullReferenceException.
            string getNfeKey(XDocument doc) { var elementMain = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe"); return elementMain == null ? "" : elementMain.Attribute("Id").Value.Replace("NFe", ""); }

            // Reads the versao attribute of the first infNFe element with double.TryParse under
            // the current culture. The result is 0 when infNFe is absent or the text does not
            // parse.
            double getNfeVersion(XDocument doc) { var elementMain = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe"); var nfeResult = 0.00; double.TryParse(elementMain == null ? "0.00" : elementMain.Attribute("versao").Value, out nfeResult); return nfeResult; }

            // Matches the first element whose local name equals name, so namespaced NF-e elements
            // are found without an XNamespace. A missing element yields an empty string rather
            // than null, which is why later string comparisons and ToString calls on these values
            // do not need null checks.
            Func<IEnumerable<XElement>, string, string> getString = (elements, name) => elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? "" : elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            // A missing element or an empty value yields DateTime.Today. Otherwise
            // Convert.ToDateTime parses under the current culture, so an offset value such as
            // "2019-05-10T14:30:00-03:00" is converted to local time. Malformed text throws
            // FormatException.
            Func<IEnumerable<XElement>, string, DateTime> getDateTime = (elements, name) => elements.FirstOrDefault(x => x.Name.LocalName == name) == null || String.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value) ? DateTime.Today : Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            // A missing element yields 0. Otherwise Convert.ToInt32 is applied, so "001" becomes 1
            // and a non-numeric value throws FormatException.
            Func<IEnumerable<XElement>, string, int> getInt = (elements, name) => elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? 0 : Convert.ToInt32(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            // Uses the invariant culture because NF-e amounts use a dot as the decimal separator,
            // for example "12.50" becomes 12.5. A missing element yields 0.
            Func<IEnumerable<XElement>, string, double> getFloat = (elements, name) => elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? 0.00D : Convert.ToDouble(elements.FirstOrDefault(x => x.Name.LocalName == name).Value, System.Globalization.CultureInfo.InvariantCulture);
            // Malformed XML throws here, before anything is read or saved.
            var xDoc = XDocument.Parse(xml);
            // Each section is found by its own local name and its parent's, so the same names
            // elsewhere in the document (for example tpAmb under infProt) are not picked up.
            // Single sections use FirstOrDefault and are null when absent. Prod and imposto are
            // lists in document order, one entry per det element, and later code pairs them by
            // index. Header and total fields are read from direct children with Elements(). Tax
            // fields are read with Descendants() because their values sit one level deeper, inside
            // a group element such as ICMS00 or PISAliq.
            var nfe = new
            {
                Key = getNfeKey(xDoc),
                Version = getNfeVersion(xDoc),
                Ide = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "infNFe") && x.Name.LocalName == "ide").Select(x =>
                   new {
                       cUF = getInt((IEnumerable<XElement>)x.Elements(), "cUF"),
                       natOp = getString((IEnumerable<XElement>)x.Elements(), "natOp"),
                       mod = getInt((IEnumerable<XElement>)x.Elements(), "mod"),
                       serie = getInt((IEnumerable<XElement>)x.Elements(), "serie"),
                       nNF = getInt((IEnumerable<XElement>)x.Elements(), "nNF"),
                       dhEmi = getDateTime((IEnumerable<XElement>)x.Elements(), "dhEmi"),
                       dhSaiEnt = getDateTime((IEnumerable<XElement>)x.Elements(), "dhSaiEnt"),
                       finNFe = getInt((IEnumerable<XElement>)x.Elements(), "finNFe"),
                       indFinal = getInt((IEnumerable<XElement>)x.Elements(), "indFinal"),
                       indPres = getInt((IEnumerable<XElement>)x.Elements(), "indPres"),
                       tpNF = getInt((IEnumerable<XElement>)x.Elements(), "tpNF"),
                       tpAmb = getInt((IEnumerable<XElement>)x.Elements(), "tpAmb"),
                       cMunFG = getInt((IEnumerable<XElement>)x.Elements(), "cMunFG"),
                       NFref = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "ide")) && (y.Name.LocalName == "NFref")).Select(y => (new
                       {
                           refNFe = getString((IEnumerable<XElement>)y.Elements(), "refNFe"),
                       })).ToList(),
                       dhCont = getDateTime((IEnumerable<XElement>)x.Elements(), "dhCont"),
                       xJust = getString((IEnumerable<XElement>)x.Elements(), "xJust")
                   }).FirstOrDefault(),
                Emit = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "infNFe") && x.Name.LocalName == "emit").Select(x =>
                  new {
                      CNPJ = getString((IEnumerable<XElement>)x.Elements(), "CNPJ"),
                      xNome = getString((IEnumerable<XElement>)x.Elements(), "xNome"),
                      xFant = getString((IEnumerable<XElement>)x.Elements(), "xFant"),
                      IE = getString((IEnumerable<XElement>)x.Elements(), "IE"),
                      CRT = getInt((IEnumerable<XElement>)x.Elements(), "CRT"),
                      enderEmit = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "emit")) && (y.Name.LocalName == "enderEmit")).Select(y => (new
                      {
                          xLgr = getString((IEnumerable<XElement>)y.Elements(), "xLgr"),
                          nro = getString((IEnumerable<XElement>)y.Elements(), "nro"),
                          xCpl = getString((IEnumerable<XElement>)y.Elements(), "xCpl"),
                          xBairro = getString((IEnumerable<XElement>)y.Elements(), "xBairro"),
                          cMun = getInt((IEnumerable<XElement>)y.Elements(), "cMun"),
                          xMun = getString((IEnumerable<XElement>)y.Elements(), "xMun"),
                          UF = getString((IEnumerable<XElement>)y.Elements(), "UF"),
                          CEP = getString((IEnumerable<XElement>)y.Elements(), "CEP"),
                          cPais = getInt((IEnumerable<XElement>)y.Elements(), "cPais"),
                          xPais = getString((IEnumerable<XElement>)y.Elements(), "xPais"),
                          fone = getString((IEnumerable<XElement>)y.Elements(), "fone")
                      })).FirstOrDefault()
                  }).FirstOrDefault(),
                Prod = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "det") && x.Name.LocalName == "prod").Select(x =>
                  new {
                      cProd = getString((IEnumerable<XElement>)x.Elements(), "cProd"),
                      cEAN = getString((IEnumerable<XElement>)x.Elements(), "cEAN"),
                      xProd = getString((IEnumerable<XElement>)x.Elements(), "xProd"),
                      NCM = getString((IEnumerable<XElement>)x.Elements(), "NCM"),
                      CEST = getString((IEnumerable<XElement>)x.Elements(), "CEST"),
                      CFOP = getInt((IEnumerable<XElement>)x.Elements(), "CFOP"),
                      uCom = getString((IEnumerable<XElement>)x.Elements(), "uCom"),
                      qCom = getFloat((IEnumerable<XElement>)x.Elements(), "qCom"),
                      vUnCom = getFloat((IEnumerable<XElement>)x.Elements(), "vUnCom"),
                      vProd = getFloat((IEnumerable<XElement>)x.Elements(), "vProd"),
                      cEANTrib = getString((IEnumerable<XElement>)x.Elements(), "cEANTrib"),
                      uTrib = getString((IEnumerable<XElement>)x.Elements(), "uTrib"),
                      qTrib = getFloat((IEnumerable<XElement>)x.Elements(), "qTrib"),
                      vUnTrib = getFloat((IEnumerable<XElement>)x.Elements(), "vUnTrib"),
                      indTot = getInt((IEnumerable<XElement>)x.Elements(), "indTot"),
                      EXTIPI = getInt((IEnumerable<XElement>)x.Elements(), "EXTIPI"),
                      BenefitCode = getString((IEnumerable<XElement>)x.Elements(), "cBenef")
                  }).ToList(),
                imposto = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "det") && x.Name.LocalName == "imposto").Select(x =>
                  new {
                      ICMS = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "imposto")) && (y.Name.LocalName == "ICMS")).Select(y => new {
                          orig = getInt((IEnumerable<XElement>)y.Descendants(), "orig"),
                          CST = getInt((IEnumerable<XElement>)y.Descendants(), "CST"),
                          modBC = getInt((IEnumerable<XElement>)y.Descendants(), "modBC"),
                          vBC = getFloat((IEnumerable<XElement>)y.Descendants(), "vBC"),
                          pICMS = getFloat((IEnumerable<XElement>)y.Descendants(), "pICMS"),
                          vICMS = getFloat((IEnumerable<XElement>)y.Descendants(), "vICMS"),
                          modBCST = getInt((IEnumerable<XElement>)y.Descendants(), "modBCST"),
                          pMVAST = getFloat((IEnumerable<XElement>)y.Descendants(), "pMVAST"),
                          pRedBCST = getFloat((IEnumerable<XElement>)y.Descendants(), "pRedBCST"),
                          vBCST = getFloat((IEnumerable<XElement>)y.Descendants(), "vBCST"),
                          pICMSST = getFloat((IEnumerable<XElement>)y.Descendants(), "pICMSST"),
                          vICMSST = getFloat((IEnumerable<XElement>)y.Descendants(), "vICMSST"),
                          pFCP = getFloat((IEnumerable<XElement>)y.Descendants(), "pFCP"),
                          vFCP = getFloat((IEnumerable<XElement>)y.Descendants(), "vFCP"),
                          vICMSDeson = getFloat((IEnumerable<XElement>)y.Descendants(), "vICMSDeson"),
                          motDesICMS = getInt((IEnumerable<XElement>)y.Descendants(), "motDesICMS"),
                          pDif = getFloat((IEnumerable<XElement>)y.Descendants(), "pDif"),
                          vICMSDif = getFloat((IEnumerable<XElement>)y.Descendants(), "vICMSDif"),
                          pCredSN = getFloat((IEnumerable<XElement>)y.Descendants(), "pCredSN"),
                          vCredICMSSN = getFloat((IEnumerable<XElement>)y.Descendants(), "vCredICMSSN")
                      }).FirstOrDefault(),
                      PIS = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "imposto")) && (y.Name.LocalName == "PIS")).Select(y => new {
                          CST = getInt((IEnumerable<XElement>)y.Descendants(), "CST"),
                          vBC = getFloat((IEnumerable<XElement>)y.Descendants(), "vBC"),
                          pPIS = getFloat((IEnumerable<XElement>)y.Descendants(), "pPIS"),
                          vPIS = getFloat((IEnumerable<XElement>)y.Descendants(), "vPIS")
                      }).FirstOrDefault(),
                      PISST = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "imposto")) && (y.Name.LocalName == "PISST")).Select(y => new {
                          vBC = getFloat((IEnumerable<XElement>)y.Descendants(), "vBC"),
                          pPIS = getFloat((IEnumerable<XElement>)y.Descendants(), "pPIS"),
                          qBCProd = getString((IEnumerable<XElement>)y.Descendants(), "qBCProd"),
                          vAliqProd = getFloat((IEnumerable<XElement>)y.Descendants(), "vAliqProd"),
                          vPIS = getFloat((IEnumerable<XElement>)y.Descendants(), "vPIS"),
                      }).FirstOrDefault(),
                      IPI = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "imposto")) && (y.Name.LocalName == "IPI")).Select(y => new {
                          clEnq = getString((IEnumerable<XElement>)y.Descendants(), "clEnq"),
                          CNPJProd = getString((IEnumerable<XElement>)y.Descendants(), "CNPJProd"),
                          cSelo = getString((IEnumerable<XElement>)y.Descendants(), "cSelo"),
                          qSelo = getInt((IEnumerable<XElement>)y.Descendants(), "qSelo"),
                          cEnq = getString((IEnumerable<XElement>)y.Descendants(), "cEnq"),
                          CST = getInt((IEnumerable<XElement>)y.Descendants(), "CST"),
                          vBC = getFloat((IEnumerable<XElement>)y.Descendants(), "vBC"),
                          pIPI = getFloat((IEnumerable<XElement>)y.Descendants(), "pIPI"),
                          vIPI = getFloat((IEnumerable<XElement>)y.Descendants(), "vIPI")
                      }).FirstOrDefault(),
                      COFINS = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "imposto")) && (y.Name.LocalName == "COFINS")).Select(y => new {
                          CST = getInt((IEnumerable<XElement>)y.Descendants(), "CST"),
                          vBC = getFloat((IEnumerable<XElement>)y.Descendants(), "vBC"),
                          pCOFINS = getFloat((IEnumerable<XElement>)y.Descendants(), "pCOFINS"),
                          vCOFINS = getFloat((IEnumerable<XElement>)y.Descendants(), "vCOFINS")
                      }).FirstOrDefault(),
                      COFINSST = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "imposto")) && (y.Name.LocalName == "COFINSST")).Select(y => new {
                          vBC = getFloat((IEnumerable<XElement>)y.Descendants(), "vBC"),
                          pCOFINS = getFloat((IEnumerable<XElement>)y.Descendants(), "pCOFINS"),
                          qBCProd = getString((IEnumerable<XElement>)y.Descendants(), "qBCProd"),
                          vAliqProd = getFloat((IEnumerable<XElement>)y.Descendants(), "vAliqProd"),
                          vCOFINS = getFloat((IEnumerable<XElement>)y.Descendants(), "vCOFINS"),
                      }).FirstOrDefault(),
                      ISSQN = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "imposto")) && (y.Name.LocalName == "ISSQN")).Select(y => new {
                          vBC = getFloat((IEnumerable<XElement>)y.Descendants(), "vBC"),
                          vAliq = getFloat((IEnumerable<XElement>)y.Descendants(), "vAliq"),
                          vISSQN = getFloat((IEnumerable<XElement>)y.Descendants(), "vISSQN"),
                          cMunFG = getInt((IEnumerable<XElement>)y.Descendants(), "cMunFG"),
                          cListServ = getString((IEnumerable<XElement>)y.Descendants(), "cListServ"),
                          vDeducao = getFloat((IEnumerable<XElement>)y.Descendants(), "vDeducao"),
                          vOutro = getFloat((IEnumerable<XElement>)y.Descendants(), "vOutro"),
                          vDescIncond = getFloat((IEnumerable<XElement>)y.Descendants(), "vDescIncond"),
                          vDescCond = getFloat((IEnumerable<XElement>)y.Descendants(), "vDescCond"),
                          vBCISSRET = getFloat((IEnumerable<XElement>)y.Descendants(), "vBCISSRET"),
                          vISSRET = getFloat((IEnumerable<XElement>)y.Descendants(), "vISSRET"),
                          indISS = getInt((IEnumerable<XElement>)y.Descendants(), "indISS"),
                          cServico = getString((IEnumerable<XElement>)y.Descendants(), "cServico"),
                          cMun = getInt((IEnumerable<XElement>)y.Descendants(), "cMun"),
                          cPais = getInt((IEnumerable<XElement>)y.Descendants(), "cPais"),
                          nProcesso = getInt((IEnumerable<XElement>)y.Descendants(), "nProcesso"),
                          indIncentivo = getInt((IEnumerable<XElement>)y.Descendants(), "indIncentivo")
                      }).FirstOrDefault(),
                      II = ((XContainer)x).Descendants().Where(y => ((y.Parent != null) && (y.Parent.Name.LocalName == "imposto")) && (y.Name.LocalName == "II")).Select(y => new {
                          vBC = getFloat((IEnumerable<XElement>)y.Descendants(), "vBC"),
                          vDespAdu = getFloat((IEnumerable<XElement>)y.Descendants(), "vDespAdu"),
                          vIOF = getFloat((IEnumerable<XElement>)y.Descendants(), "vIOF"),
                          vII = getFloat((IEnumerable<XElement>)y.Descendants(), "vII")
                      }).FirstOrDefault()
                  }).ToList(),
                ICMSTot = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "total") && x.Name.LocalName == "ICMSTot").Select(x =>
                  new {
                      vBC = getFloat((IEnumerable<XElement>)x.Elements(), "vBC"),
                      vICMS = getFloat((IEnumerable<XElement>)x.Elements(), "vICMS"),
                      vICMSDeson = getFloat((IEnumerable<XElement>)x.Elements(), "vICMSDeson"),
                      vBCST = getFloat((IEnumerable<XElement>)x.Elements(), "vBCST"),
                      vST = getFloat((IEnumerable<XElement>)x.Elements(), "vST"),
                      vProd = getFloat((IEnumerable<XElement>)x.Elements(), "vProd"),
                      vFrete = getFloat((IEnumerable<XElement>)x.Elements(), "vFrete"),
                      vSeg = getFloat((IEnumerable<XElement>)x.Elements(), "vSeg"),
                      vDesc = getFloat((IEnumerable<XElement>)x.Elements(), "vDesc"),
                      vII = getFloat((IEnumerable<XElement>)x.Elements(), "vII"),
                      vIPI = getFloat((IEnumerable<XElement>)x.Elements(), "vIPI"),
                      vPIS = getFloat((IEnumerable<XElement>)x.Elements(), "vPIS"),
                      vCOFINS = getFloat((IEnumerable<XElement>)x.Elements(), "vCOFINS"),
                      vOutro = getFloat((IEnumerable<XElement>)x.Elements(), "vOutro"),
                      vNF = getFloat((IEnumerable<XElement>)x.Elements(), "vNF"),
                      vTotTrib = getFloat((IEnumerable<XElement>)x.Elements(), "vTotTrib"),
                      vFCP = getFloat((IEnumerable<XElement>)x.Elements(), "vFCP"),
                      vFCPST = getFloat((IEnumerable<XElement>)x.Elements(), "vFCPST"),
                      vFCPSTRet = getFloat((IEnumerable<XElement>)x.Elements(), "vFCPSTRet"),
                      vIPIDevol = getFloat((IEnumerable<XElement>)x.Elements(), "vIPIDevol"),
                      vFCPUFDest = getFloat((IEnumerable<XElement>)x.Elements(), "vFCPUFDest"),
                      vICMSUFDest = getFloat((IEnumerable<XElement>)x.Elements(), "vICMSUFDest"),
                      vICMSUFRemet = getFloat((IEnumerable<XElement>)x.Elements(), "vICMSUFRemet"),
                      vBCST2 = getFloat((IEnumerable<XElement>)x.Elements(), "vBCST")
                  }).FirstOrDefault(),
                detPag = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "pag") && x.Name.LocalName == "detPag").Select(x =>
                  new {
                      indPag = getInt((IEnumerable<XElement>)x.Elements(), "indPag"),
                      tPag = getString((IEnumerable<XElement>)x.Elements(), "tPag"),
                      vPag = getFloat((IEnumerable<XElement>)x.Elements(), "vPag"),
                      // The change (vTroco) sits in pag, beside the detPag lines
                      vTroco = getFloat((IEnumerable<XElement>)x.Parent.Elements(), "vTroco")
                  }).ToList(),
                infAdic = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "infNFe") && x.Name.LocalName == "infAdic").Select(x =>
                  new {
                      infAdFisco = getString((IEnumerable<XElement>)x.Elements(), "infAdFisco"),
                      infCpl = getString((IEnumerable<XElement>)x.Elements(), "infCpl"),
                  }).FirstOrDefault(),
                infNFeSupl = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "NFe") && x.Name.LocalName == "infNFeSupl").Select(x =>
                  new {
                      qrCode = getString((IEnumerable<XElement>)x.Elements(), "qrCode"),
                      urlChave = getString((IEnumerable<XElement>)x.Elements(), "urlChave")
                  }).FirstOrDefault(),
                infProt = xDoc.Descendants().Where(x => (x.Parent != null && x.Parent.Name.LocalName == "protNFe") && x.Name.LocalName == "infProt").Select(x =>
                  new {
                      tpAmb = getInt((IEnumerable<XElement>)x.Elements(), "tpAmb"),
                      verAplic = getString((IEnumerable<XElement>)x.Elements(), "verAplic"),
                      chNFe = getString((IEnumerable<XElement>)x.Elements(), "chNFe"),
                      dhRecbto = getDateTime((IEnumerable<XElement>)x.Elements(), "dhRecbto"),
                      nProt = getString((IEnumerable<XElement>)x.Elements(), "nProt"),
                      digVal = getString((IEnumerable<XElement>)x.Elements(), "digVal"),
                      cStat = getInt((IEnumerable<XElement>)x.Elements(), "cStat"),
                      xMotivo = getString((IEnumerable<XElement>)x.Elements(), "xMotivo")
                  }).FirstOrDefault()
            };
            // Loads the company configuration with ID 1. It supplies the CNPJ for the issuer check
            // below and ImportXmlInStockMoves for newly created items.
            var company = new CompanyConfigurationBusiness(installAttributes, logger).Get(1);
            // The condition is true when the XML's CNPJ is empty, or when it differs from the
            // stored CNPJ after Text.RemoveSpecialCharacters has been applied to the stored one
            // only. The XML value is compared exactly as read.
            if ((!string.IsNullOrEmpty(nfe.Emit.CNPJ) && nfe.Emit.CNPJ != Text.RemoveSpecialCharacters(company.Cnpj)) || string.IsNullOrEmpty(nfe.Emit.CNPJ))
            {
                throw new InvalidOperationException(_MSG_diff_company);
            }
            var invoice = new Invoice();
            // Splitting on the opening tag name and the closing tag isolates the protocol
            // element's inner text. For "<nfeProc><NFe>..</NFe><protNFe
            // versao=\"4.00\"><infProt>..</infProt></protNFe></nfeProc>" the pieces are the
            // prefix, " versao=\"4.00\"><infProt>..</infProt>" and "</nfeProc>". Index 1 is the
            // middle piece, and the next line wraps it back into a complete element. If the XML
            // has no protNFe, there is no index 1 and the next line throws.
            var protNFeValue = xml.Split(new string[] { "<protNFe", "</protNFe>" }, StringSplitOptions.RemoveEmptyEntries);
            invoice.ProtocolXml = "<protNFe" + protNFeValue[1] + "</protNFe>";
            invoice.Protocol = nfe.infProt.nProt;
            // Inverts the document's tpNF into the invoice's own operation type: tpNF 1 gives 2,
            // and any other value, including 0 or a missing tag, gives 1. The raw tpNF is also
            // kept in OperationTypeCode.
            invoice.OperationTypeID = nfe.Ide.tpNF != 1 ? 1 : 2;
            invoice.OriginID = (int)InvoiceOriginEnum.XML;
            invoice.Environment = nfe.Ide.tpAmb;
            invoice.StateCode = nfe.Ide.cUF;
            invoice.CityCode = nfe.Ide.cMunFG;
            invoice.InvoiceNumber = nfe.Ide.nNF;
            invoice.InvoiceSerie = nfe.Ide.serie.ToString();
            invoice.IssueDate = nfe.Ide.dhEmi;
            invoice.InputOutputDate = nfe.Ide.dhSaiEnt;
            // Model 55 maps to 1 and every other model, such as 65, maps to 2. Later checks
            // against InvoiceModelEnum and the print orientation rely on this value.
            invoice.InvoiceModel = nfe.Ide.mod == 55 ? 1 : 2;
            // The invoice totals below come straight from ICMSTot. Any tag that is missing there
            // becomes 0 through getFloat.
            invoice.Total = nfe.ICMSTot.vNF;
            invoice.ProductTotal = nfe.ICMSTot.vProd;
            invoice.Discount = nfe.ICMSTot.vDesc;
            invoice.Shipping = nfe.ICMSTot.vFrete;
            invoice.GeneralTaxes = nfe.ICMSTot.vOutro;
            invoice.Insurance = nfe.ICMSTot.vSeg;
            invoice.TotalTax = nfe.ICMSTot.vTotTrib;
            invoice.OperationTypeCode = nfe.Ide.tpNF;
            invoice.IsConsumer = nfe.Ide.indFinal;
            invoice.InvoiceConsumerPresenceCode = nfe.Ide.indPres;
            invoice.QRCode = nfe.infNFeSupl.qrCode;
            // True only when tpAmb equals the Homologation value of EnumEnvironment; any other
            // environment code gives false.
            invoice.InHomologation = nfe.Ide.tpAmb == (int)RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration.EnumEnvironment.Homologation;
            // One NFref copies its key as is. With none, ReturnAccessKey is left untouched. With
            // several, each key is appended followed by ", ", so keys A and B give "A, B, "
            // (appending to a null string starts from empty).
            if (nfe.Ide.NFref.Count() == 1) invoice.ReturnAccessKey = nfe.Ide.NFref[0].refNFe; else nfe.Ide.NFref.ForEach(x => invoice.ReturnAccessKey += x.refNFe.ToString() + ", ");
            // finNFe is stored as text, so a missing tag becomes "0".
            invoice.TargetIssueCode = nfe.Ide.finNFe.ToString();
            // This issuer snapshot is built from the XML's emit section and is separate from the
            // configuration loaded above. Phone comes from enderEmit and is an empty string when
            // enderEmit has no fone tag.
            invoice.Company = new CompanyConfiguration()
            {
                OfficialName = nfe.Emit.xNome,
                Cnpj = nfe.Emit.CNPJ,
                Ie = nfe.Emit.IE,
                Phone = nfe.Emit.enderEmit.fone
            };
            // The state IBGE code comes from ide.cUF rather than from the address block, which
            // carries only the city code cMun.
            invoice.CompanyFatAddress = new CompanyAddress
            {
                OfficialName = nfe.Emit.xNome,
                StreetName = nfe.Emit.enderEmit.xLgr,
                StreetNumber = nfe.Emit.enderEmit.nro,
                AddressComplement = nfe.Emit.enderEmit.xCpl,
                Quarter = nfe.Emit.enderEmit.xBairro,
                City = nfe.Emit.enderEmit.xMun,
                CityIbgeCode = nfe.Emit.enderEmit.cMun,
                StateUF = nfe.Emit.enderEmit.UF,
                CountryBacenCode = nfe.Emit.enderEmit.cPais,
                ZipCode = nfe.Emit.enderEmit.CEP,
                StateIbgeCode = nfe.Ide.cUF
            };
            // Only the name is known at this point. GetTransactionNature works from this object.
            invoice.TransactionNature = new TransactionNature
            {
                Name = nfe.Ide.natOp
            };
            GetTransactionNature(invoice);
            // When the lookup above leaves TransactionNatureID at 0, buildInvoiceTransactionNature
            // is called to fill it instead.
            if (invoice.TransactionNatureID == 0)
                buildInvoiceTransactionNature(invoice);
            invoice.Items = new List<InvoiceItem>();
            // The index i does three jobs: it pairs each prod with the imposto at the same
            // position, it guards the CstID read, and it numbers items from 1 through
            // InvoiceItemSequencial.
            for (int i = 0; i < nfe.Prod.Count; i++)
            {
                var item = nfe.Prod[i];
                // Units are matched by the commercial unit text uCom. An unknown unit is saved as
                // a new, non-predefined unit before the invoice is known to be new.
                var unit = new ItemUnitBusiness(installAttributes, logger).GetByName(item.uCom);
                if (unit == null)
                {
                    var newUnit = new ItemUnit();
                    newUnit.ItemUnitID = 0;
                    // The same uCom text serves as both Code and Name of the new unit. ItemUnitID
                    // 0 marks it as new for Save.
                    newUnit.Code = newUnit.Name = item.uCom;
                    newUnit.IsPreDefined = false;
                    // The unit returned by Save is used only for newItem.ItemUnitID further down.
                    // The invoice item itself carries just the unit code.
                    unit = new ItemUnitBusiness(installAttributes, logger).Save(newUnit);
                }
                // Federal, import, state and municipal tax amounts start at 0. The nested Item and
                // ItemUnit are placeholders: Item holds cProd as its barcode and may be replaced
                // below by a stored item.
                var invoiceItem = new InvoiceItem()
                {
                    Name = item.xProd,
                    GTIN = item.cEAN,
                    NcmCode = item.NCM,
                    CestCode = item.CEST,
                    BenefitCode = item.BenefitCode,
                    NcmExCode = item.EXTIPI,
                    TaxCfopCode = item.CFOP.ToString(),
                    Item = new Item()
                    {
                        Name = item.xProd,
                        BarCode = item.cProd,
                        IsService = invoice.InvoiceModel == (int)RalsaZo.Models.Fiscal.InvoiceModelEnum.NFSe
                    },
                    ItemUnit = new ItemUnit()
                    {
                        Code = item.uCom
                    },
                    Amount = item.qCom,
                    Value = item.vUnCom,
                    Total = item.vProd,
                    FederalTax = 0,
                    ImportTax = 0,
                    StateTax = 0,
                    MunicipalTax = 0,
                    InvoiceItemSequencial = (i + 1)
                };
                // The supplier's product code cProd is tried first as a barcode, passed as both
                // arguments. A null result becomes 0.
                if (!ignoreForBrabedor)
                    invoiceItem.ItemID = new ItemDataAccess(installAttributes, logger).GetItemIDByBarcode(item.cProd, item.cProd) ?? 0;
                // Falls back to the EAN whenever the first lookup was skipped or found nothing. An
                // empty cEAN is still passed to the lookup.
                if (invoiceItem.ItemID <= 0)
                    invoiceItem.ItemID = new ItemDataAccess(installAttributes, logger).GetItemIDByBarcode(item.cEAN) ?? 0;
                // A nonzero ID loads the stored item for the invoice, and no catalog write happens
                // for this product. The else branch handles products with no barcode match.
                if (invoiceItem.ItemID != 0)
                    invoiceItem.Item = new ItemDataAccess(installAttributes, logger).GetForInvoice(invoiceItem.ItemID);
                else
                {
                    if (invoiceItem.ItemID <= 0)
                    {
                        // Next, looks for an item whose InternalCode equals cProd. A match sets
                        // the ID both on the invoice item and on its placeholder Item.
                        var checkTaxItem = new ItemDataAccess(installAttributes, logger).Export().FirstOrDefault(x => x.InternalCode == item.cProd);
                        if (checkTaxItem != null)
                            if (checkTaxItem?.ItemID != 0)
                                invoiceItem.ItemID = invoiceItem.Item.ItemID = checkTaxItem.ItemID;
                    }
                    // The NCM and CEST code lists are built from every product in the XML, not
                    // just the current one. The lookups that follow therefore return a superset,
                    // from which this product's entries are picked.
                    var ncmCodes = new List<string>();
                    nfe.Prod.ForEach(x =>
                    {
                        ncmCodes.Add(x.NCM.ToString());
                    });
                    var cestCodes = new List<string>();
                    nfe.Prod.ForEach(x =>
                    {
                        cestCodes.Add(x.CEST.ToString());
                    });
                    var ncmCollection = new NcmBusiness(installAttributes, logger).ListByCodeList(ncmCodes);
                    var cestCollection = new CestBusiness(installAttributes, logger).ListByCodeList(cestCodes);
                    // No match leaves ncm or cest null, so the new item's NcmID or CestID stays
                    // null.
                    var ncm = ncmCollection.Where(x => x.NcmCode == item.NCM.ToString()).FirstOrDefault();
                    var cest = cestCollection.Where(x => x.CestCode == item.CEST.ToString()).FirstOrDefault();
                    // The unit commercial value becomes the item's cost, and the sale value starts
                    // at zero. For example, vUnCom 12.5 gives Cost 12.5m.
                    var invoiceItemCost = (decimal)item.vUnCom;
                    // ItemID is nonzero here only when the InternalCode match above succeeded.
                    // CstID takes the ICMS origin digit of the matching imposto, or 0 when that
                    // entry or its ICMS group is missing. The barcode starts as the EAN.
                    var newItem = new Item
                    {
                        ItemID = invoiceItem.ItemID,
                        Name = item.xProd,
                        Cost = invoiceItemCost,
                        SaleValue = decimal.Zero,
                        ItemUnitID = unit != null ? unit.ItemUnitID : (int)ItemUnitDefaultEnum.UNIDADE,
                        ItemTypeID = (int)ItemTypeEnum.Simple,
                        InNf = true,
                        IsActive = true,
                        InBalance = false,
                        TaxItemTypeID = (int) TaxTribute.ICMS,
                        CstID = i < nfe.imposto.Count && nfe.imposto[i].ICMS != null ? nfe.imposto[i].ICMS.orig : 0,
                        NcmID = ncm?.NcmID,
                        CestID = cest?.CestID,
                        InStock = company.ImportXmlInStockMoves,
                        BarCode = item.cEAN
                    };
                    var ibsItem = new ItemBusiness(installAttributes, logger);
                    // When the EAN is empty or fails IsValidGtin and no item was matched, the
                    // supplier code is kept as InternalCode. A barcode is then generated as "2"
                    // followed by GetNewSystemBarcode formatted with FormatLength(12).
                    if (string.IsNullOrEmpty(newItem.BarCode) || !RalsaZo.Utils.Application.IsValidGtin(newItem.BarCode))
                    {
                        if (invoiceItem.ItemID <= 0)
                        {
                            newItem.InternalCode = item.cProd;
                            newItem.BarCode = $"2{ibsItem.GetNewSystemBarcode().FormatLength(12)}";
                        }
                    }
                    // With no ID yet, one more lookup by the chosen barcode (the EAN or the
                    // generated one) runs, and null becomes 0. With an ID, the stored InternalCode
                    // is copied so that saving newItem keeps it.
                    if (invoiceItem.ItemID <= 0)
                        invoiceItem.ItemID = ibsItem.GetItemIDByBarcode(newItem.BarCode).GetValueOrDefault();
                    else
                    {
                        newItem.InternalCode = ibsItem.Get(invoiceItem.ItemID).InternalCode;
                    }
                    // A positive ID reuses the stored item unless ignoreForBrabedor is set.
                    // Otherwise newItem is saved and its returned ID is taken.
                    if (invoiceItem.ItemID > 0 && !ignoreForBrabedor)
                        invoiceItem.Item = ibsItem.Get(invoiceItem.ItemID);
                    else
                    {
                        // Save returns the stored item, and its ItemID becomes the invoice item's
                        // ID. When ignoreForBrabedor forces this path with a matched ID, newItem
                        // carries that ID into Save.
                        invoiceItem.Item = ibsItem.Save(newItem);
                        invoiceItem.ItemID = invoiceItem.Item.ItemID;
                    }
                }
                // Indexing imposto by i assumes every det holds both prod and imposto. If there
                // are fewer imposto entries than products, this throws
                // ArgumentOutOfRangeException.
                var nfeImpost = nfe.imposto[i];
                // Tax entries are added in a fixed order: ICMS, II, PIS, COFINS. Each is added
                // only when its group is present.
                invoiceItem.InvoiceItemTaxList = new List<InvoiceItemTax>();
                if (nfeImpost.ICMS != null)
                {
                    // The origin digit is stored on the invoice item as well as, for new items, in
                    // CstID above.
                    invoiceItem.CstDigit = nfeImpost.ICMS.orig;
                    // Both base modes are shifted by one: modBC 3 gives IcmsTaxModeID 4, and a
                    // missing modBC (read as 0) gives 1. The same applies to modBCST.
                    // BasisDestinationCalculation repeats vBC, as it does for the other taxes.
                    var invoiceIcms = new InvoiceItemTax
                    {
                        TaxTributeID = (int)TaxTribute.ICMS,
                        Cst = nfeImpost.ICMS.CST,
                        Name = "ICMS",
                        IcmsTaxModeID = nfeImpost.ICMS.modBC + 1,
                        Bc = nfeImpost.ICMS.vBC,
                        Aliq = nfeImpost.ICMS.pICMS,
                        Tax = nfeImpost.ICMS.vICMS,
                        FcpAliquote = nfeImpost.ICMS.pFCP,
                        Fcp = nfeImpost.ICMS.vFCP,
                        IcmsSTTaxModeID = nfeImpost.ICMS.modBCST + 1,
                        AliquotModality = nfeImpost.ICMS.pMVAST,
                        ReductionPercentual = nfeImpost.ICMS.pRedBCST,
                        BcST = nfeImpost.ICMS.vBCST,
                        AliquoteSubstitution = nfeImpost.ICMS.pICMSST,
                        SubstituteTax = nfeImpost.ICMS.vICMSST,
                        TaxExemptionValue = nfeImpost.ICMS.vICMSDeson,
                        ExemptionCode = nfeImpost.ICMS.motDesICMS,
                        DeferralAliquote = nfeImpost.ICMS.pDif,
                        DeferralValue = nfeImpost.ICMS.vICMSDif,
                        AliqCred = nfeImpost.ICMS.pCredSN,
                        IcmsCred = nfeImpost.ICMS.vCredICMSSN,
                        BasisDestinationCalculation = nfeImpost.ICMS.vBC
                    };
                    invoiceItem.InvoiceItemTaxList.Add(invoiceIcms);
                }
                if (nfeImpost.II != null)
                {
                    // The II entry carries only its base, in both Bc and
                    // BasisDestinationCalculation.
                    var invoiceII = new InvoiceItemTax
                    {
                        TaxTributeID = (int)TaxTribute.II,
                        Bc = nfeImpost.II.vBC,
                        Name = "II",
                        BasisDestinationCalculation = nfeImpost.II.vBC
                    };
                    invoiceItem.InvoiceItemTaxList.Add(invoiceII);
                }
                if (nfeImpost.PIS != null)
                {
                    // PIS values come from whichever PIS group element is present, because the
                    // reader searches descendants.
                    var invoicePis = new InvoiceItemTax
                    {
                        TaxTributeID = (int)TaxTribute.PIS,
                        Bc = nfeImpost.PIS.vBC,
                        Cst = nfeImpost.PIS.CST,
                        Name = "PIS",
                        Aliq = nfeImpost.PIS.pPIS,
                        Tax = nfeImpost.PIS.vPIS,
                        BasisDestinationCalculation = nfeImpost.PIS.vBC
                    };
                    invoiceItem.InvoiceItemTaxList.Add(invoicePis);
                }
                if (nfeImpost.COFINS != null)
                {
                    // Built the same way as the PIS entry, from the COFINS group.
                    var invoiceConfins = new InvoiceItemTax
                    {
                        TaxTributeID = (int)TaxTribute.COFINS,
                        Bc = nfeImpost.COFINS.vBC,
                        Cst = nfeImpost.COFINS.CST,
                        Name = "COFINS",
                        Aliq = nfeImpost.COFINS.pCOFINS,
                        Tax = nfeImpost.COFINS.vCOFINS,
                        BasisDestinationCalculation = nfeImpost.COFINS.vBC
                    };
                    invoiceItem.InvoiceItemTaxList.Add(invoiceConfins);
                }
                invoice.Items.Add(invoiceItem);
            }
            var payments = new PaymentTypeBusiness(installAttributes, logger).List();
            invoice.Payments = new List<InvoicePayment>();
            foreach (var detPag in nfe.detPag)
            {
                // Payment lines with tPag "90" are skipped entirely, and so is their change entry.
                if (detPag.tPag != "90")
                {
                    var pay = new InvoicePayment();
                    pay.Value = detPag.vPag;
                    // Int32.Parse accepts the zero-padded codes, so "03" becomes 3 (CreditCard). A
                    // non-numeric tPag throws FormatException. Codes 10 to 13 map to Other, and
                    // any unlisted code, such as 5 or 99, falls through to Cash.
                    switch (Int32.Parse(detPag.tPag))
                    {
                        case 1:
                            pay.PaymentTypeID = (int)PaymentTypeEnum.Cash;
                            break;
                        case 2:
                            pay.PaymentTypeID = (int)PaymentTypeEnum.Cheque;
                            break;
                        case 3:
                            pay.PaymentTypeID = (int)PaymentTypeEnum.CreditCard;
                            break;
                        case 4:
                            pay.PaymentTypeID = (int)PaymentTypeEnum.DebitCard;
                            break;
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                            pay.PaymentTypeID = (int)PaymentTypeEnum.Other;
                            break;
                        default:
                            pay.PaymentTypeID = (int)PaymentTypeEnum.Cash;
                            break;
                    }
                    invoice.Payments.Add(pay);
                    // On an NFC-e with change, the negated change follows the first payment as an
                    // entry of its own, typed by the same tPag. Example: vPag 50 with vTroco 10
                    // yields a payment of 50 and a change entry of -10.
                    if (detPag.vTroco > 0 && invoice.InvoiceModel == (int) RalsaZo.Models.Fiscal.InvoiceModelEnum.NFCe && detPag == nfe.detPag[0])
                    {
                        invoice.Payments.Add(new InvoicePayment { Value = detPag.vTroco * -1, PaymentTypeID = pay.PaymentTypeID });
                    }
                }
            }
            // The duplicate list starts empty because nothing in the XML is mapped into it.
            invoice.Duplicates = new List<InvoiceDuplicate>();
            // Recomputes the same key stored in nfe.Key, the infNFe Id without "NFe", and stores
            // it as Danfe.
            invoice.Danfe = getNfeKey(xDoc);
            invoice.Xml = xml;
            // Contingency data is recorded only when a justification text exists. A missing dhCont
            // then becomes today's date through getDateTime.
            if (!String.IsNullOrEmpty(nfe.Ide.xJust))
            {
                invoice.ContingencyDate = nfe.Ide.dhCont;
                invoice.ContingencyReason = nfe.Ide.xJust;
            }
            invoice.CompanyCrt = nfe.Emit.CRT;
            // Model 55 prints as a portrait DANFE; every other model uses the 80 mm thermal
            // layout.
            invoice.PrintOrientationID = nfe.Ide.mod == 55 ? (int)PrintOrientationEnum.DANFE_Portrait : (int)PrintOrientationEnum.DANFE_Thermic_80mm;
            if (nfe.infProt != null)
            {
                // A single control row mirrors the protocol. cStat 100 maps to Authorized, and any
                // other status code maps to Rejection. The row reuses the protNFe text rebuilt
                // earlier.
                invoice.InvoiceControl = new List<InvoiceControl>
                {
                    new InvoiceControl
                    {
                        IssueDate = nfe.infProt.dhRecbto,
                        SendStatusID = nfe.infProt.cStat == 100 ? (int)InvoiceStatusEnum.Authorized : (int)InvoiceStatusEnum.Rejection,
                        Xml = "<protNFe" + protNFeValue[1] + "</protNFe>",
                        Receipt = nfe.infProt.nProt,
                        LastResponse = nfe.infProt.xMotivo,
                        LastResponseCode = nfe.infProt.cStat,
                        ApplicationID = (int)ApplicationEnum.RalsaZo
                    }
                };
            }
            // Second pass over all items, including those just saved to the catalog.
            foreach (var item in invoice.Items)
            {
                // Leading zeros are stripped, so "0007891234567890" becomes "7891234567890". An
                // all-zero barcode becomes an empty string, and because it is not null it is still
                // used as the search text instead of the name.
                if (!String.IsNullOrEmpty(item.Item.BarCode))
                    item.Item.BarCode = item.Item.BarCode.TrimStart(new char[] { '0' });
                // When autocomplete returns any result, the first one replaces the invoice item's
                // Item and ItemID. This can swap the item resolved or saved above for another
                // match.
                var items = new ItemBusiness(installAttributes, logger).Autocomplete(item.Item.BarCode != null ? item.Item.BarCode : item.Item.Name, ItemAutocompleteOriginEnum.OnInvoice, item.Item.IsService);
                if (items != null && items.Count > 0)
                {
                    item.Item = items.FirstOrDefault();
                    item.ItemID = item.Item.ItemID;
                }
            }
            invoice.InvoiceCarrier = new InvoiceCarrier();
            // Runs only after every item has been resolved. A positive count aborts before the
            // invoice is saved.
            if (CheckExists(invoice) > 0) throw new InvalidOperationException(_MSG_already_imported);
            invoice.IsImported = true;
            // The save goes through a new InvoiceBusiness instance. The InvoiceID read next is
            // whatever the invoice object holds after this call.
            new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);
            // Copies the saved invoice's ID onto each control row before one of them is stored.
            invoice.InvoiceControl.ForEach(x =>
            {
                x.InvoiceID = invoice.InvoiceID;
            });
            // Only the last Authorized control row is saved. With a rejected protocol,
            // LastOrDefault yields null, and null is what gets passed.
            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoice.InvoiceControl.Where(x => x.SendStatusID.GetValueOrDefault() == (int)InvoiceStatusEnum.Authorized).LastOrDefault());
            // Returns the stored invoice reloaded by ID instead of the object built here.
            return Get(invoice.InvoiceID);
        }
    }
}
