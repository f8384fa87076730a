/*
 * Imports a fiscal invoice from its XML. The base64 text is decoded as UTF-8, parsed into a nested
 * anonymous projection, checked against the configured company CNPJ, and then mapped onto an
 * Invoice with its items, per-item taxes, payments and protocol control data. Transaction natures,
 * payment types and catalog items are looked up through their own business classes, each built
 * with the shared installAttributes and logger. Order matters: items are resolved against the
 * catalog and a missing invoice ID is looked up before SaveInvoice runs, and control rows get the
 * invoice ID only after that save. Parse and lookup failures raise exceptions before SaveInvoice
 * is reached.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Financial;
using RalsaZo.Models.General;
using RalsaZo.Models.Tax;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region xml reader   
        /// <summary>
        /// xmlEncoded must be base64 of UTF-8 XML text, and it is decoded again at every use rather
        /// than once. orderID and invoiceID feed OriginKey and InvoiceID below, where an invoiceID
        /// of zero or less means none is known. orderOrigin is stored as OriginID. The method
        /// returns nothing. Its result is the saved invoice, or an InvalidOperationException when
        /// the issuer does not match the company.
        /// </summary>
        private void GenerateInvoiceNFCeFromXml(string xmlEncoded, int orderID, int invoiceID, InvoiceOriginEnum orderOrigin)
        {
            // Only objXml.Key reads this local function. Elements are matched by local name, so
            // the XML namespace does not matter, and the first infNFe in document order wins.
            // Replace strips every occurrence of the text, not just a prefix, so an Id of NFe123
            // yields 123. An infNFe without an Id attribute throws, because Attribute then returns
            // null.
            string getNfeKey(XDocument doc)
            {
                // Descendants walks the whole tree, so infNFe is found whether it sits under the
                // root directly or inside a wrapper element.
                var infNFe = doc.Descendants().Where(x => x.Name.LocalName == "infNFe").FirstOrDefault();
                // The access key is the infNFe Id attribute with the "NFe" prefix removed. It is
                // empty when infNFe is absent.
                return (infNFe == null ? "" : infNFe.Attribute("Id").Value).Replace("NFe", "");
            }
            // This fills objXml.Version. double.TryParse uses the current culture, and a failed
            // parse leaves 0 in the out value. A missing versao attribute throws, just as a
            // missing Id does above.
            double getNfeVersion(XDocument doc)
            {
                var infNFe = doc.Descendants().Where(x => x.Name.LocalName == "infNFe").FirstOrDefault();
                // A missing infNFe or an unparsable version yields 0.
                double.TryParse(infNFe == null ? "0.00" : infNFe.Attribute("versao").Value, out var doubleVersion);
                return doubleVersion;
            }
            // Returns the text of the first element in the given sequence whose local name
            // matches, or an empty string when none does. Callers pass x.Elements(), so only
            // direct children are searched. The lookup runs twice, once for the null test and once
            // for the value.
            Func<IEnumerable<XElement>, string, string> getString = (elements, name) =>
            {
                if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                    return "";
                return elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            };
            // A missing or empty element gives DateTime.Today, the current date at midnight,
            // instead of failing. Otherwise Convert.ToDateTime parses with the current culture. A
            // text that carries a UTC offset is converted to local time, so the stored hour can
            // differ from the one written in the XML.
            Func<IEnumerable<XElement>, string, DateTime> getDateTime = (elements, name) =>
            {
                if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value))
                    return DateTime.Today;
                return Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            };
            // A missing element gives 0. An element that is present but has empty or non-numeric
            // text makes Convert.ToInt32 throw a FormatException. This is used for codes such as
            // CFOP, CRT, cStat and the tax CST values.
            Func<IEnumerable<XElement>, string, int> getInt = (elements, name) =>
            {
                if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                    return 0;
                return Convert.ToInt32(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            };
            // As with getInt, only a missing element gives 0, and an empty element fails to
            // convert. This is used for the per-item tax amounts and the ICMSTot totals.
            Func<IEnumerable<XElement>, string, double> getDouble = (elements, name) =>
            {
                if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                    return 0d;
                // Element text is parsed with the invariant culture, since the XML always writes a
                // dot. The same rule applies to every qCom, vUnCom, vProd and vPag conversion below.
                return Convert.ToDouble(elements.FirstOrDefault(x => x.Name.LocalName == name).Value, System.Globalization.CultureInfo.InvariantCulture);
            };
            // Each section parses the decoded XML afresh and is fully materialized here by ToList,
            // First or FirstOrDefault, so format errors surface before the company check. Each
            // query anchors its element on the parent's local name, which keeps same-named
            // elements apart: vBC under ICMSTot never mixes with vBC under an item's ICMS.
            // Sections read with FirstOrDefault are null when absent, while ICMSTot and infNFeSupl
            // use First and throw when missing. Inside ide, integer fields run Convert.ToInt32 on
            // getString, so a missing cUF or tpNF becomes an empty string and throws.
            var objXml = new
            {
                Key = getNfeKey(XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded)))),
                Version = getNfeVersion(XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded)))),
                Ide = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide").Select(x =>
                new
                {
                    cUF = Convert.ToInt32(getString(x.Elements(), "cUF")),
                    cNF = getString(x.Elements(), "cNF"),
                    natOp = getString(x.Elements(), "natOp"),
                    mod = Convert.ToInt32(getString(x.Elements(), "mod")),
                    serie = getString(x.Elements(), "serie"),
                    nNF = Convert.ToInt64(getString(x.Elements(), "nNF")),
                    dhEmi = getDateTime(x.Elements(), "dhEmi"),
                    dhSaiEnt = getDateTime(x.Elements(), "dhSaiEnt"),
                    tpNF = Convert.ToInt32(getString(x.Elements(), "tpNF")),
                    idDest = Convert.ToInt32(getString(x.Elements(), "idDest")),
                    cMunFG = Convert.ToInt32(getString(x.Elements(), "cMunFG")),
                    tpImp = Convert.ToInt32(getString(x.Elements(), "tpImp")),
                    tpEmis = Convert.ToInt32(getString(x.Elements(), "tpEmis")),
                    cDV = Convert.ToInt32(getString(x.Elements(), "cDV")),
                    tpAmb = Convert.ToInt32(getString(x.Elements(), "tpAmb")),
                    finNFe = Convert.ToInt32(getString(x.Elements(), "finNFe")),
                    indFinal = Convert.ToInt32(getString(x.Elements(), "indFinal")),
                    indPres = Convert.ToInt32(getString(x.Elements(), "indPres")),
                    procEmi = Convert.ToInt32(getString(x.Elements(), "procEmi")),
                    verProc = getString(x.Elements(), "verProc"),
                    NFref = x.Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "NFref" && (x.Name.LocalName == "refNFe" || x.Name.LocalName == "RefNF" || x.Name.LocalName == "RefNFP")).Select(x =>
new
{
    refNFe = x.Name.LocalName == "refNFe" ? x.Value : ""
}
).ToList(),
                    dhCont = getDateTime(x.Elements(), "dhCont"),
                    xJust = getString(x.Elements(), "xJust")
                }
).FirstOrDefault(),
                Emit = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit").Select(x => new
                {
                    CNPJ = getString(x.Elements(), "CNPJ"),
                    CPF = getString(x.Elements(), "CPF"),
                    xNome = getString(x.Elements(), "xNome"),
                    xFant = getString(x.Elements(), "xFant"),
                    enderEmit = x.Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "emit" && x.Name.LocalName == "enderEmit").Select(x => new
                    {
                        xLgr = getString(x.Elements(), "xLgr"),
                        nro = getString(x.Elements(), "nro"),
                        xCpl = getString(x.Elements(), "xCpl"),
                        xBairro = getString(x.Elements(), "xBairro"),
                        cMun = getInt(x.Elements(), "cMun"),
                        xMun = getString(x.Elements(), "xMun"),
                        UF = getString(x.Elements(), "UF"),
                        CEP = getString(x.Elements(), "CEP"),
                        cPais = getInt(x.Elements(), "cPais"),
                        xPais = getString(x.Elements(), "xPais"),
                        fone = getString(x.Elements(), "fone"),
                    }
                    ).FirstOrDefault(),
                    IE = getString(x.Elements(), "IE"),
                    IEST = getString(x.Elements(), "IEST"),
                    IM = getString(x.Elements(), "IM"),
                    Email = getString(x.Elements(), "Email"),
                    CRT = getInt(x.Elements(), "CRT"),
                }
    ).FirstOrDefault(),
                Prod = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod").Select(x =>
                new
                {
                    cProd = getString(x.Elements(), "cProd"),
                    cEAN = getString(x.Elements(), "cEAN"),
                    xProd = getString(x.Elements(), "xProd"),
                    NCM = getString(x.Elements(), "NCM"),
                    CEST = getString(x.Elements(), "CEST"),
                    BenefitCode = getString(x.Elements(), "cBenef"),
                    EXTIPI = getInt(x.Elements(), "EXTIPI"),
                    CFOP = getInt(x.Elements(), "CFOP"),
                    uCom = getString(x.Elements(), "uCom"),

                    qCom = getString(x.Elements(), "qCom") == "" ? 0 : Convert.ToDouble(getString(x.Elements(), "qCom"), System.Globalization.CultureInfo.InvariantCulture),
                    vUnCom = getString(x.Elements(), "vUnCom") == "" ? 0 : Convert.ToDouble(getString(x.Elements(), "vUnCom"), System.Globalization.CultureInfo.InvariantCulture),
                    vProd = getString(x.Elements(), "vProd") == "" ? 0 : Convert.ToDouble(getString(x.Elements(), "vProd"), System.Globalization.CultureInfo.InvariantCulture),
                    vDesc = getString(x.Elements(), "vDesc") == "" ? 0 : Convert.ToDouble(getString(x.Elements(), "vDesc"), System.Globalization.CultureInfo.InvariantCulture),
                    vOutro = getString(x.Elements(), "vOutro") == "" ? 0 : Convert.ToDouble(getString(x.Elements(), "vOutro"), System.Globalization.CultureInfo.InvariantCulture),
                    vFrete = getString(x.Elements(), "vFrete") == "" ? 0 : Convert.ToDouble(getString(x.Elements(), "vFrete"), System.Globalization.CultureInfo.InvariantCulture),
                    vSeg = getString(x.Elements(), "vSeg") == "" ? 0 : Convert.ToDouble(getString(x.Elements(), "vSeg"), System.Globalization.CultureInfo.InvariantCulture),
                    cBarraOriginal = getString(x.Elements(), "cBarraOriginal"),
                    vTotTrib = getString(x.Elements(), "vTotTrib") == "" ? 0 : Convert.ToDouble(getString(x.Elements(), "vTotTrib"), System.Globalization.CultureInfo.InvariantCulture),
                    infAdProd = getString(x.Elements(), "infAdProd"),
                    Index = getInt(x.Elements(), "nItem")
                }
    ).ToList(),
                imposto = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto").Select(x =>
                new
                {
                    ICMS = x.Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "imposto" && x.Name.LocalName == "ICMS").Select(x => x.Elements().FirstOrDefault(y => y.HasElements) ?? x).Select(x => new
                    {
                        orig = getInt(x.Descendants(), "orig"),
                        CST = getInt(x.Elements(), "CST"),
                        modBC = getInt(x.Elements(), "modBC"),
                        modBCST = getInt(x.Elements(), "modBCST"),
                        motDesICMS = getInt(x.Elements(), "motDesICMS"),
                        vBC = getDouble(x.Elements(), "vBC"),
                        pICMS = getDouble(x.Elements(), "pICMS"),
                        vICMS = getDouble(x.Elements(), "vICMS"),
                        pRedBC = getDouble(x.Elements(), "pRedBC"),
                        vBCST = getDouble(x.Elements(), "vBCST"),
                        pICMSST = getDouble(x.Elements(), "pICMSST"),
                        vICMSST = getDouble(x.Elements(), "vICMSST"),
                        pRedBCST = getDouble(x.Elements(), "pRedBCST"),
                        vICMSSTRet = getDouble(x.Elements(), "vICMSSTRet"),
                        vBCSTRet = getDouble(x.Elements(), "vBCSTRet"),
                        pICMSSTRet = getDouble(x.Elements(), "pICMSSTRet"),
                        vICMSSTRet2 = getDouble(x.Elements(), "vICMSSTRet"),
                        pMVAST = getDouble(x.Elements(), "pMVAST"),
                        pCredSN = getDouble(x.Elements(), "pCredSN"),
                        vCredICMSSN = getDouble(x.Elements(), "vCredICMSSN"),
                        pDif = getDouble(x.Elements(), "pDif"),
                        vICMSDif = getDouble(x.Elements(), "vICMSDif"),
                        vICMSDeson = getDouble(x.Elements(), "vICMSDeson"),
                        vFCP = getDouble(x.Elements(), "vFCP"),
                        pFCP = getDouble(x.Elements(), "pFCP"),
                    }
                    ).FirstOrDefault(),
                    II = x.Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "imposto" && x.Name.LocalName == "II").Select(x => new
                    {
                        vBC = getDouble(x.Elements(), "vBC"),
                        vDespAdu = getDouble(x.Elements(), "vDespAdu"),
                        vII = getDouble(x.Elements(), "vII"),
                        vIOF = getDouble(x.Elements(), "vIOF")
                    }).FirstOrDefault(),
                    PIS = x.Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "imposto" && x.Name.LocalName == "PIS").Select(x => x.Elements().FirstOrDefault(y => y.HasElements) ?? x).Select(x => new
                    {
                        CST = getInt(x.Elements(), "CST"),
                        vBC = getDouble(x.Elements(), "vBC"),
                        pPIS = getDouble(x.Elements(), "pPIS"),
                        vPIS = getDouble(x.Elements(), "vPIS"),
                        qBCProd = getDouble(x.Elements(), "qBCProd"),
                        vAliqProd = getDouble(x.Elements(), "vAliqProd"),
                    }).FirstOrDefault(),
                    COFINS = x.Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "imposto" && x.Name.LocalName == "COFINS").Select(x => x.Elements().FirstOrDefault(y => y.HasElements) ?? x).Select(x => new
                    {
                        CST = getInt(x.Elements(), "CST"),
                        vBC = getDouble(x.Elements(), "vBC"),
                        pCOFINS = getDouble(x.Elements(), "pCOFINS"),
                        vCOFINS = getDouble(x.Elements(), "vCOFINS"),
                        qBCProd = getDouble(x.Elements(), "qBCProd"),
                        vAliqProd = getDouble(x.Elements(), "vAliqProd"),
                    }).FirstOrDefault()
                }
                ).ToList(),
                ICMSTot = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot").Select(x =>
                /* Descendants ICMSTot */
                new
                {
                    vBC = getDouble(x.Elements(), "vBC"),
                    vICMS = getDouble(x.Elements(), "vICMS"),
                    vICMSDeson = getDouble(x.Elements(), "vICMSDeson"),
                    vFCP = getDouble(x.Elements(), "vFCP"),
                    vBCST = getDouble(x.Elements(), "vBCST"),
                    vST = getDouble(x.Elements(), "vST"),
                    vProd = getDouble(x.Elements(), "vProd"),
                    vFrete = getDouble(x.Elements(), "vFrete"),
                    vSeg = getDouble(x.Elements(), "vSeg"),
                    vDesc = getDouble(x.Elements(), "vDesc"),
                    vII = getDouble(x.Elements(), "vII"),
                    vIPI = getDouble(x.Elements(), "vIPI"),
                    vIPIDevol = getDouble(x.Elements(), "vIPIDevol"),
                    vPIS = getDouble(x.Elements(), "vPIS"),
                    vCOFINS = getDouble(x.Elements(), "vCOFINS"),
                    vOutro = getDouble(x.Elements(), "vOutro"),
                    vNF = getDouble(x.Elements(), "vNF"),
                    vTotTrib = getDouble(x.Elements(), "vTotTrib")
                }
    ).First(),
                detPag = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "pag" && x.Name.LocalName == "detPag").Select(x =>
                new
                {
                    indPag = getInt(x.Elements(), "indPag"),
                    tPag = getString(x.Elements(), "tPag"),
                    vPag = Convert.ToDouble(getString(x.Elements(), "vPag"), System.Globalization.CultureInfo.InvariantCulture),
                    // The change (vTroco) sits in pag, beside the detPag lines
                    vTroco = getDouble(x.Parent.Elements(), "vTroco")
                }
    ).ToList(),
                infAdic = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "infAdic").Select(x =>
                new
                {
                    infAdFisco = getString(x.Elements(), "infAdFisco"),
                    infCpl = getString(x.Elements(), "infCpl")
                }
    ).FirstOrDefault(),
                infNFeSupl = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "NFe" && x.Name.LocalName == "infNFeSupl").Select(x =>
                new
                {
                    qrCode = getString(x.Elements(), "qrCode"),
                    urlChave = getString(x.Elements(), "urlChave"),
                }
    ).First(),
                infProt = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded))).Descendants().Where(x => !(x.Parent == null) && x.Parent.Name.LocalName == "protNFe" && x.Name.LocalName == "infProt").Select(x =>
                new
                {
                    tpAmb = Convert.ToInt32(getString(x.Elements(), "tpAmb")),
                    verAplic = getString(x.Elements(), "verAplic"),
                    chNFe = getString(x.Elements(), "chNFe"),
                    dhRecbto = getDateTime(x.Elements(), "dhRecbto"),
                    nProt = getString(x.Elements(), "nProt"),
                    digVal = getString(x.Elements(), "digVal"),
                    cStat = getInt(x.Elements(), "cStat"),
                    xMotivo = getString(x.Elements(), "xMotivo")

                }
    ).FirstOrDefault()
            };
            // Loads the company configuration stored under ID 1. Only its Cnpj is used in this
            // method, as the reference for the issuer check below.
            var config = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            // The import is rejected when the issuer CNPJ is empty, or when it differs from the
            // configured company CNPJ once that value is stripped of punctuation. So only
            // documents issued by this company pass. The configured value is normalized, but the
            // XML value is compared as it stands.
            if (!string.IsNullOrEmpty(objXml.Emit.CNPJ) && objXml.Emit.CNPJ != RalsaZo.Library.Text.RemoveSpecialCharacters(config.Cnpj, false, true, false, false, "") || string.IsNullOrEmpty(objXml.Emit.CNPJ))
            {
                // The message comes from _MSG_diff_company. This exception ends the import before
                // any Invoice is built.
                throw new InvalidOperationException(_MSG_diff_company);
            }
            // The invoice is filled field by field from objXml and nothing is read from an
            // existing record, so fields not set here keep the defaults of a new Invoice.
            var invoice = new Invoice();
            // The protocol block is cut out by splitting the decoded XML on the protNFe open and
            // close tags and taking the second piece. This relies on exactly one protNFe element
            // appearing after some leading text. Without protNFe there is no protocol.
            invoice.ProtocolXml = objXml.infProt != null ? @"<protNFe" + Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded)).Split(new[] { @"<protNFe", "</protNFe>" }, StringSplitOptions.RemoveEmptyEntries)[1] + "</protNFe>" : null;
            // nProt is the protocol number from infProt. Without infProt, both Protocol and
            // ProtocolXml stay null.
            invoice.Protocol = objXml.infProt != null ? objXml.infProt.nProt : null;
            // tpNF 1 maps to operation type 2, and any other value maps to 1.
            invoice.OperationTypeID = objXml.Ide.tpNF != 1 ? 1 : 2;
            // The enum value is stored as its integer.
            invoice.OriginID = (int)orderOrigin;
            // For the Montenotte origin with a known invoice, the origin key is the invoice ID. In
            // every other case it is the order ID.
            invoice.OriginKey = orderOrigin == InvoiceOriginEnum.Montenotte && invoiceID > 0 ? invoiceID : orderID;
            // A negative invoiceID is normalized to 0, which is the case handed to CheckExists
            // near the end.
            invoice.InvoiceID = invoiceID > 0 ? invoiceID : 0;
            // The environment code is taken from ide, not from the protocol block, although both
            // carry a tpAmb.
            invoice.Environment = objXml.Ide.tpAmb;
            invoice.StateCode = objXml.Ide.cUF;
            // cMunFG comes from ide and is kept separate from the issuer address city code, which
            // is read from enderEmit further down.
            invoice.CityCode = objXml.Ide.cMunFG;
            // nNF was parsed as a 64-bit integer, so long invoice numbers fit.
            invoice.InvoiceNumber = objXml.Ide.nNF;
            invoice.InvoiceSerie = objXml.Ide.serie;
            // Both dates come from getDateTime, so a missing dhSaiEnt is stored as today's date
            // rather than left empty.
            invoice.IssueDate = objXml.Ide.dhEmi;
            invoice.InputOutputDate = objXml.Ide.dhSaiEnt;
            // Model 55 maps to InvoiceModel 1, and everything else maps to 2.
            invoice.InvoiceModel = objXml.Ide.mod == 55 ? 1 : 2;
            // The totals come from the single ICMSTot under total, which First requires to exist.
            // Each total is 0 when its element is absent, and every amount is stored as read, not
            // recomputed from the items.
            invoice.Total = objXml.ICMSTot.vNF;
            invoice.ProductTotal = objXml.ICMSTot.vProd;
            invoice.Discount = objXml.ICMSTot.vDesc;
            invoice.Shipping = objXml.ICMSTot.vFrete;
            invoice.GeneralTaxes = objXml.ICMSTot.vOutro;
            invoice.Insurance = objXml.ICMSTot.vSeg;
            invoice.TotalTax = objXml.ICMSTot.vTotTrib;
            // Besides the mapped OperationTypeID above, the raw tpNF code is stored here as well.
            invoice.OperationTypeCode = objXml.Ide.tpNF;
            // indFinal and indPres are copied as their numeric codes.
            invoice.IsConsumer = objXml.Ide.indFinal;
            invoice.InvoiceConsumerPresenceCode = objXml.Ide.indPres;
            // infNFeSupl must exist, since its query used First. An absent qrCode element gives an
            // empty string here.
            invoice.QRCode = objXml.infNFeSupl.qrCode;
            // Only a single referenced document is carried into ReturnAccessKey. With zero or
            // several references, none is stored.
            if (objXml.Ide.NFref.Count() == 1)
            {
                // refNFe holds key text only when the reference was a refNFe element. A single
                // RefNF or RefNFP reference stores an empty string here.
                invoice.ReturnAccessKey = objXml.Ide.NFref[0].refNFe;
            }
            else
            {
                objXml.Ide.NFref.ForEach(x =>
                {
                });
            }
            // finNFe is stored as decimal text, so code 1 becomes the string "1".
            invoice.TargetIssueCode = objXml.Ide.finNFe.ToString();
            // The issuer data comes from the emit block of the XML rather than from the loaded
            // configuration, and only the CNPJ was checked to agree. Phone is read through
            // enderEmit, so an emit without enderEmit throws here.
            invoice.Company = new CompanyConfiguration()
            {
                OfficialName = objXml.Emit.xNome,
                Cnpj = objXml.Emit.CNPJ,
                Ie = objXml.Emit.IE,
                Phone = objXml.Emit.enderEmit.fone,
            };
            // The billing address is built from enderEmit. CityIbgeCode and CountryBacenCode come
            // from getInt and are 0 when absent. StateIbgeCode reuses the numeric cUF from ide,
            // because enderEmit holds only the UF letters.
            invoice.CompanyFatAddress = new CompanyAddress()
            {
                OfficialName = objXml.Emit.xNome,
                StreetName = objXml.Emit.enderEmit.xLgr,
                StreetNumber = objXml.Emit.enderEmit.nro,
                AddressComplement = objXml.Emit.enderEmit.xCpl,
                Quarter = objXml.Emit.enderEmit.xBairro,
                City = objXml.Emit.enderEmit.xMun,
                CityIbgeCode = objXml.Emit.enderEmit.cMun,
                StateUF = objXml.Emit.enderEmit.UF,
                CountryBacenCode = objXml.Emit.enderEmit.cPais,
                ZipCode = objXml.Emit.enderEmit.CEP,
                StateIbgeCode = objXml.Ide.cUF,
            };
            // All transaction natures are listed so that their CfopList entries can be matched
            // against the first item's CFOP below.
            var transactionNatureList = new TransactionNatureBusiness(installAttributes, logger).List();
            // The transaction nature is chosen from the CFOP of the first product only, so every
            // item is assumed to share that CFOP's nature. If no nature lists that CFOP,
            // FirstOrDefault returns null and the next line throws. An XML with no products fails
            // at Prod[0].
            invoice.TransactionNature = transactionNatureList.FirstOrDefault(x => x.CfopList.Any(y => y.TaxCfopID == objXml.Prod[0].CFOP));
            invoice.TransactionNatureID = invoice.TransactionNature.TransactionNatureID;
            // The match above comes from List(). It is reloaded through Get so that the full
            // record, including its CfopList, is the one used for the DefaultCfopID lookup.
            invoice.TransactionNature = new TransactionNatureBusiness(installAttributes, logger).Get(invoice.TransactionNatureID);
            // The CFOP is matched again in the CfopList of the reloaded record, so the stored
            // TaxCfopID equals Prod[0].CFOP. A reloaded list lacking that CFOP makes this line
            // throw.
            invoice.DefaultCfopID = invoice.TransactionNature.CfopList.FirstOrDefault(x => x.TaxCfopID == objXml.Prod[0].CFOP).TaxCfopID;
            // Items are rebuilt from scratch in the document order of the prod elements.
            invoice.Items = new List<InvoiceItem>();
            for (int i = 0; i < objXml.Prod.Count; i++)
            {
                var xItem = objXml.Prod[i];
                // Each item carries the XML values as read, and the four tax-share fields start at
                // 0. Item holds only the name, cProd as BarCode and the service flag, and the
                // catalog lookup near the end replaces it. InvoiceItemSequencial is the 1-based
                // position, so the third prod becomes item 3.
                var newItem = new InvoiceItem()
                {
                    Name = xItem.xProd,
                    GTIN = xItem.cEAN,
                    NcmCode = xItem.NCM,
                    CestCode = xItem.CEST,
                    BenefitCode = xItem.BenefitCode,
                    NcmExCode = xItem.EXTIPI,
                    TaxCfopCode = xItem.CFOP.ToString(),
                    Item = new Item() { Name = xItem.xProd, BarCode = xItem.cProd, IsService = invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe },
                    ItemUnit = new ItemUnit() { Code = xItem.uCom },
                    Amount = xItem.qCom,
                    Value = xItem.vUnCom,
                    Total = xItem.vProd,
                    FederalTax = 0,
                    ImportTax = 0,
                    StateTax = 0,
                    MunicipalTax = 0,
                    InvoiceItemSequencial = (i + 1)
                };
                // Taxes are paired with products by position, which assumes the i-th imposto
                // belongs to the i-th prod. Both lists are collected in document order from det
                // children, so each det must carry both elements.
                var taxs = objXml.imposto[i];
                // Each item gets its own tax list with at most one entry per tax, added in the
                // order ICMS, II, PIS, COFINS.
                newItem.InvoiceItemTaxList = new List<InvoiceItemTax>();
                // ICMS is null when the item's imposto has no ICMS child, and then neither
                // CstDigit nor an ICMS row is set.
                if (taxs.ICMS != null)
                {
                    // The ICMS query took the first child of ICMS that has children of its own,
                    // such as an ICMS00 group, and fell back to ICMS itself. orig was read through
                    // Descendants, and the other fields through the direct Elements of that group.
                    newItem.CstDigit = taxs.ICMS.orig;
                    // TaxTributeID 1 goes with the ICMS row, and 5, 2 and 3 go with II, PIS and
                    // COFINS below. The mode IDs are the XML modBC and modBCST codes shifted by
                    // one, so modBC 3 is stored as 4 and an absent modBC, read as 0, is stored as
                    // 1. The destination basis repeats vBC.
                    var newItemTax = new InvoiceItemTax()
                    {
                        TaxTributeID = 1,
                        Cst = taxs.ICMS.CST,
                        Name = "ICMS",
                        IcmsTaxModeID = taxs.ICMS.modBC + 1,
                        Bc = taxs.ICMS.vBC,
                        Aliq = taxs.ICMS.pICMS,
                        Tax = taxs.ICMS.vICMS,
                        FcpAliquote = taxs.ICMS.pFCP,
                        Fcp = taxs.ICMS.vFCP,
                        IcmsSTTaxModeID = taxs.ICMS.modBCST + 1,
                        AliquotModality = taxs.ICMS.pMVAST,
                        ReductionPercentual = taxs.ICMS.pRedBCST,
                        BcST = taxs.ICMS.vBCST,
                        AliquoteSubstitution = taxs.ICMS.pICMSST,
                        SubstituteTax = taxs.ICMS.vICMSST,
                        TaxExemptionValue = taxs.ICMS.vICMSDeson,
                        ExemptionCode = taxs.ICMS.motDesICMS,
                        DeferralAliquote = taxs.ICMS.pDif,
                        DeferralValue = taxs.ICMS.vICMSDif,
                        AliqCred = taxs.ICMS.pCredSN,
                        IcmsCred = taxs.ICMS.vCredICMSSN,
                        BasisDestinationCalculation = taxs.ICMS.vBC
                    };
                    newItem.InvoiceItemTaxList.Add(newItemTax);
                }
                // II is read without a group unwrap, and only its base vBC is carried into the
                // row.
                if (taxs.II != null)
                {
                    var newItemTax = new InvoiceItemTax()
                    {
                        TaxTributeID = 5,
                        Bc = taxs.II.vBC,
                        Name = "II",
                        BasisDestinationCalculation = taxs.II.vBC,
                    };
                    newItem.InvoiceItemTaxList.Add(newItemTax);
                }
                // PIS was unwrapped to its first child group, as ICMS was. A group without a base
                // or rate leaves vBC, pPIS and vPIS at 0.
                if (taxs.PIS != null)
                {
                    var newItemTax = new InvoiceItemTax()
                    {
                        TaxTributeID = 2,
                        Bc = taxs.PIS.vBC,
                        Cst = taxs.PIS.CST,
                        Name = "PIS",
                        Aliq = taxs.PIS.pPIS,
                        Tax = taxs.PIS.vPIS,
                        BasisDestinationCalculation = taxs.PIS.vBC,
                    };
                    newItem.InvoiceItemTaxList.Add(newItemTax);
                }
                // This uses the same mapping as PIS, with the COFINS rate and value.
                if (taxs.COFINS != null)
                {
                    var newItemTax = new InvoiceItemTax()
                    {
                        TaxTributeID = 3,
                        Bc = taxs.COFINS.vBC,
                        Cst = taxs.COFINS.CST,
                        Name = "COFINS",
                        Aliq = taxs.COFINS.pCOFINS,
                        Tax = taxs.COFINS.vCOFINS,
                        BasisDestinationCalculation = taxs.COFINS.vBC,
                    };
                    newItem.InvoiceItemTaxList.Add(newItemTax);
                }
                invoice.Items.Add(newItem);
            }
            // Payments are built in the order of the detPag elements, with any change entry placed
            // right after the first payment.
            invoice.Payments = new List<InvoicePayment>();
            var paymentTypes = new PaymentTypeBusiness(installAttributes, logger).List();
            // Payment entries with tPag 90 are skipped, so no payment row is created for them.
            foreach (var paymentXml in objXml.detPag.Where(x => x.tPag != "90"))
            {
                var payment = new InvoicePayment();
                payment.Value = paymentXml.vPag;
                // Payment codes map onto local payment type IDs. Any code not listed, including 05
                // and other numbers, falls back to type 1. A non-numeric tPag makes Int32.Parse
                // throw.
                switch (Int32.Parse(paymentXml.tPag))
                {
                    // Int32.Parse accepts the zero-padded codes of the XML, so "01" arrives as the
                    // integer 1 and matches this case.
                    case 01:
                        payment.PaymentTypeID = 1;//Dinheiro  
                        break;
                    case 02:
                        payment.PaymentTypeID = 4;//Cheque
                        break;
                    case 03:
                        payment.PaymentTypeID = 3; //Cartão de Crédito
                        break;
                    case 04:
                        payment.PaymentTypeID = 5; //Cartão de débito
                        break;
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        payment.PaymentTypeID = 2; //Vale-alimentação,Refeição,Presente,Combustível
                        break;
                    default:
                        payment.PaymentTypeID = 1; //Dinheiro
                        break;
                }
                // The payment is added before its change entry, so the negative value directly
                // follows it in the list.
                invoice.Payments.Add(payment);
                // For the consumer model (2) with change given, the negated change follows the
                // first payment as an entry of its own, typed by the same tPag: vPag 20.00 with
                // vTroco 5.00 gives 20.00 and -5.00.
                if (paymentXml.vTroco > 0 && paymentXml == objXml.detPag[0])
                {
                    if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
                    {
                        invoice.Payments.Add(new InvoicePayment { Value = paymentXml.vTroco * -1, PaymentTypeID = payment.PaymentTypeID });
                    }
                }
            }
            // No duplicates are read from the XML, so the list is left empty.
            invoice.Duplicates = new List<InvoiceDuplicate>();
            // Danfe holds the access key taken from the infNFe Id, not the chNFe in the protocol.
            invoice.Danfe = objXml.Key;
            // The full decoded XML, including any protocol part, is stored as text.
            invoice.Xml = Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded));
            // Contingency data is copied only when a justification text is present.
            if (!string.IsNullOrEmpty(objXml.Ide.xJust))
            {
                // dhCont goes through getDateTime, so a justification without dhCont stores
                // today's date.
                invoice.ContingencyDate = objXml.Ide.dhCont;
                invoice.ContingencyReason = objXml.Ide.xJust;
            }
            // CRT is 0 when emit lacks it.
            invoice.CompanyCrt = objXml.Emit.CRT;
            // The same fixed print orientation ID is assigned to every invoice imported here.
            invoice.PrintOrientationID = 21;
            // A control row is created only when the XML carries an infProt inside protNFe.
            if (objXml.infProt != null)
            {
                // The list holds exactly one entry. Its Xml is cut out of the decoded text by the
                // same split used for ProtocolXml.
                invoice.InvoiceControl = new List<InvoiceControl>() {
                new InvoiceControl()
                {
                    // cStat 100 maps to send status 61, and every other code maps to 58.
                    IssueDate = objXml.infProt.dhRecbto,
                    SendStatusID = objXml.infProt.cStat== 100 ?  61 :  58,
                    Xml = "<protNFe" + Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncoded)).Split(new string[] { @"<protNFe", "</protNFe>" }, StringSplitOptions.RemoveEmptyEntries)[1] + "</protNFe>",
                    Receipt = objXml.infProt.nProt,
                    LastResponse = objXml.infProt.xMotivo,
                    LastResponseCode =objXml.infProt.cStat ,
                }
            };
                // ApplicationID is set on that single entry after the list is built.
                invoice.InvoiceControl.First().ApplicationID = 1;
            }
            // This runs after invoice.Items is complete and before the save, so the items handed
            // to SaveInvoice already carry the catalog ItemID.
            foreach (var item in invoice.Items)
            {
                if (!string.IsNullOrEmpty(item.Item.BarCode))
                {
                    // TrimStart removes only leading zeros. A code made entirely of zeros becomes
                    // an empty string, and that empty string, not null, is what gets searched.
                    item.Item.BarCode = item.Item.BarCode.TrimStart('0');
                }
                // Each item is re-resolved against the catalog by its leading-zero-stripped
                // product code, for example "000123" becomes "123", or by its name when there is
                // no code. If autocomplete finds nothing, the item read from the XML is kept.
                item.Item = new ItemBusiness(installAttributes, logger).Autocomplete(item.Item.BarCode != null ? item.Item.BarCode : item.Item.Name, ItemAutocompleteOriginEnum.NFE, item.Item.IsService).FirstOrDefault() ?? item.Item;
                // ItemID comes from the catalog match. When nothing matched, it is whatever the
                // Item built from the XML holds.
                item.ItemID = item.Item.ItemID;
            }
            // An empty carrier record is attached, and no transport data is read from the XML.
            invoice.InvoiceCarrier = new InvoiceCarrier();

            // When no invoice ID was passed in, CheckExists supplies one, so re-importing the same
            // document can resolve to an existing record.
            if (invoice.InvoiceID == 0)
                invoice.InvoiceID = CheckExists(invoice, false);
            // A new InvoiceBusiness instance performs the save with the same installAttributes and
            // logger. The control step below reads invoice.InvoiceID after this call.
            new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);
            // Only the last control entry with status 61 (authorized, cStat 100) is persisted.
            // InvoiceControl is null when infProt is missing, and then nothing is saved here.
            if (invoice.InvoiceControl != null)
            {
                // Every control row gets the invoice ID first, so the row passed to
                // SaveInvoiceControl points at the saved invoice.
                invoice.InvoiceControl.ForEach(x => x.InvoiceID = invoice.InvoiceID);
                // When no row has status 61, LastOrDefault hands null to SaveInvoiceControl.
                new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoice.InvoiceControl.Where(x => x.SendStatusID == 61).LastOrDefault());
            }
        }
        #endregion
    }
}
