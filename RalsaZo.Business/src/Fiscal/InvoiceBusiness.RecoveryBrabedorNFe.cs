/*
 * Imports an NF-e XML document as a saved invoice that has already been issued.
 * RecoveryBrabedorInvoiceNFe parses the text with LINQ to XML, checks that the required groups are
 * present, and projects the needed elements into one anonymous object. It then copies those values
 * into an Invoice with its destination person, carrier, issuer address, items, taxes, payments,
 * duplicates and control records. Along the way it may write catalog data: a CFOP link to the
 * transaction nature, missing item units, and items that match nothing already stored. Each helper
 * object is built fresh from the shared installAttributes and logger, and the invoice is saved
 * only at the end and then read back through Get.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Person;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using Newtonsoft.Json;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Models.Tax;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        /// <summary>
        /// Returns the stored invoice read back after the import. origin is stored as OriginID;
        /// invoiceid, when given, becomes both InvoiceID and OriginKey, otherwise both are 0.
        /// ignoreForBrabedor skips the item lookup by product code, so only the EAN lookup, name
        /// similarity and bar code can find an id, and in the unmatched branch it makes the item
        /// model be saved even when one of those later lookups found an id. Throws
        /// InvalidOperationException for a structurally incomplete XML, an issuer CNPJ other than
        /// the company's, or an invoice that CheckExists reports as present.
        /// </summary>
        public Invoice RecoveryBrabedorInvoiceNFe(string xml, InvoiceOriginEnum origin, int? invoiceid = null, bool ignoreForBrabedor = false)
        {
            // XDocument.Parse throws an XmlException on malformed text before any check here runs.
            // Every later query works on this in-memory tree, except the protocol fragment, which
            // is cut from the raw string.
            var doc = XDocument.Parse(xml);
            // The company configuration is loaded first because three later steps need it: the
            // issuer CNPJ check, the Company field of the invoice, and ImportXmlInStockMoves for
            // newly created items.
            var company = new CompanyConfigurationBusiness(installAttributes, logger).Get();

            // Each required group must occur at least once anywhere in the document, under a
            // parent with the name given here. Names are compared by local name only, so any
            // namespace is accepted. Only presence is checked, not count or pairing: a document
            // with two det elements but a single imposto still passes. A missing group raises
            // InvalidOperationException with _MSG_invalid_xml before anything is read or written.
            if (!doc.Descendants().Any(x => x.Name.LocalName == "infNFe") || !doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide") || !doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit") || !doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "emit" && x.Name.LocalName == "enderEmit") || !doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest") || !doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "dest" && x.Name.LocalName == "enderDest") || !doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod") || !doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto") || !doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot"))
                throw new InvalidOperationException(_MSG_invalid_xml);

            // Eagerly projects the document into one anonymous object, looking up children in each
            // element's default namespace. Nullable casts give null for a missing element.
            // Non-nullable casts, such as those for emit CRT, qCom, vUnCom, vProd, vPag, vDup and
            // most ICMSTot values, throw if the element is absent. Numbers are parsed through
            // XmlConvert, so a dot decimal separator is expected whatever the culture. Single
            // groups keep only their first match. det, prod, imposto, dup and detPag become lists
            // in document order, and the item loop pairs them by index.
            var objXml = new
            {
                chnfe = getInvoiceKey(doc),
                versao = getInvoiceVersion(doc),
                Ide = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide").Select(x => new
                {
                    cUF = (int?)x.Element(x.GetDefaultNamespace() + "cUF"),
                    natOp = (string)x.Element(x.GetDefaultNamespace() + "natOp"),
                    mod = (int?)x.Element(x.GetDefaultNamespace() + "mod"),
                    serie = (string)x.Element(x.GetDefaultNamespace() + "serie"),
                    nNF = (long?)x.Element(x.GetDefaultNamespace() + "nNF"),
                    dhEmi = (DateTime?)x.Element(x.GetDefaultNamespace() + "dhEmi"),
                    dhSaiEnt = (DateTime?)x.Element(x.GetDefaultNamespace() + "dhSaiEnt"),
                    tpNF = (int?)x.Element(x.GetDefaultNamespace() + "tpNF"),
                    idDest = (int?)x.Element(x.GetDefaultNamespace() + "idDest"),
                    tpAmb = (int?)x.Element(x.GetDefaultNamespace() + "tpAmb"),
                    cMunFG = (int?)x.Element(x.GetDefaultNamespace() + "cMunFG"),
                    CRT = (int?)x.Element(x.GetDefaultNamespace() + "CRT"),
                    indFinal = (int?)x.Element(x.GetDefaultNamespace() + "indFinal"),
                    indPres = (int?)x.Element(x.GetDefaultNamespace() + "indPres"),
                    NFref = x.Descendants().Where(x2 => x2.Name.LocalName == "NFref").Select(x2 => new
                    {
                        refNFe = (string)x2.Element(x2.GetDefaultNamespace() + "refNFe")
                    }).ToList(),
                    dhCont = (DateTime?)x.Element(x.GetDefaultNamespace() + "dhCont"),
                    xJust = (string)x.Element(x.GetDefaultNamespace() + "xJust"),
                    finNFe = (int?)x.Element(x.GetDefaultNamespace() + "finNFe")
                }).FirstOrDefault(),
                    Emit = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit").Select(x => new
                    {
                        CNPJ = (string)x.Element(x.GetDefaultNamespace() + "CNPJ"),
                        xNome = (string)x.Element(x.GetDefaultNamespace() + "xNome"),
                        xFant = (string)x.Element(x.GetDefaultNamespace() + "xFant"),
                        enderEmit = new
                        {
                            xLgr = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "xLgr"),
                            nro = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "nro"),
                            xCpl = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "xCpl"),
                            xBairro = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "xBairro"),
                            cMun = (int)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "cMun"),
                            xMun = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "xMun"),
                            UF = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "UF"),
                            CEP = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "CEP"),
                            cPais = (int?)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "cPais") ?? 0,
                            xPais = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "xPais"),
                            fone = (string)x.Element(x.GetDefaultNamespace() + "enderEmit").Element(x.GetDefaultNamespace() + "fone")
                        },
                        IE = (string)x.Element(x.GetDefaultNamespace() + "IE"),
                        IEST = (string)x.Element(x.GetDefaultNamespace() + "IEST"),
                        IM = (string)x.Element(x.GetDefaultNamespace() + "IM"),
                        CNAE = (string)x.Element(x.GetDefaultNamespace() + "CNAE"),
                        CRT = (int)x.Element(x.GetDefaultNamespace() + "CRT")
                    }).FirstOrDefault(),
                        Dest = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest").Select(x => new
                        {
                            CNPJ = (string)x.Element(x.GetDefaultNamespace() + "CNPJ"),
                            CPF = (string)x.Element(x.GetDefaultNamespace() + "CPF"),
                            xNome = (string)x.Element(x.GetDefaultNamespace() + "xNome"),
                            enderDest = new
                            {
                                xLgr = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "xLgr"),
                                nro = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "nro"),
                                xCpl = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "xCpl"),
                                xBairro = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "xBairro"),
                                cMun = (int)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "cMun"),
                                xMun = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "xMun"),
                                UF = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "UF"),
                                CEP = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "CEP"),
                                cPais = (int?)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "cPais") ?? 0,
                                xPais = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "xPais"),
                                fone = (string)x.Element(x.GetDefaultNamespace() + "enderDest").Element(x.GetDefaultNamespace() + "fone")
                            },
                            indIEDest = (int?)x.Element(x.GetDefaultNamespace() + "indIEDest"),
                            IE = (string)x.Element(x.GetDefaultNamespace() + "IE"),
                            ISUF = (string)x.Element(x.GetDefaultNamespace() + "ISUF"),
                            email = (string)x.Element(x.GetDefaultNamespace() + "email")
                        }).FirstOrDefault(),
                            Entrega = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "entrega").Select(x => new
                            {
                                CNPJ = (string)x.Element(x.GetDefaultNamespace() + "CNPJ"),
                                CPF = (string)x.Element(x.GetDefaultNamespace() + "CPF"),
                                xLgr = (string)x.Element(x.GetDefaultNamespace() + "xLgr"),
                                nro = (string)x.Element(x.GetDefaultNamespace() + "nro"),
                                xCpl = (string)x.Element(x.GetDefaultNamespace() + "xCpl"),
                                xBairro = (string)x.Element(x.GetDefaultNamespace() + "xBairro"),
                                cMun = (int?)x.Element(x.GetDefaultNamespace() + "cMun"),
                                xMun = (string)x.Element(x.GetDefaultNamespace() + "xMun"),
                                UF = (string)x.Element(x.GetDefaultNamespace() + "UF")
                            }).FirstOrDefault(),
                                det = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "det").Select(x => new
                                {
                                    nItem = (int?)x.Attribute("nItem")
                                }).ToList(),
                                Prod = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod").Select(x => new
                                {
                                    cProd = (string)x.Element(x.GetDefaultNamespace() + "cProd"),
                                    cEAN = (string)x.Element(x.GetDefaultNamespace() + "cEAN"),
                                    xProd = (string)x.Element(x.GetDefaultNamespace() + "xProd"),
                                    NCM = (int?)x.Element(x.GetDefaultNamespace() + "NCM"),
                                    CEST = (int?)x.Element(x.GetDefaultNamespace() + "CEST"),
                                    BenefitCode = (string)x.Element(x.GetDefaultNamespace() + "cBenef"),
                                    EXTIPI = (string)x.Element(x.GetDefaultNamespace() + "EXTIPI"),
                                    CFOP = (string)x.Element(x.GetDefaultNamespace() + "CFOP"),
                                    uCom = (string)x.Element(x.GetDefaultNamespace() + "uCom"),
                                    qCom = (double)x.Element(x.GetDefaultNamespace() + "qCom"),
                                    vUnCom = (double)x.Element(x.GetDefaultNamespace() + "vUnCom"),
                                    vProd = (double)x.Element(x.GetDefaultNamespace() + "vProd"),
                                    cEANTrib = (string)x.Element(x.GetDefaultNamespace() + "cEANTrib"),
                                    uTrib = (string)x.Element(x.GetDefaultNamespace() + "uTrib"),
                                    qTrib = (double?)x.Element(x.GetDefaultNamespace() + "qTrib"),
                                    vUnTrib = (double?)x.Element(x.GetDefaultNamespace() + "vUnTrib"),
                                    vFrete = (double?)x.Element(x.GetDefaultNamespace() + "vFrete"),
                                    vSeg = (double?)x.Element(x.GetDefaultNamespace() + "vSeg"),
                                    vDesc = (double?)x.Element(x.GetDefaultNamespace() + "vDesc") ?? 0,
                                    vOutro = (double?)x.Element(x.GetDefaultNamespace() + "vOutro"),
                                    indTot = (int?)x.Element(x.GetDefaultNamespace() + "indTot"),
                                    xPed = (string)x.Element(x.GetDefaultNamespace() + "xPed"),
                                    nItemPed = (int?)x.Element(x.GetDefaultNamespace() + "nItemPed"),
                                    rastro = x.Descendants().Where(x2 => x2.Parent != null && x2.Name.LocalName == "rastro").Select(x2 => new
                                    {
                                        nLote = (string)x2.Element(x2.GetDefaultNamespace() + "nLote"),
                                        qLote = (double)x2.Element(x2.GetDefaultNamespace() + "qLote"),
                                        dFab = (DateTime?)x2.Element(x2.GetDefaultNamespace() + "dFab"),
                                        dVal = (DateTime?)x2.Element(x2.GetDefaultNamespace() + "dVal"),
                                        cAgreg = (string)x2.Element(x2.GetDefaultNamespace() + "cAgreg")
                                    }).FirstOrDefault()
                                }).ToList(),
                                    imposto = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto").Select(x => new
                                    {
                                        vTotTrib = (double?)x.Element(x.GetDefaultNamespace() + "vTotTrib"),
                                        ICMS = x.Descendants().Where(x2 => x2.Parent != null && x2.Parent.Name.LocalName == "imposto" && x2.Name.LocalName == "ICMS").Select(x2 => new
                                        {
                                            orig = (int?)x2.Descendants().FirstOrDefault(x3 => x3.Name.LocalName == "orig") ?? 0,
                                            CST = (int?)x2.Descendants().FirstOrDefault(x3 => x3.Name.LocalName == "CST") ?? 0,
                                            CSOSN = (int?)x2.Descendants().FirstOrDefault(x3 => x3.Name.LocalName == "CSOSN") ?? 0,
                                            modBC = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "modBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "modBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "modBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "modBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "modBC") : 0,
                                            pRedBC = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "pRedBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "pRedBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "pRedBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "pRedBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "pRedBC") : 0,
                                            vBC = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "vBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "vBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "vBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "vBC") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "vBC") : 0,
                                            pICMS = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "pICMS") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "pICMS") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "pICMS") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "pICMS") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "pICMS") : 0,
                                            vICMS = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "vICMS") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "vICMS") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "vICMS") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "vICMS") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "vICMS") : 0,
                                            pFCP = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "pFCP") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "pFCP") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "pFCP") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "pFCP") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "pFCP") : 0,
                                            vFCP = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "vFCP") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "vFCP") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "vFCP") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "vFCP") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "vFCP") : 0,
                                            modBCST = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "modBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "modBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "modBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "modBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "modBCST") : 0,
                                            pMVAST = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "pMVAST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "pMVAST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "pMVAST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "pMVAST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "pMVAST") : 0,
                                            pRedBCST = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "pRedBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "pRedBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "pRedBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "pRedBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "pRedBCST") : 0,
                                            vBCST = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "vBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "vBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "vBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "vBCST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "vBCST") : 0,
                                            pICMSST = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "pICMSST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "pICMSST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "pICMSST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "pICMSST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "pICMSST") : 0,
                                            vICMSST = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "vICMSST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "vICMSST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "vICMSST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "vICMSST") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "vICMSST") : 0,
                                            vICMSDeson = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "vICMSDeson") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "vICMSDeson") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "vICMSDeson") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "vICMSDeson") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "vICMSDeson") : 0,
                                            motDesICMS = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (int?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "motDesICMS") : null,
                                            pDif = (double?)x2.Descendants().FirstOrDefault(x3 => x3.Name.LocalName == "pDif"),
                                            vICMSDif = (double?)x2.Descendants().FirstOrDefault(x3 => x3.Name.LocalName == "vICMSDif"),
                                            pCredSN = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "pCredSN") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "pCredSN") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "pCredSN") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "pCredSN") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "pCredSN") : null,
                                            vCredICMSSN = x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS10") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS10").Element(x2.GetDefaultNamespace() + "vCredICMSSN") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS20") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS20").Element(x2.GetDefaultNamespace() + "vCredICMSSN") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS30") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS30").Element(x2.GetDefaultNamespace() + "vCredICMSSN") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS70") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS70").Element(x2.GetDefaultNamespace() + "vCredICMSSN") : x2 != null && x2.Descendants().Any(x3 => x3.Name.LocalName == "ICMS90") ? (double?)x2.Element(x2.GetDefaultNamespace() + "ICMS90").Element(x2.GetDefaultNamespace() + "vCredICMSSN") : null
                                        }).FirstOrDefault(),
                                            IPI = x.Descendants().Where(x2 => x2.Parent != null && x2.Parent.Name.LocalName == "imposto" && x2.Name.LocalName == "IPI").Select(x2 => new
                                            {
                                                IPITrib = x2.Descendants().Where(x3 => x3.Parent != null && x3.Parent.Name.LocalName == "IPI" && x3.Name.LocalName == "IPITrib").Select(x3 => new
                                                {
                                                    CST = (int)x3.Element(x3.GetDefaultNamespace() + "CST"),
                                                    vBC = (double?)x3.Element(x3.GetDefaultNamespace() + "vBC"),
                                                    pIPI = (double?)x3.Element(x3.GetDefaultNamespace() + "pIPI"),
                                                    vIPI = (double?)x3.Element(x3.GetDefaultNamespace() + "vIPI")
                                                }).FirstOrDefault(),
                                                IPINT = x2.Descendants().Where(x3 => x3.Parent != null && x3.Parent.Name.LocalName == "IPI" && x3.Name.LocalName == "IPINT").Select(x3 => new
                                                {
                                                    CST = (int?)x3.Element(x3.GetDefaultNamespace() + "CST"),
                                                }).FirstOrDefault(),
                                            }).FirstOrDefault(),
                                            II = x.Descendants().Where(x2 => x2.Parent != null && x2.Parent.Name.LocalName == "imposto" && x2.Name.LocalName == "II").Select(x2 => new
                                            {
                                                vBC = (double?)x2.Element(x2.GetDefaultNamespace() + "vBC")
                                            }).FirstOrDefault(),
                                            PIS = x.Descendants().Where(x2 => x2.Parent != null && x2.Parent.Name.LocalName == "imposto" && x2.Name.LocalName == "PIS").Select(x2 => x2.Elements().FirstOrDefault(y => y.HasElements) ?? x2).Select(x2 => new
                                            {
                                                CST = (int?)x2.Element(x2.GetDefaultNamespace() + "CST"),
                                                vBC = (double?)x2.Element(x2.GetDefaultNamespace() + "vBC"),
                                                pPIS = (double?)x2.Element(x2.GetDefaultNamespace() + "pPIS"),
                                                vPIS = (double?)x2.Element(x2.GetDefaultNamespace() + "vPIS"),
                                            }).FirstOrDefault(),
                                            COFINS = x.Descendants().Where(x2 => x2.Parent != null && x2.Parent.Name.LocalName == "imposto" && x2.Name.LocalName == "COFINS").Select(x2 => x2.Elements().FirstOrDefault(y => y.HasElements) ?? x2).Select(x2 => new
                                            {
                                                CST = (int?)x2.Element(x2.GetDefaultNamespace() + "CST"),
                                                vBC = (double?)x2.Element(x2.GetDefaultNamespace() + "vBC"),
                                                pCOFINS = (double?)x2.Element(x2.GetDefaultNamespace() + "pCOFINS"),
                                                vCOFINS = (double?)x2.Element(x2.GetDefaultNamespace() + "vCOFINS"),
                                            }).FirstOrDefault(),
                                        }).ToList(),
                                            Dup = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "dup").Select(x => new
                                            {
                                                dVenc = (DateTime?)x.Element(x.GetDefaultNamespace() + "dVenc"),
                                                nDup = (string)x.Element(x.GetDefaultNamespace() + "nDup"),
                                                vDup = (double)x.Element(x.GetDefaultNamespace() + "vDup")
                                            }).ToList(),
                                            ICMSTot = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot").Select(x => new
                                            {
                                                vBC = (double)x.Element(x.GetDefaultNamespace() + "vBC"),
                                                vICMS = (double)x.Element(x.GetDefaultNamespace() + "vICMS"),
                                                vICMSDeson = (double)x.Element(x.GetDefaultNamespace() + "vICMSDeson"),
                                                vFCPUFDest = (double?)x.Element(x.GetDefaultNamespace() + "vFCPUFDest") ?? 0,
                                                vICMSUFDest = (double?)x.Element(x.GetDefaultNamespace() + "vICMSUFDest") ?? 0,
                                                vICMSUFRemet = (double?)x.Element(x.GetDefaultNamespace() + "vICMSUFRemet") ?? 0,
                                                vBCST = (double)x.Element(x.GetDefaultNamespace() + "vBCST"),
                                                vST = (double)x.Element(x.GetDefaultNamespace() + "vST"),
                                                vProd = (double)x.Element(x.GetDefaultNamespace() + "vProd"),
                                                vFrete = (double)x.Element(x.GetDefaultNamespace() + "vFrete"),
                                                vSeg = (double)x.Element(x.GetDefaultNamespace() + "vSeg"),
                                                vDesc = (double)x.Element(x.GetDefaultNamespace() + "vDesc"),
                                                vII = (double)x.Element(x.GetDefaultNamespace() + "vII"),
                                                vIPI = (double)x.Element(x.GetDefaultNamespace() + "vIPI"),
                                                vPIS = (double)x.Element(x.GetDefaultNamespace() + "vPIS"),
                                                vCOFINS = (double)x.Element(x.GetDefaultNamespace() + "vCOFINS"),
                                                vOutro = (double)x.Element(x.GetDefaultNamespace() + "vOutro"),
                                                vTotTrib = (double?)x.Element(x.GetDefaultNamespace() + "vTotTrib"),
                                                vNF = (double)x.Element(x.GetDefaultNamespace() + "vNF"),
                                            }).FirstOrDefault(),
                                                Transp = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "transp").Select(x => new
                                                {
                                                    modFrete = (string)x.Element(x.GetDefaultNamespace() + "modFrete"),
                                                    transporta = doc.Descendants().Where(x2 => x2.Parent != null && x2.Parent.Name.LocalName == "transp" && x2.Name.LocalName == "transporta").Select(x2 => new
                                                    {
                                                        CNPJ = (string)x.Element(x.GetDefaultNamespace() + "transporta").Element(x.GetDefaultNamespace() + "CNPJ"),
                                                        CPF = (string)x.Element(x.GetDefaultNamespace() + "transporta").Element(x.GetDefaultNamespace() + "CPF"),
                                                        xNome = (string)x.Element(x.GetDefaultNamespace() + "transporta").Element(x.GetDefaultNamespace() + "xNome"),
                                                        IE = (string)x.Element(x.GetDefaultNamespace() + "transporta").Element(x.GetDefaultNamespace() + "IE"),
                                                        xEnder = (string)x.Element(x.GetDefaultNamespace() + "transporta").Element(x.GetDefaultNamespace() + "xEnder"),
                                                        xMun = (string)x.Element(x.GetDefaultNamespace() + "transporta").Element(x.GetDefaultNamespace() + "xMun"),
                                                        UF = (string)x.Element(x.GetDefaultNamespace() + "transporta").Element(x.GetDefaultNamespace() + "UF"),
                                                    }).FirstOrDefault(),
                                                    veicTransp = doc.Descendants().Where(x2 => x2.Parent != null && x2.Parent.Name.LocalName == "transp" && x2.Name.LocalName == "veicTransp").Select(x2 => new
                                                    {
                                                        placa = (string)x.Element(x.GetDefaultNamespace() + "veicTransp").Element(x.GetDefaultNamespace() + "placa"),
                                                        UF = (string)x.Element(x.GetDefaultNamespace() + "veicTransp").Element(x.GetDefaultNamespace() + "UF"),
                                                        RNTC = (string)x.Element(x.GetDefaultNamespace() + "veicTransp").Element(x.GetDefaultNamespace() + "RNTC"),
                                                    }).FirstOrDefault(),
                                                    vol = doc.Descendants().Where(x2 => x2.Name.LocalName == "vol").Select(x2 => new
                                                    {
                                                        qVol = (double?)x2.Element(x2.GetDefaultNamespace() + "qVol"),
                                                        esp = (string)x2.Element(x2.GetDefaultNamespace() + "esp"),
                                                        marca = (string)x2.Element(x2.GetDefaultNamespace() + "marca"),
                                                        nVol = (string)x2.Element(x2.GetDefaultNamespace() + "nVol"),
                                                        pesoL = (double?)x2.Element(x2.GetDefaultNamespace() + "pesoL"),
                                                        pesoB = (double?)x2.Element(x2.GetDefaultNamespace() + "pesoB"),
                                                    }).FirstOrDefault()
                                                }).FirstOrDefault(),
                                                cobr = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "fat").Select(x => new
                                                {
                                                    nFat = (string)x.Element(x.GetDefaultNamespace() + "nFat"),
                                                    vOrig = (double?)x.Element(x.GetDefaultNamespace() + "vOrig"),
                                                    vDesc = (double?)x.Element(x.GetDefaultNamespace() + "vDesc"),
                                                    vLiq = (double?)x.Element(x.GetDefaultNamespace() + "vLiq")
                                                }).FirstOrDefault(),
                                                    infAdic = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "infAdic").Select(x => new
                                                    {
                                                        infCpl = (string)x.Element(x.GetDefaultNamespace() + "infCpl")
                                                    }).FirstOrDefault(),
                                                    infProt = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "protNFe" && x.Name.LocalName == "infProt").Select(x => new
                                                    {
                                                        cStat = (int?)x.Element(x.GetDefaultNamespace() + "cStat"),
                                                        xMotivo = (string)x.Element(x.GetDefaultNamespace() + "xMotivo"),
                                                        nProt = (string)x.Element(x.GetDefaultNamespace() + "nProt"),
                                                        dhRecbto = (DateTime?)x.Element(x.GetDefaultNamespace() + "dhRecbto"),
                                                        nRec = (string)x.Element(x.GetDefaultNamespace() + "nRec")
                                                    }).FirstOrDefault(),
                                                    detPag = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "pag" && x.Name.LocalName == "detPag").Select(x => new
                                                    {
                                                        indPag = (int?)x.Element(x.GetDefaultNamespace() + "indPag"),
                                                        tPag = (string)x.Element(x.GetDefaultNamespace() + "tPag"),
                                                        vPag = (double)x.Element(x.GetDefaultNamespace() + "vPag"),
                                                        card = doc.Descendants().Where(x2 => x2.Parent != null && x2.Parent.Name.LocalName == "detPag" && x2.Name.LocalName == "card").Select(x2 => new
                                                        {
                                                            tpIntegra = (string)x2.Element(x2.GetDefaultNamespace() + "tpIntegra"),
                                                        }).FirstOrDefault(),
                                                        vTroco = (double?)x.Parent.Element(x.GetDefaultNamespace() + "vTroco") ?? 0
                                                    }).ToList(),
            };

            // Rejects the document when the issuer CNPJ is null or empty, or when it differs from
            // the company CNPJ after RemoveSpecialCharacters is applied to the company value. The
            // XML value is compared as it stands, so it must already be digits only to match a
            // formatted configuration value.
            if ((!string.IsNullOrEmpty(objXml.Emit.CNPJ) && objXml.Emit.CNPJ != company.Cnpj.RemoveSpecialCharacters()) || string.IsNullOrEmpty(objXml.Emit.CNPJ))
                throw new InvalidOperationException(_MSG_diff_company);

            // The invoice is assembled in memory. Nothing is saved for the invoice itself until
            // SaveInvoice near the end, although catalog records may be written in between.
            var invoice = new Invoice();
            // A new import gets InvoiceID 0. When invoiceid is given, the same value also becomes
            // OriginKey further down.
            invoice.InvoiceID = invoiceid ?? 0;
            // The protocol fragment is cut from the raw text. Splitting on both markers and
            // dropping empty pieces leaves, at index 1, the text between the first "<protNFe" and
            // the first "</protNFe>". For "<nfeProc><NFe>…</NFe><protNFe
            // versao=…><infProt>…</infProt></protNFe></nfeProc>" that piece is "
            // versao=…><infProt>…</infProt>", and it is later wrapped back in the two markers.
            string[] separator = new string[] { "<protNFe", "</protNFe>" };
            string[] strSplitArr = xml.Split(separator, StringSplitOptions.RemoveEmptyEntries);

            // Index 1 is read only when an infProt under protNFe was found, so a document without
            // a protocol never uses the split array.
            if (objXml.infProt != null)
                invoice.ProtocolXml = "<protNFe" + strSplitArr[1] + "</protNFe>";

            // CRT comes from the emit group. Its non-nullable cast has already thrown during
            // projection if the element was absent.
            invoice.CompanyCrt = objXml.Emit.CRT;
            // The protocol number stays null when there is no protNFe/infProt pair.
            invoice.Protocol = objXml.infProt != null ? objXml.infProt.nProt : null;
            // Only tpNF equal to 1 maps to Saida. A tpNF of 0, any other value, or a missing tpNF
            // all map to Entrada.
            invoice.OperationTypeID = objXml.Ide.tpNF == 1 ? (int)OperationTypeEnum.Saida : (int)OperationTypeEnum.Entrada;
            invoice.OriginID = (int)origin;
            // Environment, StateCode and CityCode fall back to 0 when their ide elements are
            // missing.
            invoice.Environment = objXml.Ide.tpAmb.GetValueOrDefault();
            invoice.StateCode = objXml.Ide.cUF.GetValueOrDefault();
            invoice.CityCode = objXml.Ide.cMunFG.GetValueOrDefault();
            invoice.InvoiceNumber = objXml.Ide.nNF;
            invoice.InvoiceSerie = objXml.Ide.serie;
            // IssueDate and InputOutputDate take dhEmi and dhSaiEnt as parsed, and each is null
            // when its element is absent.
            invoice.IssueDate = objXml.Ide.dhEmi;
            invoice.InputOutputDate = objXml.Ide.dhSaiEnt == null ? objXml.Ide.dhSaiEnt : objXml.Ide.dhSaiEnt;
            // A mod of 55 gives model 1. Any other value, or none, gives 2; for example, 65 gives
            // 2.
            invoice.InvoiceModel = objXml.Ide.mod == 55 ? 1 : 2;
            // Totals come from ICMSTot. vNF, vProd, vDesc, vFrete, vOutro and vSeg were required
            // by their casts, while vTotTrib becomes 0 when absent.
            invoice.Total = objXml.ICMSTot.vNF;
            invoice.ProductTotal = objXml.ICMSTot.vProd;
            // Discount, Shipping, GeneralTaxes and Insurance here are invoice-level totals. The
            // per-item values set in the loop are read from each prod separately.
            invoice.Discount = objXml.ICMSTot.vDesc;
            invoice.Shipping = objXml.ICMSTot.vFrete;
            invoice.GeneralTaxes = objXml.ICMSTot.vOutro;
            invoice.Insurance = objXml.ICMSTot.vSeg;
            invoice.TotalTax = objXml.ICMSTot.vTotTrib.GetValueOrDefault();
            // Sets a provisional delivery document. Without an entrega group it takes the
            // destination CPF, or the CNPJ when the CPF is null. With entrega it prefers the
            // entrega CNPJ, and the value is set again after buildPersonInvoice.
            invoice.DeliveryCnpjCpf = objXml.Entrega == null ? (objXml.Dest.CPF != null ? objXml.Dest.CPF : objXml.Dest.CNPJ) : (objXml.Entrega.CNPJ ?? objXml.Entrega.CPF);
            // tpNF is also kept as its raw code, 0 when missing, alongside the mapped
            // OperationTypeID.
            invoice.OperationTypeCode = objXml.Ide.tpNF.GetValueOrDefault();
            // indFinal and indPres are copied as codes. indFinal becomes 0 when absent, while
            // indPres stays null.
            invoice.IsConsumer = objXml.Ide.indFinal.GetValueOrDefault();
            invoice.InvoiceConsumerPresenceCode = objXml.Ide.indPres;
            // Only tpAmb 2 sets InHomologation. A missing tpAmb leaves it false while Environment
            // is 0.
            invoice.InHomologation = objXml.Ide.tpAmb == 2;

            // The duplicate check runs once the header fields are filled, because CheckExists
            // receives this partly built invoice. It runs before buildPersonInvoice and before the
            // CFOP, unit and item writes below. A positive result aborts with
            // _MSG_already_imported.
            if (CheckExists(invoice, false) > 0)
                throw new InvalidOperationException(_MSG_already_imported);

            // Exactly one NFref becomes ReturnAccessKey and is not added to AccessKeyReferenced.
            // With zero entries nothing is added; with two or more, each is appended to
            // AccessKeyReferenced.
            if (objXml.Ide.NFref.Count() == 1)
                invoice.ReturnAccessKey = objXml.Ide.NFref[0].refNFe;
            else
                objXml.Ide.NFref.ForEach(x => invoice.AccessKeyReferenced.Add(new InvoiceAccessKeyReference { ReferencedAccessKey = x.refNFe }));

            // finNFe is stored as text, so 4 becomes "4"; it stays null when the element is
            // absent.
            invoice.TargetIssueCode = objXml.Ide.finNFe?.ToString();

            // The destination address guards against a null dest or enderDest and then uses null,
            // or 0 for the two numeric codes. cPais was already 0 when missing, while the
            // non-nullable cast for cMun required that element.
            var personAddressInvoice = new Models.Person.PersonInvoiceAddress()
            {
                Address = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xLgr : null,
                Number = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.nro : null,
                Complement = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xCpl : null,
                District = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xBairro : null,
                City = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xMun : null,
                State = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.UF : null,
                Zipcode = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.CEP : null,
                CityIbgeCode = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.cMun : 0,
                CountryBacenCode = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.cPais : 0,
                AddressTypeID = (int)RalsaZo.Models.Person.PersonInvoiceAddressTypeEnum.Main
            };

            // Unlike the address above, these fields read Dest and enderDest without guards. They
            // rely on the structure check, which requires both groups to exist.
            invoice.PersonInvoice = new Models.Person.PersonInvoice()
            {
                OfficialName = objXml.Dest.xNome,
                Cpf = objXml.Dest.CPF,
                Cnpj = objXml.Dest.CNPJ,
                Ie = objXml.Dest.IE,
                Phone = objXml.Dest.enderDest.fone,
                PersonInvoiceAddressList = new List<RalsaZo.Models.Person.PersonInvoiceAddress>() { personAddressInvoice },
                IsClient = true
            };
            // Runs after PersonInvoice is set, so it works from the destination data just copied.
            buildPersonInvoice(invoice);

            // When entrega exists, the delivery document is set again after buildPersonInvoice, so
            // the entrega value is the one that remains.
            if (objXml.Entrega != null)
            {
                invoice.DeliveryCnpjCpf = objXml.Entrega.CNPJ;

                // A null or empty CNPJ falls through to the CPF. The ?? form used earlier only
                // falls through on null and would keep an empty CNPJ.
                if (string.IsNullOrEmpty(invoice.DeliveryCnpjCpf))
                    invoice.DeliveryCnpjCpf = objXml.Entrega.CPF;
            }

            // Builds the carrier data. Each field is null, or 0 for the volume quantity and
            // weights, when transp or the relevant subgroup is missing; when the subgroup exists
            // but lacks an element, the value is null. transporta and veicTransp are detected
            // anywhere in the document, but their values are read from this transp element's own
            // children. ShippingTypeID is filled in later from modFrete.
            invoice.InvoiceCarrier = new InvoiceCarrier()
            {
                VehiclePlate = objXml.Transp != null && objXml.Transp.veicTransp != null ? objXml.Transp.veicTransp.placa : null,
                AnttCode = objXml.Transp != null && objXml.Transp.veicTransp != null ? objXml.Transp.veicTransp.RNTC : null,
                VolumeType = objXml.Transp != null && objXml.Transp.vol != null ? objXml.Transp.vol.esp : null,
                VolumeNumber = objXml.Transp != null && objXml.Transp.vol != null ? objXml.Transp.vol.nVol : null,
                VolumeMark = objXml.Transp != null && objXml.Transp.vol != null ? objXml.Transp.vol.marca : null,
                VolumeAmount = objXml.Transp != null && objXml.Transp.vol != null ? objXml.Transp.vol.qVol : 0,
                NetWeight = objXml.Transp != null && objXml.Transp.vol != null ? objXml.Transp.vol.pesoL : 0,
                GrossWeight = objXml.Transp != null && objXml.Transp.vol != null ? objXml.Transp.vol.pesoB : 0,
                CnpjCpf = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.CNPJ ?? objXml.Transp.transporta.CPF : null,
                Name = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.xNome : null,
                Ie = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.IE : null,
                Address = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.xEnder : null,
                City = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.xMun : null,
                State = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.UF : null,
                VehicleState = objXml.Transp != null && objXml.Transp.veicTransp != null ? objXml.Transp.veicTransp.UF : null
            };

            // Company is the loaded configuration, while the billing address below comes from the
            // issuer block of the XML, so the stored address reflects the document.
            invoice.Company = company;
            // cMun here was required by its cast. cPais is 0 when missing, and StateIbgeCode uses
            // ide cUF, which is also 0 when missing.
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
                StateIbgeCode = objXml.Ide.cUF.GetValueOrDefault()
            };

            // Must run before the CFOP lookup, which reads invoice.TransactionNature and its
            // CfopList.
            buildInvoiceTransactionNature(invoice);

            // Only the first product's CFOP decides the invoice default. It is parsed as an
            // integer, so "5102" matches Code 5102. "0" is used if the product list is empty, and
            // a non-numeric CFOP makes int.Parse throw.
            var cfop = invoice.TransactionNature.CfopList.FirstOrDefault(x => x.Code == int.Parse(objXml.Prod.FirstOrDefault()?.CFOP ?? "0"));

            // A CFOP that is not in the nature's list is looked up in the whole CFOP table
            // instead.
            if (cfop == null)
            {
                // Lists the full CFOP table with no filters. The code is parsed and turned back
                // into text before the comparison, which drops leading zeros: "05102" is compared
                // as "5102".
                var cfopOnDatabase = new TaxCfopBusiness(installAttributes, logger).List(null, null, null).FirstOrDefault(x => x.Code == int.Parse(objXml.Prod.FirstOrDefault()?.CFOP ?? "0").ToString());

                // If the table has the CFOP, it is linked to the invoice's transaction nature and
                // used as the match. Otherwise cfop stays null.
                if (cfopOnDatabase != null)
                {
                    // The link is marked non-main. It carries the nature id and name taken from
                    // the invoice, plus installAttributes.ClientId as InstallID.
                    var transactionCfop = new RalsaZo.Models.Tax.TransactionNatureCfop()
                    {
                        TaxCfopID = cfopOnDatabase.TaxCfopID,
                        TransactionNatureID = invoice.TransactionNature.TransactionNatureID,
                        TransactionNatureName = invoice.TransactionNature.Name,
                        IsMain = false,
                        InstallID = installAttributes.ClientId
                    };

                    // The link is saved at once, and CfopAdd's returned id is stored on the link
                    // object.
                    transactionCfop.TransactionNatureCfopID = new TransactionNatureDataAccess(installAttributes, logger).CfopAdd(transactionCfop);

                    // cfop now refers to the new link, whose TaxCfopID is the id from the table.
                    cfop = transactionCfop;
                }
            }

            // This line needs a CFOP from either the nature or the table, because TaxCfopID is
            // read from cfop directly.
            invoice.DefaultCfopID = cfop.TaxCfopID;
            // The item list is rebuilt here, and the loop adds one InvoiceItem for each prod.
            invoice.Items = new List<InvoiceItem>();

            // Index i walks prod, det and imposto together. The three lists were gathered
            // separately in document order, so the i-th entry of each is taken to belong to the
            // same det.
            for (int i = 0; i < objXml.Prod.Count; i++)
            {
                var item = objXml.Prod[i];
                // This unit carries only the commercial unit code and goes on the invoice line.
                // The catalog unit found or created below goes on the Item.
                var itemUnit = new ItemUnit()
                {
                    Code = item.uCom
                };
                // Units are looked up by uCom on every iteration, even when several products share
                // the same unit.
                var itemUnitOnDatabase = new ItemUnitBusiness(installAttributes, logger).GetByName(item.uCom);

                // A missing unit is created with uCom as both code and name and is marked not
                // predefined. The object returned by Save replaces the null, so the Item below can
                // take its ItemUnitID.
                if (itemUnitOnDatabase == null)
                {
                    var newItemUnit = new ItemUnit
                    {
                        ItemUnitID = 0,
                        Code = item.uCom,
                        Name = item.uCom,
                        IsPreDefined = false
                    };

                    itemUnitOnDatabase = new ItemUnitBusiness(installAttributes, logger).Save(newItemUnit);
                }

                // Builds the invoice line from the XML product data. Convert.ToInt32 turns a
                // missing EXTIPI into 0 and throws FormatException on non-numeric text. The bar
                // code falls back to cProd only when cEAN is empty text; a missing cEAN stays
                // null. IsService depends only on the invoice model. The four tax amounts start at
                // 0, and InvoiceItemSequencial numbers the lines from 1 in document order.
                var invoiceItem = new InvoiceItem()
                {
                    Name = item.xProd,
                    GTIN = item.cEAN,
                    NcmCode = item.NCM?.ToString(),
                    CestCode = item.CEST?.ToString(),
                    BenefitCode = item.BenefitCode,
                    NcmExCode = Convert.ToInt32(item.EXTIPI),
                    TaxCfopCode = item.CFOP,
                    Item = new Item()
                    {
                        Name = item.xProd,
                        BarCode = item.cEAN != "" ? item.cEAN : item.cProd,
                        IsService = invoice.InvoiceModel == (int)InvoiceModelEnum.ServiceNFe,
                        InternalCode = item.cProd,
                        nItemImported = objXml.det[i].nItem,
                        ItemUnit = itemUnitOnDatabase,
                        ItemUnitID = itemUnitOnDatabase.ItemUnitID
                    },
                    ItemUnitID = itemUnit.ItemUnitID,
                    ItemUnit = itemUnit,
                    Amount = item.qCom,
                    Value = item.vUnCom,
                    Total = item.vProd,
                    Shipping = item.vFrete,
                    Insurance = item.vSeg,
                    Discount = item.vDesc,
                    GeneralTaxes = item.vOutro,
                    PurchaseOrderNumber = item.xPed,
                    PurchaseOrderItemNumber = item.nItemPed,
                    FederalTax = 0,
                    ImportTax = 0,
                    StateTax = 0,
                    MunicipalTax = 0,
                    InvoiceItemSequencial = i + 1
                };

                // Unless ignoreForBrabedor is set, the catalog is first searched by cProd, which
                // is passed as both arguments. A null result becomes 0.
                if (!ignoreForBrabedor)
                {
                    // ItemID and Item.ItemID are assigned together, so the two stay equal
                    // whichever lookup matches.
                    invoiceItem.ItemID = invoiceItem.Item.ItemID = new ItemDataAccess(installAttributes, logger).GetItemIDByBarcode(item.cProd, item.cProd) ?? 0;
                }

                // The EAN lookup runs when the code lookup was skipped or found nothing.
                // GetValueOrDefault turns a miss into 0, the value the tests below check for.
                if (invoiceItem.ItemID <= 0)
                {
                    invoiceItem.ItemID = invoiceItem.Item.ItemID = new ItemDataAccess(installAttributes, logger).GetItemIDByBarcode(item.cEAN).GetValueOrDefault();
                }

                // A match replaces the Item built above with the catalog's invoicing version.
                // Otherwise the branch below tries name similarity and bar code, then either loads
                // or saves the item.
                if (invoiceItem.ItemID != 0)
                    invoiceItem.Item = new ItemDataAccess(installAttributes, logger).GetForInvoice(invoiceItem.ItemID);
                else
                {
                    if (invoiceItem.ItemID <= 0)
                    {
                        ItemXls itemSimilar = null;
                        // The catalog is searched by this product's name, so only its matches are
                        // candidates.
                        itemSimilar = new ItemDataAccess(installAttributes, logger).Export(item.xProd).FirstOrDefault(x => x.SimilarityQuantity >= 80);

                        // Only the first candidate with SimilarityQuantity of at least 80 is
                        // taken. Its ItemID, when nonzero, is written to both the line and its
                        // Item, which sends the product into the load-or-save step below with an
                        // id.
                        if (itemSimilar != null)
                        {
                            if (itemSimilar?.ItemID != 0)
                            {
                                invoiceItem.ItemID = invoiceItem.Item.ItemID = itemSimilar.ItemID;
                            }
                        }
                    }

                    // The NCM and CEST codes of every product are collected so that one
                    // ListByCodeList call per kind covers them all. A missing code becomes empty
                    // text, since ToString on an empty nullable int returns "". The lists are
                    // rebuilt for each unmatched product.
                    List<string> ncmCodes = new List<string>();
                    objXml.Prod.ForEach(x => { ncmCodes.Add(x.NCM.ToString()); });

                    List<string> cestCodes = new List<string>();
                    objXml.Prod.ForEach(x => { cestCodes.Add(x.CEST.ToString()); });

                    var ncmList = new NcmBusiness(installAttributes, logger).ListByCodeList(ncmCodes);
                    var cestList = new CestBusiness(installAttributes, logger).ListByCodeList(cestCodes);

                    // The current product's NCM and CEST records are picked by text comparison. If
                    // nothing matches, NcmID or CestID is left null on the model.
                    var ncmResult = ncmList.Where(x => x.NcmCode == item.NCM.ToString()).FirstOrDefault();
                    var cestResult = cestList.Where(x => x.CestCode == item.CEST.ToString()).FirstOrDefault();

                    // Takes the IPI value from this product's imposto entry. The value is 0 when
                    // imposto has no entry at this index, and null when the entry lacks IPI or
                    // IPITrib; null is treated as 0 in the cost.
                    var ipiValue = i < objXml.imposto.Count ? objXml.imposto[i].IPI?.IPITrib?.vIPI : 0;

                    // The unit cost adds the IPI spread over the quantity, rounded to 4 places
                    // with banker's rounding. For example, vUnCom 10, vIPI 3 and qCom 4 give 10 +
                    // 0.75 = 10.75. A qCom of 0 makes the division NaN or infinite, and the
                    // decimal cast then throws OverflowException.
                    decimal cost = (decimal)(item.vUnCom + Math.Round((ipiValue ?? 0) / item.qCom, 4));

                    // Builds the catalog item model that is saved when no stored item is loaded
                    // below. Cost subtracts the per-unit discount with the same rounding, so vDesc
                    // 2 turns the 10.75 above into 10.25. CstID holds the ICMS origin digit, or 0
                    // when imposto or ICMS is missing, and InStock follows the company setting.
                    var itemModel = new RalsaZo.Models.Catalog.Item()
                    {
                        ItemID = invoiceItem.ItemID,
                        ItemUnitID = itemUnitOnDatabase != null ? itemUnitOnDatabase.ItemUnitID : (int)RalsaZo.Models.Catalog.ItemUnitDefaultEnum.UNIDADE,
                        ItemTypeID = (int)RalsaZo.Models.Catalog.ItemTypeEnum.Item,
                        Name = item.xProd,
                        Cost = cost -= (decimal)Math.Round(item.vDesc / item.qCom, 4),
                        SaleValue = 0,
                        InNf = true,
                        IsActive = true,
                        InBalance = false,
                        TaxItemTypeID = (int)TaxItemTypeEnum.MercadoriaRevenda,
                        NcmID = ncmResult?.NcmID,
                        CestID = cestResult?.CestID,
                        CstID = i < objXml.imposto.Count && objXml.imposto[i].ICMS != null ? objXml.imposto[i].ICMS.orig : 0,
                        InStock = company.ImportXmlInStockMoves,
                        BarCode = item.cEAN
                    };

                    // An empty or invalid GTIN is replaced only for items that still have no id.
                    // The product code becomes InternalCode, and a new bar code is built as "2"
                    // followed by GetNewSystemBarcode's value passed through FormatLength(12).
                    if (string.IsNullOrEmpty(itemModel.BarCode) || !(RalsaZo.Utils.Application.IsValidGtin(itemModel.BarCode)))
                    {
                        if (invoiceItem.ItemID <= 0)
                        {
                            itemModel.InternalCode = item.cProd;
                            itemModel.BarCode = $"2{new ItemBusiness(installAttributes, logger).GetNewSystemBarcode().FormatLength(12)}";
                        }
                    }

                    // An item still without an id gets one last lookup by the chosen or generated
                    // bar code, giving 0 when nothing is found.
                    if (invoiceItem.ItemID <= 0)
                    {
                        invoiceItem.ItemID = invoiceItem.Item.ItemID = new ItemBusiness(installAttributes, logger).GetItemIDByBarcode(itemModel.BarCode).GetValueOrDefault();
                    }
                    else
                    {
                        // For an item with an id, the stored InternalCode is always kept. The
                        // stored bar code is used only when the XML bar code is empty; otherwise
                        // the XML one stays.
                        var itemModelFromDb = new ItemBusiness(installAttributes, logger).Get(invoiceItem.ItemID);
                        itemModel.InternalCode = itemModelFromDb.InternalCode;
                        itemModel.BarCode = string.IsNullOrEmpty(itemModel.BarCode) ? itemModelFromDb.BarCode : itemModel.BarCode;
                    }

                    // An id with ignoreForBrabedor unset loads the stored item unchanged. With no
                    // id, or with ignoreForBrabedor set, the model is saved instead.
                    if (invoiceItem.ItemID > 0 && !ignoreForBrabedor)
                    {
                        invoiceItem.Item = new ItemBusiness(installAttributes, logger).Get(invoiceItem.ItemID);
                    }
                    else
                    {
                        // The item returned by Save becomes the line's Item and supplies the
                        // ItemID.
                        invoiceItem.Item = new ItemBusiness(installAttributes, logger).Save(itemModel);
                        invoiceItem.ItemID = invoiceItem.Item.ItemID;
                    }
                }

                // Indexes imposto without a bounds check, unlike the guarded reads above, so every
                // product needs its own imposto entry.
                var taxes = objXml.imposto[i];
                // Tax rows are built for each tribute present in this product's imposto. Each
                // block below adds at most one row, except IPI, which can add two.
                invoiceItem.InvoiceItemTaxList = new List<InvoiceItemTax>();

                // Builds the ICMS row. Most values come from the first ICMS10, 20, 30, 70 or 90
                // subgroup present; for any other subgroup, the base, rate, amount and ST fields
                // are 0, and pCredSN and vCredICMSSN are null. motDesICMS is read from ICMS10
                // only. orig, CST and CSOSN are searched at any depth and default to 0.
                if (taxes.ICMS != null)
                {
                    // The origin digit is kept on the invoice line, just as it is stored in CstID
                    // on a newly built catalog item.
                    invoiceItem.CstDigit = taxes.ICMS.orig;
                    // Cst takes CSOSN when it is nonzero and CST otherwise: CSOSN 102 gives 102,
                    // and CST 00 without CSOSN gives 0. Both mode ids add 1 to the XML code, so
                    // modBC 3 becomes 4 and a null stays null. BasisDestinationCalculation repeats
                    // vBC.
                    var icmsTax = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)EnumTaxTribute.ICMS,
                        Cst = taxes.ICMS.CSOSN != 0 ? taxes.ICMS.CSOSN : taxes.ICMS.CST,
                        Name = "ICMS",
                        IcmsTaxModeID = taxes.ICMS.modBC + 1,
                        Bc = taxes.ICMS.vBC,
                        Aliq = taxes.ICMS.pICMS,
                        Tax = taxes.ICMS.vICMS,
                        FcpAliquote = taxes.ICMS.pFCP,
                        Fcp = taxes.ICMS.vFCP,
                        IcmsSTTaxModeID = taxes.ICMS.modBCST + 1,
                        AliquotModality = taxes.ICMS.pMVAST,
                        ReductionPercentual = taxes.ICMS.pRedBCST,
                        BcST = taxes.ICMS.vBCST,
                        AliquoteSubstitution = taxes.ICMS.pICMSST,
                        SubstituteTax = taxes.ICMS.vICMSST,
                        TaxExemptionValue = taxes.ICMS.vICMSDeson,
                        ExemptionCode = taxes.ICMS.motDesICMS,
                        DeferralAliquote = taxes.ICMS.pDif,
                        DeferralValue = taxes.ICMS.vICMSDif,
                        AliqCred = taxes.ICMS.pCredSN,
                        IcmsCred = taxes.ICMS.vCredICMSSN,
                        BasisDestinationCalculation = taxes.ICMS.vBC
                    };
                    invoiceItem.InvoiceItemTaxList.Add(icmsTax);
                }

                // IPI may give a taxed row from IPITrib, whose CST cast required that element, and
                // a separate row holding only the CST from IPINT. Both rows use the IPI tribute
                // id.
                if (taxes.IPI != null)
                {
                    if (taxes.IPI.IPITrib != null)
                    {
                        var ipiTax = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)EnumTaxTribute.IPI,
                            Name = "IPI",
                            Cst = taxes.IPI.IPITrib.CST,
                            Bc = taxes.IPI.IPITrib.vBC,
                            Aliq = taxes.IPI.IPITrib.pIPI,
                            Tax = taxes.IPI.IPITrib.vIPI
                        };

                        invoiceItem.InvoiceItemTaxList.Add(ipiTax);
                    }
                    if (taxes.IPI.IPINT != null)
                    {
                        var ipiTax = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)EnumTaxTribute.IPI,
                            Name = "IPI",
                            Cst = taxes.IPI.IPINT.CST,
                        };

                        invoiceItem.InvoiceItemTaxList.Add(ipiTax);
                    }
                }

                // The import tax row records only its base, both as Bc and as
                // BasisDestinationCalculation, with no rate or amount.
                if (taxes.II != null)
                {
                    var iiTax = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)EnumTaxTribute.II,
                        Bc = taxes.II.vBC,
                        Name = "II",
                        BasisDestinationCalculation = taxes.II.vBC,
                    };
                    invoiceItem.InvoiceItemTaxList.Add(iiTax);
                }

                // PIS and COFINS were read from the first child group that has elements of its
                // own, or from the PIS or COFINS element itself when no child does. So whichever
                // variant the XML uses fills the same four fields.
                if (taxes.PIS != null)
                {
                    var pisTax = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)EnumTaxTribute.PIS,
                        Bc = taxes.PIS.vBC,
                        Cst = taxes.PIS.CST,
                        Name = "PIS",
                        Aliq = taxes.PIS.pPIS,
                        Tax = taxes.PIS.vPIS,
                        BasisDestinationCalculation = taxes.PIS.vBC,
                    };
                    invoiceItem.InvoiceItemTaxList.Add(pisTax);
                }

                // Same mapping as PIS, using the COFINS rate and amount.
                if (taxes.COFINS != null)
                {
                    var cofinsTax = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)EnumTaxTribute.COFINS,
                        Bc = taxes.COFINS.vBC,
                        Cst = taxes.COFINS.CST,
                        Name = "COFINS",
                        Aliq = taxes.COFINS.pCOFINS,
                        Tax = taxes.COFINS.vCOFINS,
                        BasisDestinationCalculation = taxes.COFINS.vBC,
                    };
                    invoiceItem.InvoiceItemTaxList.Add(cofinsTax);
                }

                // Each line is added after its taxes are built, so the list keeps prod order.
                invoice.Items.Add(invoiceItem);
            }

            // Payments and duplicates are built only from pag and cobr. The item data above plays
            // no part in them.
            invoice.Payments = new List<InvoicePayment>();
            // The NoPayment type is fetched once before the loop, and every row below reuses its
            // PaymentTypeID.
            var paymentType = new PaymentTypeBusiness(installAttributes, logger).Get((int)PaymentTypeEnum.NoPayment);

            // Adds one payment row for each detPag with its vPag value, plus possibly a change
            // row.
            foreach (var payment in objXml.detPag)
            {
                var invoicePayment = new InvoicePayment();
                invoicePayment.Value = payment.vPag;

                // When InvoiceModel equals the NFCe model and pag carries a vTroco above 0, the
                // first detPag is split into its paid value and a negative change row: vPag 50 and
                // vTroco 8 give 50 and -8. vTroco is read from the shared pag element, so every
                // entry sees the same value, and the reference comparison limits the split to the
                // first entry.
                if (payment.vTroco > 0 && invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe && payment == objXml.detPag[0])
                {
                    // The paid value is added first with the payment type, then a fresh row is
                    // prepared for the change.
                    invoicePayment.PaymentTypeID = paymentType.PaymentTypeID;
                    invoice.Payments.Add(invoicePayment);
                    invoicePayment = new InvoicePayment();
                    // The change is negated so the two rows net to the amount kept, for example 50
                    // + (-8) = 42.
                    invoicePayment.Value = payment.vTroco * -1;
                }

                // Runs in every case and sets the type on whichever row is current: the plain
                // payment or the change row.
                invoicePayment.PaymentTypeID = paymentType.PaymentTypeID;
                invoice.Payments.Add(invoicePayment);
            }

            invoice.Duplicates = new List<InvoiceDuplicate>();
            // Adds one duplicate per cobr/dup in document order.
            for (int i = 0; i < objXml.Dup.Count(); i++)
            {
                var dup = objXml.Dup[i];
                var invoiceDuplicate = new InvoiceDuplicate();
                // A missing dVenc becomes DateTime's default value.
                invoiceDuplicate.ExpireDate = dup.dVenc.GetValueOrDefault();
                invoiceDuplicate.Value = dup.vDup;
                // The description pads nNF to five digits and appends the 1-based index, so nNF
                // 123 with the second dup gives "00123-2". A missing nNF gives "00000-2".
                invoiceDuplicate.Description = $"{objXml.Ide.nNF.ToString().PadLeft(5, '0')}-{i + 1}";
                invoice.Duplicates.Add(invoiceDuplicate);
            }

            // A protocol in the XML produces one control row from infProt. Its status is
            // Authorized only for cStat 100 and Rejection for any other or missing code, and its
            // Xml is the rewrapped protNFe text.
            if (objXml.infProt != null)
            {
                invoice.InvoiceControl = new List<InvoiceControl>() {
                    new InvoiceControl()
                    {
                        // dhRecbto is null when the element is absent.
                        IssueDate = objXml.infProt.dhRecbto,
                        SendStatusID = objXml.infProt.cStat == 100 ? (int)InvoiceStatusEnum.Authorized : (int)InvoiceStatusEnum.Rejection,
                        Xml = "<protNFe" + strSplitArr[1] + "</protNFe>",
                        Receipt = objXml.infProt.nProt,
                        LastResponse = objXml.infProt.xMotivo,
                        LastResponseCode = objXml.infProt.cStat,
                        ApplicationID = 1
                    }
                };
            }
            else
            {
                // Without a protocol, one Authorized control row is recorded with the current time
                // from installAttributes, a fixed receipt, a fixed message and code 100.
                invoice.InvoiceControl = new List<InvoiceControl>() {
                    new InvoiceControl()
                    {
                        IssueDate = installAttributes.GetNow(),
                        SendStatusID = (int)InvoiceStatusEnum.Authorized,
                        Receipt = "135210004651940",
                        LastResponse = "Autorizado uso do documento fiscal",
                        LastResponseCode = 100,
                        ApplicationID = 1
                    }
                };
            }

            // ShippingTypeID is set from modFrete only when transp exists. int.Parse throws if
            // modFrete is missing or not numeric.
            if (objXml.Transp != null)
            {
                switch (int.Parse(objXml.Transp.modFrete))
                {
                    // Codes 0 to 4 and 9 map to the ShippingTypeEnum members listed; for example,
                    // 2 gives Terceiros.
                    case 0:
                        invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.Emitente;
                        break;

                    case 1:
                        invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.Destinatario;
                        break;
                    case 2:
                        invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.Terceiros;
                        break;
                    case 3:
                        invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.ProprioRemetentei;
                        break;
                    case 4:
                        invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.ProprioDestinatario;
                        break;
                    case 9:
                        invoice.InvoiceCarrier.ShippingTypeID = (int)Models.Configuration.ShippingTypeEnum.NaoTransporte;
                        break;
                    // Any other code, such as 5, leaves the carrier's ShippingTypeID as
                    // constructed.
                    default:
                        break;
                }
            }

            // Danfe gets the access key from getInvoiceKey again, the same call that filled chnfe.
            invoice.Danfe = getInvoiceKey(doc);
            // Xml keeps the complete original text, including any protocol part.
            invoice.Xml = xml;
            // Additional information is null when there is no infAdic group.
            invoice.AdditionalInformation = objXml.infAdic == null ? null : objXml.infAdic.infCpl;
            invoice.IsImported = true;

            // The contingency date and reason are copied only when xJust has text; a dhCont on its
            // own is ignored.
            if (!String.IsNullOrEmpty(objXml.Ide.xJust))
            {
                invoice.ContingencyDate = objXml.Ide.dhCont;
                invoice.ContingencyReason = objXml.Ide.xJust;
            }

            invoice.PrintOrientationID = 21;
            // OriginKey comes from the same source as InvoiceID: the given invoiceid, or 0.
            invoice.OriginKey = invoiceid ?? 0;
            invoice.IsImported = true;

            // Saves the whole invoice through a new InvoiceBusiness instance. The next line copies
            // invoice.InvoiceID into the control rows, so it depends on this call having set that
            // id.
            new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);
            // The control rows receive the invoice id before their separate save.
            invoice.InvoiceControl.ForEach(x => x.InvoiceID = invoice.InvoiceID);

            // Only the last Authorized control row is saved here. For a rejected protocol the list
            // has no such row, and null is passed.
            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoice.InvoiceControl.Where(x => x.SendStatusID.GetValueOrDefault() == (int)(InvoiceStatusEnum.Authorized)).LastOrDefault());

            // The result is re-read by id, so the caller gets the stored state rather than the
            // in-memory object built above.
            return Get(invoice.InvoiceID);
        }
    }
}
