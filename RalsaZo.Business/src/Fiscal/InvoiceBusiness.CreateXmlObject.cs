/*
 * Turns the text of an electronic invoice XML into an anonymous object graph. It first checks that
 * a fixed set of structural elements exists, and stops with an exception if any is missing. It
 * then builds each section by scanning all descendants for an element with a given local name
 * under a parent with a given local name. The helper readers in this partial class do the type
 * conversion for each field. Repeated parts (items, products, taxes, duplicates, payments) become
 * lists in document order, and single parts come from the first match.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Linq;
using RalsaZo.DataAccess;
using static System.Xml.Linq.XObject;
using RalsaZo.Utils;
using RalsaZo.Models;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region GET DATA
        /// <summary>
        /// Accepts the whole invoice document as a string and returns the built object typed only
        /// as object, so callers can reach its properties only through reflection, dynamic or
        /// serialization. Nothing is cached or stored on the instance, and each call parses the
        /// text again. It throws when the text is not well-formed XML, when the structural check
        /// fails, or when a field that goes through int.Parse or long.Parse is missing or not
        /// numeric. In that last case, one bad field aborts the whole result rather than leaving
        /// just that property empty.
        /// </summary>
        private object CreateXmlObject(string xml)
        {
            // XDocument.Parse throws XmlException for malformed text and ArgumentNullException for
            // null, so these errors reach the caller before the structural check runs. Every later
            // lookup compares Name.LocalName instead of the full XName. Because of that, the
            // namespace URI and any prefix on the invoice elements are ignored. A document in the
            // invoice namespace and one with no namespace are read the same way. The parsed
            // document is only read, never changed, so all the queries below can scan it
            // independently.
            XDocument def = XDocument.Parse(xml);

            // Each condition is a separate full scan of the document, and any single failure
            // throws. For example, an XML whose dest has no enderDest child fails here, before any
            // field is read. The check requires only that at least one det somewhere has prod and
            // one has imposto. It also does not require det, cobr or total to sit under infNFe.
            // The entrega, transp, cobr, protNFe, pag and infAdic sections are not checked at all,
            // so they may be absent and yield null objects or empty lists in the result.
            if (!def.Descendants().Any(x => x.Name.LocalName == "infNFe")
                || !def.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide")
                || !def.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit")
                || !def.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "emit" && x.Name.LocalName == "enderEmit")
                || !def.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest")
                || !def.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "dest" && x.Name.LocalName == "enderDest")
                || !def.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod")
                || !def.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto")
                || !def.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot"))
            {
                // The same exception and message are used whichever of the nine checks failed, so
                // the caller cannot tell from the exception which element was missing.
                // InvalidOperationException separates this structural rejection from the
                // XmlException raised by the parser for malformed text. It also separates it from
                // the FormatException raised later by int.Parse on bad field values. Callers that
                // want to report the reason differently can catch these three types on their own.
                throw new InvalidOperationException(_MSG_invalid_xml);
            }


            // Sections built with FirstOrDefault become null when no match exists, and lists
            // become empty. The items, products and taxes lists are collected by three independent
            // scans. Index i refers to the same det only when every det has exactly one prod and
            // one imposto. For example, two det elements give three lists of length two, with
            // index 0 for the first det. The cEan property has the literal SEM GTIN text removed,
            // while the similarly named cEAN holds cEANTrib. For icms, pis and cofins, the first
            // matching group child is read through Descendants, so nested fields are also found.
            return new
            {
                //InfNFe Atribute
                InvoiceKey = getInvoiceKey(def),
                InvoiceVersion = getInvoiceVersion(def),

                //InfNFe Ide
                Ide = def.Descendants()
                        .Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide")
                        .Select(ide => new
                        {
                            cUF = int.Parse(getString(ide.Elements(), "cUF")),
                            natOp = getString(ide.Elements(), "natOp"),
                            mod = int.Parse(getString(ide.Elements(), "mod")),
                            serie = getString(ide.Elements(), "serie"),
                            nNF = long.Parse(getString(ide.Elements(), "nNF")),
                            dhEmi = getDateTime(ide.Elements(), "dhEmi"),
                            dhSaiEnt = getDateTime(ide.Elements(), "dhSaiEnt"),
                            tpNF = int.Parse(getString(ide.Elements(), "tpNF")),
                            idDest = int.Parse(getString(ide.Elements(), "idDest")),
                            cMunFG = int.Parse(getString(ide.Elements(), "cMunFG")),
                            tpImp = int.Parse(getString(ide.Elements(), "tpImp")),
                            tpEmis = int.Parse(getString(ide.Elements(), "tpEmis")),
                            cDV = int.Parse(getString(ide.Elements(), "cDV")),
                            tpAmb = int.Parse(getString(ide.Elements(), "tpAmb")),
                            finNFe = getString(ide.Elements(), "finNFe"),
                            indFinal = int.Parse(getString(ide.Elements(), "indFinal")),
                            indPres = int.Parse(getString(ide.Elements(), "indPres")),
                            NFref = ide.Descendants()
                                .Where(x => x.Name.LocalName == "NFref")
                                .Select(add => new
                                {
                                    refNfe = getString(add.Elements(), "refNFe")
                                }).ToList(),
                            dhCont = getDateTime(ide.Elements(), "dhCont"),
                            xJust = getString(ide.Elements(), "xJust"),
                            indPag = getString(ide.Elements(), "indPag")
                        }).FirstOrDefault(),

                //InfNFe Emit and EnderEmit
                Emit = def.Descendants()
                .Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit")
                .Select(emit => new
                {
                    //Element emit
                    cnpj = getString(emit.Elements(), "CNPJ"),
                    cpf = getString(emit.Elements(), "CPF"),
                    xNome = getString(emit.Elements(), "xNome"),

                    enderEmit = emit.Descendants()
                        .Where(x => x.Name.LocalName == "enderEmit")
                        .Select(add => new
                        {
                            xLgr = getString(add.Elements(), "xLgr"),
                            nro = getString(add.Elements(), "nro"),
                            xCpl = getString(add.Elements(), "xCpl"),
                            xBairro = getString(add.Elements(), "xBairro"),
                            cMun = getInt(add.Elements(), "cMun"),
                            xMun = getString(add.Elements(), "xMun"),
                            uf = getString(add.Elements(), "UF"),
                            cep = getString(add.Elements(), "CEP"),
                            cPais = getInt(add.Elements(), "cPais"),
                            fone = getString(add.Elements(), "fone")

                        }).FirstOrDefault(),

                    ie = getString(emit.Elements(), "IE"),
                    crt = getInt(emit.Elements(), "CRT"),

                }).FirstOrDefault(),

                //InfNFe Dest and EnderDest
                Dest = def.Descendants()
                .Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest")
                .Select(dest => new
                {
                    //Element dest
                    cnpj = getString(dest.Elements(), "CNPJ"),
                    cpf = getString(dest.Elements(), "CPF"),
                    xNome = getString(dest.Elements(), "xNome"),

                    enderDest = dest.Descendants()
                        .Where(x => x.Name.LocalName == "enderDest")
                        .Select(enderDest => new
                        {
                            xLgr = getString(enderDest.Elements(), "xLgr"),
                            nro = getString(enderDest.Elements(), "nro"),
                            xCpl = getString(enderDest.Elements(), "xCpl"),
                            xBairro = getString(enderDest.Elements(), "xBairro"),
                            cMun = getInt(enderDest.Elements(), "cMun"),
                            xMun = getString(enderDest.Elements(), "xMun"),
                            xPais = getString(enderDest.Elements(), "xPais"),
                            uf = getString(enderDest.Elements(), "UF"),
                            cep = getString(enderDest.Elements(), "CEP"),
                            cPais = getInt(enderDest.Elements(), "cPais"),
                            fone = getString(enderDest.Elements(), "fone")

                        }).FirstOrDefault(),

                    indIeDest = getString(dest.Elements(), "indIEDest"),
                    ie = getString(dest.Elements(), "IE"),
                    suframa = getString(dest.Elements(), "ISUF"),
                    email = getString(dest.Elements(), "email")
                }).FirstOrDefault(),

                //InfNFe Entrega
                Entrega = def.Descendants()
                .Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "entrega")
                .Select(entrega => new
                {
                    cnpj = getString(entrega.Elements(), "CNPJ"),
                    cpf = getString(entrega.Elements(), "CPF"),
                    xLgr = getString(entrega.Elements(), "xLgr"),
                    nro = getString(entrega.Elements(), "nro"),
                    xCpl = getString(entrega.Elements(), "xCpl"),
                    xBairro = getString(entrega.Elements(), "xBairro"),
                    cMun = getInt(entrega.Elements(), "cMun"),
                    xMun = getString(entrega.Elements(), "xMun"),
                    uf = getString(entrega.Elements(), "UF")

                }).FirstOrDefault(),

                //Get product data in item
                items = def.Descendants()
                .Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "det")
                .Select(det => new
                {
                    nItem = getOrderItem(det)
                }).ToList(),

                //Get product data from
                products = def.Descendants()
                .Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod")
                .Select(det => new
                {
                    //Get product data in  Element: prod -> id = element : CPROD
                    cProd = getString(det.Elements(), "cProd"),

                    cEan = getString(det.Elements(), "cEAN").Replace("SEM GTIN", ""),

                    //Get product data in  Element: prod -> id = element : xProd
                    xProd = getString(det.Elements(), "xProd"),

                    //Get product data in  Element: prod -> id = element : NCM
                    ncm = getString(det.Elements(), "NCM"),

                    cest = getString(det.Elements(), "CEST"),

                    cBenef = getString(det.Elements(), "cBenef"),

                    extipi = getInt(det.Elements(), "EXTIPI"),

                    //Get product data in  Element: prod -> id = element : CFOP
                    cfop = getString(det.Elements(), "CFOP"),

                    //Get product data in  Element: prod -> id = element : UCOM
                    uCom = getString(det.Elements(), "uCom"),

                    //Get product data in  Element: prod -> id = element : QCOM
                    vQCom = getDoubleTwoDecimals(det.Elements(), "qCom"),

                    //Get product data in  Element: prod -> id = element : VUNCOM
                    vUnCom = getDoubleTwoDecimals(det.Elements(), "vUnCom"),

                    //Get product data in  Element: prod -> id = element : VPROD
                    vProd = getDoubleTwoDecimals(det.Elements(), "vProd"),

                    //Get product data in  Element: prod -> id = element : CEANTRIB
                    cEAN = getString(det.Elements(), "cEANTrib"),

                    //Get product data in  Element: prod -> id = element : UTRIB
                    uTrib = getString(det.Elements(), "uTrib"),

                    //Get product data in  Element: prod -> id = element : QTRIB
                    vQTrib = getDoubleTwoDecimals(det.Elements(), "qTrib"),

                    //Get product data in  Element: prod -> id = element : VUNTRIB
                    vUnTrib = getDoubleTwoDecimals(det.Elements(), "vUnTrib"),

                    //Get product data in  Element: prod -> id = element : VFRETE
                    vFrete = getDoubleTwoDecimals(det.Elements(), "vFrete"),

                    //Get product data in  Element: prod -> id = element : VSEG
                    vSeg = getDoubleTwoDecimals(det.Elements(), "vSeg"),

                    //Get product data in  Element: prod -> id = element : VDESC
                    vDesc = getDoubleTwoDecimals(det.Elements(), "vDesc"),

                    //Get product data in  Element: prod -> id = element : VOUTRO
                    vOutro = getDoubleTwoDecimals(det.Elements(), "vOutro"),

                    xPed = getString(det.Elements(), "xPed"),

                    nItemPed = getInt(det.Elements(), "nItemPed"),

                    rastro = det.Descendants()
                        .Where(x => x.Name.LocalName == "rastro")
                        .Select(add => new
                        {
                            nLote = getString(add.Elements(), "nLote"),
                            qLote = getString(add.Elements(), "qLote"),
                            dFab = getDateTime(add.Elements(), "dFab"),
                            dVal = getDateTime(add.Elements(), "dVal")
                        }).FirstOrDefault(),

                    med = det.Descendants()
                        .Where(x => x.Name.LocalName == "med")
                        .Select(add => new
                        {
                            cprodAnvisa = getString(add.Elements(), "cProdANVISA"),
                            vpmc = getString(add.Elements(), "vPMC")
                        }).FirstOrDefault()


                }).ToList(),



                //Get tax csosn values
                taxes = def.Descendants()
                .Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto")
                .Select(det => new
                {
                    //Get tax data in Element: imposto -> Element: ICMS -> one of the ICMS / ICMSSN elements
                    icms = det.Descendants()
                        .Where(x => x.Parent.Name.LocalName == "ICMS" && (x.Name.LocalName == "ICMS00" || x.Name.LocalName == "ICMS10" || x.Name.LocalName == "ICMS20" ||
                                    x.Name.LocalName == "ICMS30" || x.Name.LocalName == "ICMS40" || x.Name.LocalName == "ICMS41" || x.Name.LocalName == "ICMS50" ||
                                    x.Name.LocalName == "ICMS51" || x.Name.LocalName == "ICMS60" || x.Name.LocalName == "ICMS70" || x.Name.LocalName == "ICMS90" ||
                                    x.Name.LocalName == "ICMSSN101" || x.Name.LocalName == "ICMSSN102" || x.Name.LocalName == "ICMSSN201" || x.Name.LocalName == "ICMSSN202" ||
                                    x.Name.LocalName == "ICMSSN500" || x.Name.LocalName == "ICMSSN900"))
                        .Select(icms => new
                        {
                            orig = getInt(icms.Descendants(), "orig"),
                            CSOSN = getInt(icms.Descendants(), "CSOSN"),
                            CST = getInt(icms.Descendants(), "CST"),
                            modBC = getInt(icms.Descendants(), "modBC"),
                            vBC = getDoubleTwoDecimals(icms.Descendants(), "vBC"),
                            pICMS = getDoubleTwoDecimals(icms.Descendants(), "pICMS"),
                            vICMSOp = getDoubleTwoDecimals(icms.Descendants(), "vICMSOp"),
                            pDif = getDoubleTwoDecimals(icms.Descendants(), "pDif"),
                            vICMSDif = getDoubleTwoDecimals(icms.Descendants(), "vICMSDif"),
                            vICMS = getDoubleTwoDecimals(icms.Descendants(), "vICMS"),
                            vBCFCP = getDoubleTwoDecimals(icms.Descendants(), "vBCFCP"),
                            pFCP = getDoubleTwoDecimals(icms.Descendants(), "pFCP"),
                            vFCP = getDoubleTwoDecimals(icms.Descendants(), "vFCP"),
                            modBCST = getInt(icms.Descendants(), "modBCST"),
                            pMVAST = getDoubleTwoDecimals(icms.Descendants(), "pMVAST"),
                            pRedBCST = getDoubleTwoDecimals(icms.Descendants(), "pRedBCST"),
                            vBCST = getDoubleTwoDecimals(icms.Descendants(), "vBCST"),
                            vBCSTRet = getDoubleTwoDecimals(icms.Descendants(), "vBCSTRet"),
                            pST = getDoubleTwoDecimals(icms.Descendants(), "pST"),
                            vICMSSubstituto = getDoubleTwoDecimals(icms.Descendants(), "vICMSSubstituto"),
                            vICMSSTRet = getDoubleTwoDecimals(icms.Descendants(), "vICMSSTRet"),
                            vBCFCPSTRet = getDoubleTwoDecimals(icms.Descendants(), "vBCFCPSTRet"),
                            pFCPSTRet = getDoubleTwoDecimals(icms.Descendants(), "pFCPSTRet"),
                            vFCPSTRet = getDoubleTwoDecimals(icms.Descendants(), "vFCPSTRet"),
                            pRedBCEfet = getDoubleTwoDecimals(icms.Descendants(), "pRedBCEfet"),
                            vBCEfet = getDoubleTwoDecimals(icms.Descendants(), "vBCEfet"),
                            pICMSEfet = getDoubleTwoDecimals(icms.Descendants(), "pICMSEfet"),
                            vICMSEfet = getDoubleTwoDecimals(icms.Descendants(), "vICMSEfet"),
                            pICMSST = getDoubleTwoDecimals(icms.Descendants(), "pICMSST"),
                            vICMSST = getDoubleTwoDecimals(icms.Descendants(), "vICMSST"),
                            vBCFCPST = getDoubleTwoDecimals(icms.Descendants(), "vBCFCPST"),
                            pFCPST = getDoubleTwoDecimals(icms.Descendants(), "pFCPST"),
                            vFCPST = getDoubleTwoDecimals(icms.Descendants(), "vFCPST"),
                            pCredSN = getDoubleTwoDecimals(icms.Descendants(), "pCredSN"),
                            vCredICMSSN = getDoubleTwoDecimals(icms.Descendants(), "vCredICMSSN"),
                            vICMSDeson = getDoubleTwoDecimals(icms.Descendants(), "vICMSDeson"),
                            motDesICMS = getInt(icms.Descendants(), "motDesICMS"),

                        }).FirstOrDefault(),

                    ipi = det.Descendants()
                        .Where(x => x.Name.LocalName == "IPI")
                        .Select(ipi => new
                        {
                            cEnq = getInt(ipi.Descendants(), "cEnq"),

                            //Get tax data in Element: imposto -> Element: IPI -> Element : IPITrib or IPINT
                            ipiTrib = ipi.Descendants()
                                .Where(x => x.Parent.Name.LocalName == "IPI" && x.Name.LocalName == "IPITrib")
                                .Select(ipiTrib => new
                                {
                                    cst = getInt(ipiTrib.Descendants(), "CST"),
                                    vBC = getDoubleTwoDecimals(ipiTrib.Descendants(), "vBC"),
                                    pIPI = getDoubleTwoDecimals(ipiTrib.Descendants(), "pIPI"),
                                    vIPI = getDoubleTwoDecimals(ipiTrib.Descendants(), "vIPI"),
                                }).FirstOrDefault(),

                            ipiInt = ipi.Descendants()
                                .Where(x => x.Parent.Name.LocalName == "IPI" && x.Name.LocalName == "IPINT")
                                .Select(ipiInt => new
                                {
                                    cst = getInt(ipiInt.Descendants(), "CST"),
                                }).FirstOrDefault()
                        }).FirstOrDefault(),

                    ii = det.Descendants()
                        .Where(x => x.Name.LocalName == "II")
                        .Select(ii => new
                        {
                            vBC = getDoubleTwoDecimals(ii.Descendants(), "vBC"),
                            vDespAdu = getDoubleTwoDecimals(ii.Descendants(), "vDespAdu"),
                            vII = getDoubleTwoDecimals(ii.Descendants(), "vII"),
                            vIOF = getDoubleTwoDecimals(ii.Descendants(), "vIOF"),
                        }).FirstOrDefault(),

                    pis = det.Descendants()
                        .Where(x => x.Parent.Name.LocalName == "PIS" && (x.Name.LocalName == "PISAliq" || x.Name.LocalName == "PISQtde" || x.Name.LocalName == "PISNT" || x.Name.LocalName == "PISOutr"))
                        .Select(pis => new
                        {
                            cst = getInt(pis.Descendants(), "CST"),
                            qBCProd = getDouble(pis.Descendants(), "qBCProd"),
                            vAliqProd = getDouble(pis.Descendants(), "vAliqProd"),

                            vBC = getDoubleTwoDecimals(pis.Descendants(), "vBC"),
                            pPIS = getDoubleTwoDecimals(pis.Descendants(), "pPIS"),
                            vPIS = getDoubleTwoDecimals(pis.Descendants(), "vPIS"),

                        }).FirstOrDefault(),

                    cofins = det.Descendants()
                        .Where(x => x.Parent.Name.LocalName == "COFINS" && (x.Name.LocalName == "COFINSAliq" || x.Name.LocalName == "COFINSQtde" || x.Name.LocalName == "COFINSNT" || x.Name.LocalName == "COFINSOutr"))
                        .Select(cofins => new
                        {
                            cst = getInt(cofins.Descendants(), "CST"),
                            qBCProd = getDouble(cofins.Descendants(), "qBCProd"),
                            vAliqProd = getDouble(cofins.Descendants(), "vAliqProd"),

                            vBC = getDoubleTwoDecimals(cofins.Descendants(), "vBC"),
                            pCOFINS = getDoubleTwoDecimals(cofins.Descendants(), "pCOFINS"),
                            vCOFINS = getDoubleTwoDecimals(cofins.Descendants(), "vCOFINS")
                        }).FirstOrDefault(),
                    difal = det.Descendants().Where(x => x.Name.LocalName == "ICMSUFDest")
                               .Select(difal => new
                               {
                                   vBCUFDest = getDoubleTwoDecimals(difal.Descendants(), "vBCUFDest"),
                                   vBCFCPUFDest = getDoubleTwoDecimals(difal.Descendants(), "vBCFCPUFDest"),
                                   pFCPUFDest = getDoubleTwoDecimals(difal.Descendants(), "pFCPUFDest"),
                                   pICMSUFDest = getDoubleTwoDecimals(difal.Descendants(), "pICMSUFDest"),
                                   pICMSInter = getDoubleTwoDecimals(difal.Descendants(), "pICMSInter"),
                                   pICMSInterPart = getDoubleTwoDecimals(difal.Descendants(), "pICMSInterPart"),
                                   vFCPUFDest = getDoubleTwoDecimals(difal.Descendants(), "vFCPUFDest"),
                                   vICMSUFRemet = getDoubleTwoDecimals(difal.Descendants(), "vICMSUFRemet")
                               }).FirstOrDefault()
                }).ToList(),

                duplicates = def.Descendants()
                    .Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "dup")
                    .Select(cobr => new
                    {
                        cobrDate = getDupDate(cobr.Elements(), "dVenc"),
                        cobrValue = getDoubleTwoDecimals(cobr.Elements(), "vDup"),
                        cobrNumber = getString(cobr.Elements(), "nDup"),

                    }).ToList(),


                //Get total correspective invoice 
                total = def.Descendants()
                    .Where(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot")
                    .Select(total => new
                    {
                        vBC = getDoubleTwoDecimals(total.Elements(), "vBC"),
                        vICMS = getDoubleTwoDecimals(total.Elements(), "vICMS"),
                        vIcmsDeson = getDoubleTwoDecimals(total.Elements(), "vICMSDeson"),
                        vFCPUFDest = getDoubleTwoDecimals(total.Elements(), "vFCPUFDest"),
                        vICMSUFDest = getDoubleTwoDecimals(total.Elements(), "vICMSUFDest"),
                        vICMSUFRemet = getDoubleTwoDecimals(total.Elements(), "vICMSUFRemet"),
                        vFCP = getDoubleTwoDecimals(total.Elements(), "vFCP"),
                        vBCST = getDoubleTwoDecimals(total.Elements(), "vBCST"),
                        vST = getDoubleTwoDecimals(total.Elements(), "vST"),
                        vFCPST = getDoubleTwoDecimals(total.Elements(), "vFCPST"),
                        vFCPSTRet = getDoubleTwoDecimals(total.Elements(), "vFCPSTRet"),
                        vProd = getDoubleTwoDecimals(total.Elements(), "vProd"),
                        vFrete = getDoubleTwoDecimals(total.Elements(), "vFrete"),
                        vSeg = getDoubleTwoDecimals(total.Elements(), "vSeg"),
                        vDesc = getDoubleTwoDecimals(total.Elements(), "vDesc"),
                        vii = getDoubleTwoDecimals(total.Elements(), "vII"),
                        vipi = getDoubleTwoDecimals(total.Elements(), "vIPI"),
                        vipiDevol = getDoubleTwoDecimals(total.Elements(), "vIPIDevol"),
                        vPis = getDoubleTwoDecimals(total.Elements(), "vPIS"),
                        vCofins = getDoubleTwoDecimals(total.Elements(), "vCOFINS"),
                        vOutro = getDoubleTwoDecimals(total.Elements(), "vOutro"),
                        vNf = getDoubleTwoDecimals(total.Elements(), "vNF"),
                        vTotTrib = getDoubleTwoDecimals(total.Elements(), "vTotTrib")
                    }).FirstOrDefault(),

                //Transport
                transp = def.Descendants()
                    .Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "transp")
                    .Select(transp => new
                    {
                        modFrete = getString(transp.Elements(), "modFrete"),

                        transportador = transp.Descendants()
                                .Where(x => x.Name.LocalName == "transporta")
                                .Select(transporta => new
                                {
                                    cnpj = getString(transporta.Descendants(), "CNPJ"),
                                    cpf = getString(transporta.Descendants(), "CPF"),
                                    xNome = getString(transporta.Descendants(), "xNome"),
                                    ie = getString(transporta.Descendants(), "IE"),
                                    xEnder = getString(transporta.Descendants(), "xEnder"),
                                    xMun = getString(transporta.Descendants(), "xMun"),
                                    uf = getString(transporta.Descendants(), "UF"),
                                }).FirstOrDefault(),

                        veiculo = transp.Descendants()
                                .Where(x => x.Name.LocalName == "veicTransp")
                                .Select(veicTransp => new
                                {
                                    placa = getString(veicTransp.Descendants(), "placa"),
                                    uf = getString(veicTransp.Descendants(), "UF"),
                                    rntc = getString(veicTransp.Descendants(), "RNTC"),
                                }).FirstOrDefault(),

                        volume = transp.Descendants()
                                .Where(x => x.Name.LocalName == "vol")
                                .Select(vol => new
                                {
                                    qVol = getInt(vol.Descendants(), "qVol"),
                                    esp = getString(vol.Descendants(), "esp"),
                                    marca = getString(vol.Descendants(), "marca"),
                                    nVol = getString(vol.Descendants(), "nVol"),
                                    pesoL = getDoubleTwoDecimals(vol.Descendants(), "pesoL"),
                                    pesoB = getDoubleTwoDecimals(vol.Descendants(), "pesoB"),
                                }).FirstOrDefault(),
                    }).FirstOrDefault(),

                //faturation
                fat = def.Descendants()
                    .Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "fat")
                    .Select(total => new
                    {
                        nFat = getString(total.Elements(), "nFat"),
                        vOrig = getDoubleTwoDecimals(total.Elements(), "vOrig"),
                        vDesc = getDoubleTwoDecimals(total.Elements(), "vDesc"),
                        vLiq = getDoubleTwoDecimals(total.Elements(), "vLiq"),
                    }).FirstOrDefault(),

                //Protocolo de Aprovação SEFAZ
                protocol = def.Descendants()
                    .Where(x => x.Parent != null && x.Parent.Name.LocalName == "protNFe" && x.Name.LocalName == "infProt")
                    .Select(protocol => new
                    {
                        tpAmb = getInt(protocol.Elements(), "tpAmb"),
                        verAplic = getString(protocol.Elements(), "verAplic"),
                        dhRecbto = getDateTime(protocol.Elements(), "dhRecbto"),
                        nProt = getString(protocol.Elements(), "nProt"),
                        digVal = getString(protocol.Elements(), "digVal"),
                        cStat = int.Parse(getString(protocol.Elements(), "cStat")),
                        xMotivo = getString(protocol.Elements(), "xMotivo"),

                    }).FirstOrDefault(),

                //Pagamentos
                pays = def.Descendants()
                    .Where(x => x.Parent != null && x.Parent.Name.LocalName == "pag" && x.Name.LocalName == "detPag")
                    .Select(detPag => new
                    {
                        indPag = getInt(detPag.Descendants(), "indPag"),
                        typePag = getString(detPag.Descendants(), "tPag"),
                        vPag = getDoubleTwoDecimals(detPag.Descendants(), "vPag"),

                        //Cartao
                        card = detPag.Descendants()
                                .Where(x => x.Name.LocalName == "card")
                                .Select(card => new
                                {
                                    tpIntegra = getString(card.Elements(), "tpIntegra"),
                                }).FirstOrDefault(),

                        vTroco = getDoubleTwoDecimals(detPag.Descendants(), "vTroco"),
                    }).ToList(),

                //Get aditional information of cliente
                addInfo = def.Descendants()
                    .Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "infAdic")
                    .Select(addInf => new
                    {
                        nfp = getString(addInf.Elements(), "infCpl"),
                    }).FirstOrDefault()
            };
        }

        #endregion
    }
}
