/*
 * Imports an NF-e or NFC-e document, received as base64-encoded XML, into the invoice model and
 * persists it. GenerateInvoiceNFeFromXml decodes and parses the XML, rejects it unless the core
 * sections exist, and copies every section it needs into one anonymous snapshot object built with
 * local lookup helpers. It then checks that the issuer CNPJ matches the configured company and
 * maps the snapshot onto a new Invoice with items, taxes, payments, duplicates, carrier and
 * protocol control. Next it resolves the transaction nature, catalog items and customer through
 * other business classes. It finishes with SaveInvoice, then hands the authorized control row,
 * stamped with the invoice ID, to SaveInvoiceControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Person;
using RalsaZo.Business.Tax;
using RalsaZo.Common;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.General;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Models.Configuration;
using Newtonsoft.Json;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Financial;
using RestSharp;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
using EnumPaymentType = RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal.EnumPaymentType;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region DANFE NFC-e
        #region Import based on XML
        /// <summary>
        /// Runs one XML import and returns nothing. orderOrigin is stored as OriginID, and
        /// orderOrigin, orderID and invoiceID together decide OriginKey and InvoiceID. A malformed
        /// document or one issued by another company is reported by throwing
        /// InvalidOperationException. Bad base64 or non-numeric codes surface as the conversion
        /// exceptions of the calls below. Every failure happens before SaveInvoice, so nothing is
        /// persisted.
        /// </summary>
        private void GenerateInvoiceNFeFromXml(string xmlEncoded, int orderID, int invoiceID, InvoiceOriginEnum orderOrigin)
        {
            // Lookup helpers used by every projection below. Each one takes the child elements of
            // a single node and matches by local name, so namespace prefixes in the XML do not
            // matter, and only the first matching child is read. getString returns an empty string
            // when the child is absent.
            Func<IEnumerable<XElement>, string, string> getString = (elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? "" : elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            };
            // A missing or empty date child yields DateTime.Today instead of throwing. Other text
            // goes to Convert.ToDateTime, which parses it with the current culture and converts a
            // timestamp carrying an offset, such as one ending in -03:00, to local time.
            Func<IEnumerable<XElement>, string, DateTime> getDateTime = (elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value) ? DateTime.Today : Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            };
            // An absent child gives 0. A present child with non-numeric text makes Convert.ToInt32
            // throw FormatException, which aborts the whole import.
            Func<IEnumerable<XElement>, string, int> getInt = (elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? 0 : Convert.ToInt32(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            };
            // Parses with the invariant culture, so a decimal point is expected whatever the
            // server culture is: "10.50" becomes 10.5. An absent child gives 0.
            Func<IEnumerable<XElement>, string, double> getDouble = (elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? 0 : Convert.ToDouble(elements.FirstOrDefault(x => x.Name.LocalName == name).Value, System.Globalization.CultureInfo.InvariantCulture);
            };
            // Reads the Id attribute of the first infNFe element and deletes every "NFe"
            // occurrence, so an Id made of "NFe" followed by digits yields just the digits. With
            // no infNFe the result is empty. An infNFe without an Id attribute throws when Value
            // is read.
            Func<XDocument, string> getNfeKey = doc =>
            {
                var inf = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe");
                return (inf == null ? "" : inf.Attribute("Id").Value).Replace("NFe", "");
            };
            // Returns the versao attribute of infNFe as a double, or 0 when there is no infNFe or
            // the text does not parse. This TryParse overload uses the current culture.
            Func<XDocument, double> getNfeVersion = doc =>
            {
                var inf = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe");
                double version = 0;
                double.TryParse((inf == null ? "0.00" : inf.Attribute("versao").Value), out version);
                return version;
            };
            // The bytes decoded from base64 are read as UTF-8 before parsing. Invalid base64
            // throws FormatException here, before any validation.
            byte[] data = Convert.FromBase64String(xmlEncoded);
            string xmlDecoded = Encoding.UTF8.GetString(data);

            XDocument document = XDocument.Parse(xmlDecoded);
            // Rejects the document unless all of these exist: infNFe with ide and emit children,
            // emit/enderEmit, at least one det holding prod and one holding imposto, and
            // total/ICMSTot. The mapping below reads these sections without null checks, so they
            // must be present. dest, entrega, transp, cobr, pag and protNFe stay optional and are
            // checked for null where they are used.
            if (!document.Descendants().Any(x => x.Name.LocalName == "infNFe")
                || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide")
                || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit")
                || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "emit" && x.Name.LocalName == "enderEmit")
                || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod")
                || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto")
                || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot"))
            {
                throw new InvalidOperationException(_MSG_invalid_xml);
            }

            // Snapshot of every section used later, built from anonymous types. Single sections
            // use FirstOrDefault and are null when absent. Repeating sections (Prod, imposto, Dup,
            // detPag) are lists that are empty when absent. Each section parses xmlDecoded again,
            // so the sections are independent trees. Ide, Emit and ICMSTot cannot be null here,
            // because the validation above requires the same elements these queries select.
            var resultXml = new
            {
                ChaveDeAcesso = getNfeKey(XDocument.Parse(xmlDecoded)),
                VersaoDeAcesso = getNfeVersion(XDocument.Parse(xmlDecoded)),
                Ide = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide").Select(x =>
                {
                    // Numeric ide codes go through getInt, so non-numeric text throws. nNF goes
                    // through getString and then Convert.ToInt64, so it must be numeric text. It
                    // is kept as a 64-bit number and later feeds InvoiceNumber and the duplicate
                    // descriptions. serie and finNFe stay text.
                    return new
                    {
                        cUF = getInt(x.Elements(), "cUF"),
                        natOp = getString(x.Elements(), "natOp"),
                        mod = getInt(x.Elements(), "mod"),
                        serie = getString(x.Elements(), "serie"),
                        nNF = Convert.ToInt64(getString(x.Elements(), "nNF")),
                        dhEmi = getDateTime(x.Elements(), "dhEmi"),
                        dhSaiEnt = getDateTime(x.Elements(), "dhSaiEnt"),
                        tpNF = getInt(x.Elements(), "tpNF"),
                        idDest = getInt(x.Elements(), "idDest"),
                        cMunFG = getInt(x.Elements(), "cMunFG"),
                        tpImp = getInt(x.Elements(), "tpImp"),
                        tpEmis = getInt(x.Elements(), "tpEmis"),
                        cDV = getInt(x.Elements(), "cDV"),
                        tpAmb = getInt(x.Elements(), "tpAmb"),
                        finNFe = getString(x.Elements(), "finNFe"),
                        indFinal = getInt(x.Elements(), "indFinal"),
                        indPres = getInt(x.Elements(), "indPres"),
                        NFref = x.Descendants().Where(n => n.Parent != null && n.Parent.Name.LocalName == "ide" && n.Name.LocalName == "NFref").Select(n =>
                        {
                            // Each NFref directly under ide becomes one entry holding its refNFe
                            // key, or an empty string when the reference has no refNFe child. The
                            // mapping later copies a key only when exactly one reference exists.
                            return new
                            {
                                refNFe = n.Elements().Where(i => i.Name.LocalName == "refNFe").FirstOrDefault() == null ? "" : n.Elements().Where(i => i.Name.LocalName == "refNFe").FirstOrDefault().Value
                            };
                        }).ToList(),
                        dhCont = getDateTime(x.Elements(), "dhCont"),
                        xJust = getString(x.Elements(), "xJust"),
                        verProc = getString(x.Elements(), "verProc")
                    };
                }).FirstOrDefault(),
                Emit = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit").Select(x =>
                {
                    return new
                    {
                        CNPJ = getString(x.Elements(), "CNPJ"),
                        xNome = getString(x.Elements(), "xNome"),
                        xFant = getString(x.Elements(), "xFant"),
                        enderEmit = XDocument.Parse(xmlDecoded).Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "emit" && i.Name.LocalName == "enderEmit").Select(i =>
                        {
                            // The enclosing query finds enderEmit by its parent's name across the
                            // whole document rather than under x, and takes the first match. With
                            // a single emit element that match is the issuer's own address.
                            return new
                            {
                                xLgr = getString(i.Elements(), "xLgr"),
                                nro = getString(i.Elements(), "nro"),
                                xCpl = getString(i.Elements(), "xCpl"),
                                xBairro = getString(i.Elements(), "xBairro"),
                                cMun = getInt(i.Elements(), "cMun"),
                                xMun = getString(i.Elements(), "xMun"),
                                UF = getString(i.Elements(), "UF"),
                                CEP = getString(i.Elements(), "CEP"),
                                cPais = getInt(i.Elements(), "cPais"),
                                fone = getString(i.Elements(), "fone")
                            };
                        }).FirstOrDefault(),
                        IE = getString(x.Elements(), "IE"),
                        CRT = getInt(x.Elements(), "CRT")
                    };
                }).FirstOrDefault(),
                Dest = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest").Select(x =>
                {
                    return new
                    {
                        CNPJ = getString(x.Elements(), "CNPJ"),
                        CPF = getString(x.Elements(), "CPF"),
                        IE = getString(x.Elements(), "IE"),
                        xNome = getString(x.Elements(), "xNome"),
                        enderDest = XDocument.Parse(xmlDecoded).Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "dest" && i.Name.LocalName == "enderDest").Select(i =>
                        {
                            // enderDest is likewise searched document-wide by parent name. The
                            // first match gives the recipient address and phone used for
                            // PersonInvoice and BillingAddress.
                            return new
                            {
                                xLgr = getString(i.Elements(), "xLgr"),
                                nro = getString(i.Elements(), "nro"),
                                xCpl = getString(i.Elements(), "xCpl"),
                                xBairro = getString(i.Elements(), "xBairro"),
                                cMun = getInt(i.Elements(), "cMun"),
                                xMun = getString(i.Elements(), "xMun"),
                                UF = getString(i.Elements(), "UF"),
                                CEP = getString(i.Elements(), "CEP"),
                                cPais = getInt(i.Elements(), "cPais"),
                                fone = getString(i.Elements(), "fone")
                            };
                        }).FirstOrDefault(),
                    };
                }).FirstOrDefault(),
                Entrega = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "entrega").Select(x =>
                {
                    // The delivery section holds its address fields directly, not inside a nested
                    // address element, and has no CEP or country. DeliveryAddress below therefore
                    // leaves Zipcode and CountryBacenCode unset.
                    return new
                    {
                        CNPJ = getString(x.Elements(), "CNPJ"),
                        CPF = getString(x.Elements(), "CPF"),
                        xLgr = getString(x.Elements(), "xLgr"),
                        nro = getString(x.Elements(), "nro"),
                        xCpl = getString(x.Elements(), "xCpl"),
                        xBairro = getString(x.Elements(), "xBairro"),
                        cMun = getInt(x.Elements(), "cMun"),
                        xMun = getString(x.Elements(), "xMun"),
                        UF = getString(x.Elements(), "UF")
                    };
                }).FirstOrDefault(),
                Prod = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod").Select(x =>
                {
                    // One entry per det/prod in document order. This list and imposto are later
                    // indexed by the same position, so item i takes its taxes from the i-th
                    // imposto element. CFOP and EXTIPI are read as integers and must be numeric
                    // when present. cBenef is exposed as BenefitCode.
                    return new
                    {
                        cProd = getString(x.Elements(), "cProd"),
                        cEAN = getString(x.Elements(), "cEAN"),
                        xProd = getString(x.Elements(), "xProd"),
                        NCM = getString(x.Elements(), "NCM"),
                        CEST = getString(x.Elements(), "CEST"),
                        BenefitCode = getString(x.Elements(), "cBenef"),
                        CFOP = getInt(x.Elements(), "CFOP"),
                        EXTIPI = getInt(x.Elements(), "EXTIPI"),
                        uCom = getString(x.Elements(), "uCom"),
                        qCom = getDouble(x.Elements(), "qCom"),
                        vUnCom = getDouble(x.Elements(), "vUnCom"),
                        vProd = getDouble(x.Elements(), "vProd"),
                        cEANTrib = getString(x.Elements(), "cEANTrib"),
                        uTrib = getString(x.Elements(), "uTrib"),
                        qTrib = getDouble(x.Elements(), "qTrib"),
                        vUnTrib = getDouble(x.Elements(), "vUnTrib"),
                        vFrete = getDouble(x.Elements(), "vFrete"),
                        vSeg = getDouble(x.Elements(), "vSeg"),
                        vDesc = getDouble(x.Elements(), "vDesc"),
                        vOutro = getDouble(x.Elements(), "vOutro"),
                        xPed = getString(x.Elements(), "xPed"),
                        nItemPed = getInt(x.Elements(), "nItemPed"),
                        DI = x.Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "prod" && i.Name.LocalName == "DI").Select(i =>
                        {
                            // Only the first import declaration under this prod is kept. Later DI
                            // elements are ignored.
                            return new
                            {
                                nDI = getString(i.Elements(), "nDI"),
                                dDI = getDateTime(i.Elements(), "dDI"),
                                dtDe = getDateTime(i.Elements(), "dtDe")
                            };
                        }).FirstOrDefault(),
                        adi = x.Descendants().Where(n => n.Parent != null && n.Parent.Name.LocalName == "DI" && n.Name.LocalName == "adi").Select(n =>
                        {
                            // Only the first adi found under any DI of this prod is kept,
                            // independent of which DI it belongs to.
                            return new
                            {
                                tpAcordoSubsidio = getString(n.Elements(), "tpAcordoSubsidio"),
                                numAcdoSubsidio = getString(n.Elements(), "numAcdoSubsidio")
                            };
                        }).FirstOrDefault()
                    };
                }).ToList(),
                imposto = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto").Select(x =>
                {
                    // Tax groups per det, in document order, paired with Prod by position. Each
                    // tax kind is the first one found under its imposto, or null when the group is
                    // absent.
                    return new
                    {
                        ICMS = x.Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "imposto" && i.Name.LocalName == "ICMS").Select(i => i.Elements().FirstOrDefault(y => y.HasElements) ?? i).Select(i =>
                        {
                            // ICMS wraps one group element that carries the actual fields. The
                            // select takes the first child that itself has children, and falls
                            // back to the ICMS node when none does. Every possible field is then
                            // read from that node, so fields the chosen group lacks read as 0. PIS
                            // and COFINS below unwrap their groups the same way.
                            return new
                            {
                                orig = getInt(i.Elements(), "orig"),
                                CST = getInt(i.Elements(), "CST"),
                                modBC = getInt(i.Elements(), "modBC"),
                                vBC = getDouble(i.Elements(), "vBC"),
                                pICMS = getDouble(i.Elements(), "pICMS"),
                                vICMS = getDouble(i.Elements(), "vICMS"),
                                pFCP = getDouble(i.Elements(), "pFCP"),
                                vFCP = getDouble(i.Elements(), "vFCP"),
                                vBCFCP = getDouble(i.Elements(), "vBCFCP"),
                                modBCST = getInt(i.Elements(), "modBCST"),
                                pMVAST = getDouble(i.Elements(), "pMVAST"),
                                pRedBCST = getDouble(i.Elements(), "pRedBCST"),
                                vBCST = getDouble(i.Elements(), "vBCST"),
                                pICMSST = getDouble(i.Elements(), "pICMSST"),
                                vICMSST = getDouble(i.Elements(), "vICMSST"),
                                vICMSDeson = getDouble(i.Elements(), "vICMSDeson"),
                                motDesICMS = getInt(i.Elements(), "motDesICMS"),
                                pFCPST = getDouble(i.Elements(), "pFCPST"),
                                vFCPST = getDouble(i.Elements(), "vFCPST"),
                                vBCFCPST = getDouble(i.Elements(), "vBCFCPST"),
                                pST = getDouble(i.Elements(), "pST"),
                                vBCEfet = getDouble(i.Elements(), "vBCEfet"),
                                pICMSEfet = getDouble(i.Elements(), "pICMSEfet"),
                                vICMSEfet = getDouble(i.Elements(), "vICMSEfet"),
                                vBCFCPSTRet = getDouble(i.Elements(), "vBCFCPSTRet"),
                                pFCPSTRet = getDouble(i.Elements(), "pFCPSTRet"),
                                vFCPSTRet = getDouble(i.Elements(), "vFCPSTRet"),
                                pRedBCEfet = getDouble(i.Elements(), "pRedBCEfet"),
                                pBCOp = getDouble(i.Elements(), "pBCOp"),
                                pCredSN = getDouble(i.Elements(), "pCredSN"),
                                vCredICMSSN = getDouble(i.Elements(), "vCredICMSSN"),
                                vICMSSubstituto = getDouble(i.Elements(), "vICMSSubstituto"),
                                vBCSTRet = getDouble(i.Elements(), "vBCSTRet"),
                                vICMSSTRet = getDouble(i.Elements(), "vICMSSTRet"),
                                pDif = getDouble(i.Elements(), "pDif"),
                                vICMSDif = getDouble(i.Elements(), "vICMSDif")
                            };
                        }).FirstOrDefault(),
                        II = x.Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "imposto" && i.Name.LocalName == "II").Select(i =>
                        {
                            // The import tax fields sit directly under II, so this query reads
                            // them without the unwrapping used for ICMS, PIS and COFINS.
                            return new
                            {
                                vBC = getDouble(i.Elements(), "vBC"),
                                vDespAdu = getDouble(i.Elements(), "vDespAdu"),
                                vII = getDouble(i.Elements(), "vII"),
                                vIOF = getDouble(i.Elements(), "vIOF")
                            };
                        }).FirstOrDefault(),
                        PIS = x.Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "imposto" && i.Name.LocalName == "PIS").Select(i => i.Elements().FirstOrDefault(y => y.HasElements) ?? i).Select(i =>
                        {
                            return new
                            {
                                CST = getInt(i.Elements(), "CST"),
                                vBC = getDouble(i.Elements(), "vBC"),
                                pPIS = getDouble(i.Elements(), "pPIS"),
                                vPIS = getDouble(i.Elements(), "vPIS"),
                            };
                        }).FirstOrDefault(),
                        COFINS = x.Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "imposto" && i.Name.LocalName == "COFINS").Select(i => i.Elements().FirstOrDefault(y => y.HasElements) ?? i).Select(i =>
                        {
                            return new
                            {
                                CST = getInt(i.Elements(), "CST"),
                                vBC = getDouble(i.Elements(), "vBC"),
                                pCOFINS = getDouble(i.Elements(), "pCOFINS"),
                                vCOFINS = getDouble(i.Elements(), "vCOFINS"),
                            };
                        }).FirstOrDefault()
                    };
                }).ToList(),
                Dup = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "dup").Select(x =>
                {
                    // Every dup under cobr, in document order. Its position later becomes the
                    // numeric suffix of each duplicate description.
                    return new
                    {
                        dVenc = getDateTime(x.Elements(), "dVenc"),
                        vDup = getDouble(x.Elements(), "vDup"),
                        nDup = getString(x.Elements(), "nDup")
                    };
                }).ToList(),
                ICMSTot = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot").Select(x =>
                {
                    // Document totals from total/ICMSTot. Each missing total reads as 0. The
                    // invoice header takes its amounts from here instead of summing the items.
                    return new
                    {
                        vBC = getDouble(x.Elements(), "vBC"),
                        vICMS = getDouble(x.Elements(), "vICMS"),
                        vICMSDeson = getDouble(x.Elements(), "vICMSDeson"),
                        vFCPUFDest = getDouble(x.Elements(), "vFCPUFDest"),
                        vICMSUFDest = getDouble(x.Elements(), "vICMSUFDest"),
                        vICMSUFRemet = getDouble(x.Elements(), "vICMSUFRemet"),
                        vFCP = getDouble(x.Elements(), "vFCP"),
                        vBCST = getDouble(x.Elements(), "vBCST"),
                        vST = getDouble(x.Elements(), "vST"),
                        vFCPST = getDouble(x.Elements(), "vFCPST"),
                        vFCPSTRet = getDouble(x.Elements(), "vFCPSTRet"),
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
                    };
                }).FirstOrDefault(),
                Transp = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "transp").Select(x =>
                {
                    // modFrete is kept as text and parsed only when the carrier shipping type is
                    // set. transporta, veicTransp and vol are each the first one found by parent
                    // name and stay null when absent, even when transp itself exists.
                    return new
                    {
                        modFrete = getString(x.Elements(), "modFrete"),
                        transporta = XDocument.Parse(xmlDecoded).Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "transp" && i.Name.LocalName == "transporta").Select(i =>
                        {
                            return new
                            {
                                CNPJ = getString(i.Elements(), "CNPJ"),
                                CPF = getString(i.Elements(), "CPF"),
                                xNome = getString(i.Elements(), "xNome"),
                                IE = getString(i.Elements(), "IE"),
                                xEnder = getString(i.Elements(), "xEnder"),
                                UF = getString(i.Elements(), "UF"),
                                xMun = getString(i.Elements(), "xMun")
                            };
                        }).FirstOrDefault(),
                        veicTransp = XDocument.Parse(xmlDecoded).Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "transp" && i.Name.LocalName == "veicTransp").Select(i =>
                        {
                            return new
                            {
                                placa = getString(i.Elements(), "placa"),
                                UF = getString(i.Elements(), "UF"),
                                RNTC = getString(i.Elements(), "RNTC"),
                            };
                        }).FirstOrDefault(),
                        vol = XDocument.Parse(xmlDecoded).Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "transp" && i.Name.LocalName == "vol").Select(i =>
                        {
                            // Only the first volume is kept. qVol is an integer count, and the net
                            // and gross weights are parsed with the invariant culture.
                            return new
                            {
                                qVol = getInt(i.Elements(), "qVol"),
                                esp = getString(i.Elements(), "esp"),
                                marca = getString(i.Elements(), "marca"),
                                nVol = getString(i.Elements(), "nVol"),
                                pesoL = getDouble(i.Elements(), "pesoL"),
                                pesoB = getDouble(i.Elements(), "pesoB")
                            };
                        }).FirstOrDefault(),
                    };
                }).FirstOrDefault(),
                Fat = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "fat").Select(x =>
                {
                    return new
                    {
                        nFat = getInt(x.Elements(), "nFat"),
                        vOrig = getDouble(x.Elements(), "vOrig"),
                        vDesc = getDouble(x.Elements(), "vDesc"),
                        vLiq = getDouble(x.Elements(), "vLiq")
                    };
                }).FirstOrDefault(),
                detPag = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "pag" && x.Name.LocalName == "detPag").Select(x =>
                {
                    // One entry per detPag under pag. tPag stays a string because it is compared
                    // with the text "90" and then parsed as an integer. card keeps only the brand
                    // code, and vTroco reads 0 when no change is given.
                    return new
                    {
                        indPag = getInt(x.Elements(), "indPag"),
                        tPag = getString(x.Elements(), "tPag"),
                        vPag = getDouble(x.Elements(), "vPag"),
                        card = x.Descendants().Where(i => i.Parent != null && i.Parent.Name.LocalName == "detPag" && i.Name.LocalName == "card").Select(i =>
                        {
                            return new
                            {
                                tBand = getString(i.Elements(), "tBand")
                            };
                        }).FirstOrDefault(),
                        vTroco = getDouble(x.Elements(), "vTroco")
                    };
                }).ToList(),
                infProt = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "protNFe" && x.Name.LocalName == "infProt").Select(x =>
                {
                    // Present only when the document carries protNFe/infProt. nProt becomes
                    // invoice.Protocol. cStat decides the status of the control row, and xMotivo
                    // and dhRecbto fill its response and date.
                    return new
                    {
                        tpAmb = getInt(x.Elements(), "tpAmb"),
                        cStat = getInt(x.Elements(), "cStat"),
                        verAplic = getString(x.Elements(), "verAplic"),
                        xMotivo = getString(x.Elements(), "xMotivo"),
                        nProt = getString(x.Elements(), "nProt"),
                        chNFe = getString(x.Elements(), "chNFe"),
                        dhRecbto = getDateTime(x.Elements(), "dhRecbto")
                    };
                }).FirstOrDefault(),
                InfAdic = XDocument.Parse(xmlDecoded).Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "infAdic").Select(x =>
                {
                    return new
                    {
                        infCpl = getString(x.Elements(), "infCpl")
                    };
                }).FirstOrDefault()
            };


            // Loads the company configuration through CompanyConfigurationBusiness.Get(1, false).
            // Only its Cnpj is used, to check that the XML was issued by this company.
            var configuration = new CompanyConfigurationBusiness(this.installAttributes, this.logger).Get(1, false);

            // The import proceeds only when the issuer CNPJ is non-empty and equals the configured
            // CNPJ after RemoveSpecialCharacters. An empty or different value throws with
            // _MSG_diff_company before anything is built or saved.
            if ((!string.IsNullOrEmpty(resultXml.Emit.CNPJ)
                            && resultXml.Emit.CNPJ != RalsaZo.Library.Text.RemoveSpecialCharacters(configuration.Cnpj, false, true, false, false))
                            || string.IsNullOrEmpty(resultXml.Emit.CNPJ))
            {
                throw new InvalidOperationException(_MSG_diff_company);
            }

            var invoice = new Invoice();

            // Cuts the protocol element out of the raw text. Splitting on the opening "<protNFe"
            // and closing "</protNFe>" markers leaves the element's body at index 1, and the
            // markers are concatenated back around it. For "<nfeProc><NFe>…</NFe><protNFe
            // versao="x">…</protNFe></nfeProc>" the parts are the NFe prefix, ` versao="x">…` and
            // "</nfeProc>", and part 1 is rebuilt into the full protNFe element. Without protNFe
            // there is a single part, and ProtocolXml is null.
            string removeProtInXML = "<protNFe";
            string removeFotXML = "</protNFe>";
            String[] removeProtOutXmlArray = xmlDecoded.Split(new[] { removeProtInXML, removeFotXML }, StringSplitOptions.RemoveEmptyEntries);
            invoice.ProtocolXml = removeProtOutXmlArray.Length > 1 ? string.Concat(removeProtInXML, removeProtOutXmlArray[1], removeFotXML) : null;
            // Protocol stays null when the XML has no infProt.
            invoice.Protocol = resultXml.infProt != null ? resultXml.infProt.nProt : null;
            // tpNF 1 maps to Saida, and any other value, including a missing one read as 0, maps
            // to Entrada. The raw code is also kept in OperationTypeCode.
            invoice.OperationTypeID = (resultXml.Ide.tpNF == 1 ? (int)OperationTypeEnum.Saida : (int)OperationTypeEnum.Entrada); //in xml out order entry
            invoice.OriginID = (int)orderOrigin;
            // For MANIFESTO imports with a positive invoiceID, the origin key is that invoice ID.
            // Every other case uses orderID. A zero or negative invoiceID leaves InvoiceID at 0,
            // which routes the invoice through CheckExists before saving.
            invoice.OriginKey = orderOrigin == InvoiceOriginEnum.MANIFESTO && invoiceID > 0 ? invoiceID : orderID;
            invoice.InvoiceID = invoiceID > 0 ? invoiceID : 0;
            invoice.Environment = resultXml.Ide.tpAmb;
            invoice.StateCode = resultXml.Ide.cUF;
            invoice.CityCode = resultXml.Ide.cMunFG;
            invoice.InvoiceNumber = resultXml.Ide.nNF;
            invoice.InvoiceSerie = resultXml.Ide.serie;
            // Dates come from getDateTime, so a missing dhSaiEnt becomes DateTime.Today rather
            // than an empty value.
            invoice.IssueDate = resultXml.Ide.dhEmi;
            invoice.InputOutputDate = resultXml.Ide.dhSaiEnt;
            // Model code 55 maps to NFe, and every other model code maps to NFCe. This choice
            // later decides whether change is subtracted from payments.
            invoice.InvoiceModel = (resultXml.Ide.mod == 55 ? (int)InvoiceModelEnum.NFe : (int)InvoiceModelEnum.NFCe);
            // Header amounts are copied from ICMSTot: vNF is the total, vProd the product total,
            // vOutro goes to GeneralTaxes and vTotTrib to TotalTax.
            invoice.Total = resultXml.ICMSTot.vNF;
            invoice.ProductTotal = resultXml.ICMSTot.vProd;
            invoice.Discount = resultXml.ICMSTot.vDesc;
            invoice.Shipping = resultXml.ICMSTot.vFrete;
            invoice.GeneralTaxes = resultXml.ICMSTot.vOutro;
            invoice.Insurance = resultXml.ICMSTot.vSeg;
            invoice.TotalTax = resultXml.ICMSTot.vTotTrib;
            // Without entrega, the recipient's CPF is preferred over its CNPJ, and the value is
            // null with no dest. With entrega, the delivery CNPJ is preferred over its CPF.
            // Example: no entrega and a dest with only CNPJ filled gives that CNPJ. An entrega
            // with both numbers filled gives its CNPJ.
            invoice.DeliveryCnpjCpf = resultXml.Entrega == null
                                    ? (resultXml.Dest == null ? null : !string.IsNullOrEmpty(resultXml.Dest.CPF) ? resultXml.Dest.CPF : resultXml.Dest.CNPJ)
                                    : !string.IsNullOrEmpty(resultXml.Entrega.CNPJ) ? resultXml.Entrega.CNPJ : resultXml.Entrega.CPF;
            invoice.OperationTypeCode = resultXml.Ide.tpNF;
            invoice.IsConsumer = resultXml.Ide.indFinal;
            invoice.InvoiceConsumerPresenceCode = resultXml.Ide.indPres;

            // ReturnAccessKey is filled only when exactly one reference exists. With none or
            // several, it is left as it was.
            if (resultXml.Ide.NFref.Count() == 1)
            {
                invoice.ReturnAccessKey = resultXml.Ide.NFref[0].refNFe;
            }
            else
            {
                resultXml.Ide.NFref.ForEach(i =>
                {
                });
            }

            invoice.TargetIssueCode = resultXml.Ide.finNFe;
            // Customer data built from dest. Every text field is null, and every code is 0, when
            // dest or enderDest is absent. The address list always holds exactly one entry. This
            // object is only a fallback: it is replaced further down when the person autocomplete
            // finds an existing record.
            invoice.PersonInvoice = new PersonInvoice()
            {
                OfficialName = resultXml.Dest != null ? resultXml.Dest.xNome : null,
                Cpf = resultXml.Dest != null ? resultXml.Dest.CPF : null,
                Cnpj = resultXml.Dest != null ? resultXml.Dest.CNPJ : null,
                Ie = resultXml.Dest != null ? resultXml.Dest.IE : null,
                Phone = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.fone : null,
                PersonInvoiceAddressList = new List<PersonInvoiceAddress>()
                        {
                            new PersonInvoiceAddress()
                            {
                                Address = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.xLgr : null,
                                Number = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.nro : null,
                                Complement = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.xCpl : null,
                                District = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.xBairro : null,
                                City = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.xMun : null,
                                State = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.UF : null,
                                Zipcode = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.CEP : null,
                                CityIbgeCode = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.cMun : 0,
                                CountryBacenCode = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.cPais : 0,
                            }
                        }
            };

            // BillingAddress is a separate object holding the same dest values. It is overwritten
            // later by the chosen person's first address.
            invoice.BillingAddress = new PersonInvoiceAddress()
            {
                Address = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.xLgr : null,
                Number = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.nro : null,
                Complement = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.xCpl : null,
                District = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.xBairro : null,
                City = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.xMun : null,
                State = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.UF : null,
                Zipcode = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.CEP : null,
                CityIbgeCode = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.cMun : 0,
                CountryBacenCode = (resultXml.Dest != null && resultXml.Dest.enderDest != null) ? resultXml.Dest.enderDest.cPais : 0,
            };

            // Delivery fields come only from entrega. The object is built even when entrega is
            // absent and is then replaced right below.
            invoice.DeliveryAddress = new PersonInvoiceAddress()
            {
                Address = resultXml.Entrega != null ? resultXml.Entrega.xLgr : null,
                Number = resultXml.Entrega != null ? resultXml.Entrega.nro : null,
                Complement = resultXml.Entrega != null ? resultXml.Entrega.xCpl : null,
                District = resultXml.Entrega != null ? resultXml.Entrega.xBairro : null,
                City = resultXml.Entrega != null ? resultXml.Entrega.xMun : null,
                State = resultXml.Entrega != null ? resultXml.Entrega.UF : null,
                CityIbgeCode = resultXml.Entrega != null ? resultXml.Entrega.cMun : 0,
            };
            // Without entrega, the delivery address becomes the same object as the billing
            // address, not a copy.
            if (resultXml.Entrega == null)
            {
                invoice.DeliveryAddress = invoice.BillingAddress;
            }
            // Carrier fields come from transp and its transporta, veicTransp and vol children.
            // Each missing level yields null, or 0 for the volume count and the weights.
            // ShippingTypeID is set later from modFrete.
            invoice.InvoiceCarrier = new InvoiceCarrier()
            {
                CnpjCpf = resultXml.Transp == null || resultXml.Transp.transporta == null ? null : (resultXml.Transp.transporta.CNPJ ?? resultXml.Transp.transporta.CPF),
                VehiclePlate = resultXml.Transp == null ? null : (resultXml.Transp.veicTransp != null ? resultXml.Transp.veicTransp.placa : null),
                AnttCode = resultXml.Transp == null ? null : (resultXml.Transp.veicTransp != null ? resultXml.Transp.veicTransp.RNTC : null),
                Name = resultXml.Transp == null ? null : (resultXml.Transp.transporta != null ? resultXml.Transp.transporta.xNome : null),
                VolumeType = resultXml.Transp == null ? null : (resultXml.Transp.vol != null ? resultXml.Transp.vol.esp : null),
                VolumeNumber = resultXml.Transp == null ? null : (resultXml.Transp.vol != null ? resultXml.Transp.vol.nVol : null),
                VolumeMark = resultXml.Transp == null ? null : (resultXml.Transp.vol != null ? resultXml.Transp.vol.marca : null),
                VolumeAmount = resultXml.Transp == null ? 0 : (resultXml.Transp.vol != null ? resultXml.Transp.vol.qVol : 0),
                NetWeight = resultXml.Transp == null ? 0 : (resultXml.Transp.vol != null ? resultXml.Transp.vol.pesoL : 0),
                GrossWeight = resultXml.Transp == null ? 0 : (resultXml.Transp.vol != null ? resultXml.Transp.vol.pesoB : 0),
                Ie = resultXml.Transp == null ? null : (resultXml.Transp.transporta != null ? resultXml.Transp.transporta.IE : null),
                Address = resultXml.Transp == null ? null : (resultXml.Transp.transporta != null ? resultXml.Transp.transporta.xEnder : null),
                City = resultXml.Transp == null ? null : (resultXml.Transp.transporta != null ? resultXml.Transp.transporta.xMun : null),
                State = resultXml.Transp == null ? null : (resultXml.Transp.transporta != null ? resultXml.Transp.transporta.UF : null),
                VehicleState = resultXml.Transp == null ? null : (resultXml.Transp.veicTransp != null ? resultXml.Transp.veicTransp.UF : null),
            };

            // Issuer data is read without null checks because emit and enderEmit are guaranteed by
            // the validation at the start. In the billing address that follows, StateIbgeCode
            // comes from ide's cUF rather than from enderEmit.
            invoice.Company = new CompanyConfiguration()
            {
                OfficialName = resultXml.Emit.xNome,
                Cnpj = resultXml.Emit.CNPJ,
                Ie = resultXml.Emit.IE,
                Phone = resultXml.Emit.enderEmit.fone
            };

            invoice.CompanyFatAddress = new CompanyAddress()
            {
                OfficialName = resultXml.Emit.xNome,
                StreetName = resultXml.Emit.enderEmit.xLgr,
                StreetNumber = resultXml.Emit.enderEmit.nro,
                AddressComplement = resultXml.Emit.enderEmit.xCpl,
                Quarter = resultXml.Emit.enderEmit.xBairro,
                City = resultXml.Emit.enderEmit.xMun,
                CityIbgeCode = resultXml.Emit.enderEmit.cMun,
                StateUF = resultXml.Emit.enderEmit.UF,
                CountryBacenCode = resultXml.Emit.enderEmit.cPais,
                ZipCode = resultXml.Emit.enderEmit.CEP,
                StateIbgeCode = resultXml.Ide.cUF
            };

            // The nature of operation is matched by exact name against all transaction natures,
            // then reloaded by ID through Get. The reloaded object's CfopList is what the next
            // step searches. A natOp matching no name leaves TransactionNature null, so reading
            // its ID on the following line throws NullReferenceException.
            List<TransactionNature> transactionNatures = new TransactionNatureBusiness(installAttributes, logger).List();

            invoice.TransactionNature = transactionNatures.FirstOrDefault(x => x.Name == resultXml.Ide.natOp);
            invoice.TransactionNatureID = invoice.TransactionNature.TransactionNatureID;
            invoice.TransactionNature = new TransactionNatureBusiness(this.installAttributes, this.logger).Get(invoice.TransactionNatureID);

            // The default CFOP is the nature's entry whose Cfop.Code equals the first product's
            // CFOP as text, so CFOP 5102 is compared as "5102". Prod always has an entry here
            // because of the validation. A CFOP that is absent from the nature's list leaves
            // FirstOrDefault null, and reading TaxCfopID then throws.
            invoice.DefaultCfopID = invoice.TransactionNature.CfopList.FirstOrDefault(x => x.Cfop.Code == resultXml.Prod[0].CFOP.ToString()).TaxCfopID;

            invoice.Items = new List<InvoiceItem>();

            // Builds one InvoiceItem per product. Quantity, unit price and line amounts are copied
            // from prod. The four tax totals start at 0, and InvoiceItemSequencial is the 1-based
            // position, so the third product gets 3.
            for (int i = 0; i < resultXml.Prod.Count; i++)
            {
                var prod = resultXml.Prod[i];

                // The Item stub uses cProd as its BarCode. It serves as the search key for the
                // catalog autocomplete at the end, which may replace the whole stub.
                InvoiceItem item = new InvoiceItem()
                {
                    Name = prod.xProd,
                    GTIN = prod.cEAN,
                    NcmCode = prod.NCM,
                    CestCode = prod.CEST,
                    BenefitCode = prod.BenefitCode,
                    NcmExCode = prod.EXTIPI,
                    TaxCfopCode = prod.CFOP.ToString(),
                    Item = new Item()
                    {
                        Name = prod.xProd,
                        BarCode = prod.cProd,
                        IsService = invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe //isService
                    },
                    ItemUnit = new ItemUnit()
                    {
                        Code = prod.uCom
                    },
                    Amount = prod.qCom,
                    Value = prod.vUnCom,
                    Total = prod.vProd,
                    Shipping = prod.vFrete,
                    Insurance = prod.vSeg,
                    Discount = prod.vDesc,
                    GeneralTaxes = prod.vOutro,
                    PurchaseOrderNumber = prod.xPed,
                    PurchaseOrderItemNumber = prod.nItemPed,
                    FederalTax = 0,
                    ImportTax = 0,
                    StateTax = 0,
                    MunicipalTax = 0,
                    InvoiceItemSequencial = (i + 1)
                };

                // Same index as the product, relying on Prod and imposto both being gathered from
                // det elements in document order.
                var imposto = resultXml.imposto[i];

                item.InvoiceItemTaxList = new List<InvoiceItemTax>();

                // Each tax group present under imposto adds one InvoiceItemTax, and groups missing
                // from the XML add nothing. An item can therefore carry zero to four tax rows:
                // ICMS, II, PIS and COFINS.
                if (imposto.ICMS != null)
                {
                    // The ICMS origin digit goes on the item itself, as CstDigit, rather than on
                    // the tax row.
                    item.CstDigit = imposto.ICMS.orig;
                    // IcmsTaxModeID and IcmsSTTaxModeID are the XML modBC and modBCST codes plus
                    // one: modBC 3 gives 3 + 1 = 4, and a missing modBC gives 0 + 1 = 1.
                    // BasisDestinationCalculation repeats vBC. The Simples Nacional credit and the
                    // deferral values are copied as read, 0 when absent.
                    InvoiceItemTax itemTaxICMS = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)TaxTribute.ICMS,
                        Cst = imposto.ICMS.CST,
                        Name = "ICMS",
                        IcmsTaxModeID = imposto.ICMS.modBC + 1,
                        Bc = imposto.ICMS.vBC,
                        Aliq = imposto.ICMS.pICMS,
                        Tax = imposto.ICMS.vICMS,
                        FcpAliquote = imposto.ICMS.pFCP,
                        Fcp = imposto.ICMS.vFCP,
                        IcmsSTTaxModeID = imposto.ICMS.modBCST + 1,
                        AliquotModality = imposto.ICMS.pMVAST,
                        ReductionPercentual = imposto.ICMS.pRedBCST,
                        BcST = imposto.ICMS.vBCST,
                        AliquoteSubstitution = imposto.ICMS.pICMSST,
                        SubstituteTax = imposto.ICMS.vICMSST,
                        TaxExemptionValue = imposto.ICMS.vICMSDeson,
                        ExemptionCode = imposto.ICMS.motDesICMS,
                        DeferralAliquote = imposto.ICMS.pDif,
                        DeferralValue = imposto.ICMS.vICMSDif,
                        AliqCred = imposto.ICMS.pCredSN,
                        IcmsCred = imposto.ICMS.vCredICMSSN,
                        BasisDestinationCalculation = imposto.ICMS.vBC
                    };
                    item.InvoiceItemTaxList.Add(itemTaxICMS);
                }

                if (imposto.II != null)
                {
                    // Only the II base value is stored, both as Bc and as
                    // BasisDestinationCalculation. vDespAdu, vII and vIOF from the snapshot are
                    // not copied.
                    InvoiceItemTax itemTaxII = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)TaxTribute.II,
                        Bc = imposto.II.vBC,
                        Name = "II",
                        BasisDestinationCalculation = imposto.II.vBC
                    };
                    item.InvoiceItemTaxList.Add(itemTaxII);
                }

                if (imposto.PIS != null)
                {
                    // The PIS row carries CST, base, rate and value, with
                    // BasisDestinationCalculation equal to the base. The COFINS row below follows
                    // the same layout.
                    InvoiceItemTax itemTaxPIS = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)TaxTribute.PIS,
                        Bc = imposto.PIS.vBC,
                        Cst = imposto.PIS.CST,
                        Name = "PIS",
                        Aliq = imposto.PIS.pPIS,
                        Tax = imposto.PIS.vPIS,
                        BasisDestinationCalculation = imposto.PIS.vBC
                    };
                    item.InvoiceItemTaxList.Add(itemTaxPIS);
                }


                if (imposto.COFINS != null)
                {
                    InvoiceItemTax itemTaxCOFINS = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)TaxTribute.COFINS,
                        Bc = imposto.COFINS.vBC,
                        Cst = imposto.COFINS.CST,
                        Name = "COFINS",
                        Aliq = imposto.COFINS.pCOFINS,
                        Tax = imposto.COFINS.vCOFINS,
                        BasisDestinationCalculation = imposto.COFINS.vBC
                    };
                    item.InvoiceItemTaxList.Add(itemTaxCOFINS);
                }

                invoice.Items.Add(item);
            }

            invoice.Payments = new List<InvoicePayment>();

            new PaymentTypeBusiness(this.installAttributes, this.logger).List();
            // Payments follow the detPag entries in order. An entry whose tPag is "90" produces no
            // payment. Every other code must parse as an integer, for example "03" parses to 3, or
            // int.Parse throws.
            foreach (var i in resultXml.detPag)
            {
                if (i.tPag != "90")
                {
                    var payment = new InvoicePayment();
                    payment.Value = i.vPag;
                    // For an NFC-e with change, the stored value is the amount tendered minus the
                    // change: vPag 50.00 and vTroco 7.50 give 42.50. NF-e payments keep vPag
                    // unchanged.
                    if (i.vTroco > 0 && invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
                    {
                        payment = new InvoicePayment();
                        payment.Value = i.vPag - i.vTroco;
                    }

                    // Maps the payment code onto the local payment types through the
                    // EnumPaymentType values. Codes 10 to 13 all become Vale, and any code not
                    // listed falls back to Dinheiro.
                    switch (int.Parse(i.tPag))
                    {
                        case (int)EnumPaymentType.Money:
                            payment.PaymentTypeID = (int)PaymentTypesEnum.Dinheiro;
                            break;
                        case (int)EnumPaymentType.DebitCard:
                            payment.PaymentTypeID = (int)PaymentTypesEnum.CartaoDebito;
                            break;
                        case (int)EnumPaymentType.CreditCard:
                            payment.PaymentTypeID = (int)PaymentTypesEnum.CartaoCredito;
                            break;
                        case (int)EnumPaymentType.BankBillet:
                            payment.PaymentTypeID = (int)PaymentTypesEnum.Bill;
                            break;
                        case 10: //vale alimentação
                        case 11://vale refeição
                        case 12:
                        case 13:
                            payment.PaymentTypeID = (int)PaymentTypesEnum.Vale;
                            break;
                        default:
                            payment.PaymentTypeID = (int)PaymentTypesEnum.Dinheiro;
                            break;
                    }
                    invoice.Payments.Add(payment);
                }
            }

            // One InvoiceDuplicate per dup entry, keeping its due date and value. The text nDup
            // from the XML is not used for the description.
            invoice.Duplicates = new List<InvoiceDuplicate>();

            for (int i = 0; i < resultXml.Dup.Count(); i++)
            {
                var dup = resultXml.Dup[i];
                InvoiceDuplicate duplicate = new InvoiceDuplicate();
                duplicate.ExpireDate = dup.dVenc;
                duplicate.Value = dup.vDup;
                // The description is the invoice number left-padded to five digits, a dash and the
                // 1-based position. nNF 42 with the second dup gives "00042-2". Longer numbers are
                // not cut, so nNF 123456 gives "123456-1".
                duplicate.Description = string.Concat(resultXml.Ide.nNF.ToString().PadLeft(5, '0'), "-", (i + 1));
                invoice.Duplicates.Add(duplicate);
            }

            // The control row exists only when the XML carries infProt. Split part 1 is available
            // here because infProt is matched only under protNFe, so the split found both markers.
            // cStat 100 maps to AUTHORIZED, and every other status maps to DENIED.
            if (resultXml.infProt != null)
            {
                invoice.InvoiceControl = new List<InvoiceControl>()
                {
                    new InvoiceControl()
                    {
                        IssueDate = resultXml.infProt.dhRecbto,
                        SendStatusID = resultXml.infProt.cStat == 100 ? (int)InvoiceStatusEnum.AUTHORIZED : (int)InvoiceStatusEnum.DENIED,
                        Xml = string.Concat(removeProtInXML, removeProtOutXmlArray[1], removeFotXML),
                        Receipt = resultXml.infProt.nProt,
                        LastResponse = resultXml.infProt.xMotivo,
                        LastResponseCode = resultXml.infProt.cStat,
                        ApplicationID = 1
                    }
                };
            }

            if (resultXml.Transp != null)
            {
                // modFrete codes 0, 1, 2, 3, 4 and 9 map to shipping types. Any other numeric code
                // leaves ShippingTypeID unset, and a non-numeric or empty modFrete makes int.Parse
                // throw.
                switch (int.Parse(resultXml.Transp.modFrete))
                {
                    case 0: invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.Emitente; break;
                    case 1: invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.Destinatario; break;
                    case 2: invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.Terceiros; break;
                    case 9: invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.NaoTransporte; break;
                    case 3: invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.ProprioRemetentei; break;
                    case 4: invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.ProprioDestinatario; break;
                }
            }

            // Danfe holds the access key digits, read again by getNfeKey from a fresh parse. Xml
            // keeps the full decoded text, protocol included.
            invoice.Danfe = getNfeKey(XDocument.Parse(xmlDecoded));
            invoice.Xml = xmlDecoded;

            // Contingency data is copied only when xJust is non-empty. Without that check, dhCont
            // would fall back to DateTime.Today through getDateTime.
            if (!string.IsNullOrEmpty(resultXml.Ide.xJust))
            {
                invoice.ContingencyDate = resultXml.Ide.dhCont;
                invoice.ContingencyReason = resultXml.Ide.xJust;

            }

            invoice.CompanyCrt = resultXml.Emit.CRT;
            invoice.PrintOrientationID = 21;


            foreach (InvoiceItem item in invoice.Items)
            {
                //autocomplete items
                if (!string.IsNullOrEmpty(item.Item.BarCode))
                {
                    // Leading zeros are removed before the search, so cProd "000123" is searched
                    // as "123".
                    item.Item.BarCode = item.Item.BarCode.TrimStart('0');
                }
                // Searches the catalog by the product code, or by the name only when BarCode is
                // null. The first hit replaces the stub and supplies ItemID. Without a hit, the
                // stub built from the XML stays on the item and ItemID takes the stub's value.
                var itms = new ItemBusiness(installAttributes, logger).Autocomplete(item.Item.BarCode != null ? item.Item.BarCode : item.Item.Name, RalsaZo.Models.General.ItemAutocompleteOriginEnum.NFE, item.Item.IsService);
                item.Item = itms.FirstOrDefault() ?? item.Item;
                item.ItemID = item.Item.ItemID;
            }


            // The customer is looked up by the formatted document number, with the CNPJ taking
            // precedence over the CPF. Both go through Convert.ToUInt64 first, so they must be
            // digits only, and the zero placeholders restore a leading zero: "01234567000100"
            // becomes "01.234.567/0001-00", and CPF "01234567890" becomes "012.345.678-90". With
            // neither number filled, the search text stays empty.
            string cpfCnpj = "";
            if (!string.IsNullOrEmpty(invoice.PersonInvoice.Cnpj))
            {
                cpfCnpj = Convert.ToUInt64(invoice.PersonInvoice.Cnpj).ToString(@"00\.000\.000\/0000\-00");
            }
            else if (!string.IsNullOrEmpty(invoice.PersonInvoice.Cpf))
            {
                cpfCnpj = Convert.ToUInt64(invoice.PersonInvoice.Cpf).ToString(@"000\.000\.000\-00");
            }
            List<PersonInvoice> autoComplete = new PersonInvoiceBusiness(installAttributes, logger).Autocomplete(cpfCnpj);
            var foundPerson = autoComplete.FirstOrDefault();
            // When the search finds a person, GetForInvoice reloads it and the result replaces the
            // dest-based PersonInvoice. Otherwise the object built from dest is kept, along with
            // whatever PersonInvoiceID it holds.
            var personInvoice = foundPerson != null ? new PersonInvoiceBusiness(this.installAttributes, this.logger).GetForInvoice(foundPerson.PersonInvoiceID) : invoice.PersonInvoice;

            invoice.PersonInvoice = personInvoice;
            invoice.PersonInvoiceID = invoice.PersonInvoice.PersonInvoiceID;
            invoice.BillingAddress.PersonInvoiceID = invoice.PersonInvoiceID;
            // Billing and delivery both become the first address of the chosen person, replacing
            // the dest and entrega objects built earlier. Both lines take the same FirstOrDefault
            // result, so using BillingAddress's ID for DeliveryAddressID yields the same value.
            // The address list must not be empty, or reading the IDs throws.
            invoice.BillingAddress = invoice.PersonInvoice.PersonInvoiceAddressList.FirstOrDefault();
            invoice.BillingAddressID = invoice.BillingAddress.PersonInvoiceAddressID;
            invoice.DeliveryAddress = invoice.PersonInvoice.PersonInvoiceAddressList.FirstOrDefault();
            invoice.DeliveryAddressID = invoice.BillingAddress.PersonInvoiceAddressID;

            // When the caller gave no invoice ID, the value returned by CheckExists(invoice)
            // becomes the InvoiceID that SaveInvoice receives.
            if (invoice.InvoiceID == 0)
            {
                invoice.InvoiceID = CheckExists(invoice);
            }

            // Saves through a new InvoiceBusiness that shares this instance's installAttributes
            // and logger.
            new InvoiceBusiness(this.installAttributes, this.logger).SaveInvoice(invoice);
            // The protocol control is saved only after the invoice, and each control first
            // receives invoice.InvoiceID as it stands after SaveInvoice. Only the last AUTHORIZED
            // control is passed on. The list holds a single entry, so that entry qualifies only
            // when cStat was 100.
            if (invoice.InvoiceControl != null)
            {
                invoice.InvoiceControl.ForEach(x =>
                {
                    x.InvoiceID = invoice.InvoiceID;
                });
                new InvoiceBusiness(this.installAttributes, this.logger).SaveInvoiceControl(invoice.InvoiceControl.Where(x => x.SendStatusID == (int)InvoiceStatusEnum.AUTHORIZED).LastOrDefault());
            }

        }
        #endregion
        #endregion
    }
}
