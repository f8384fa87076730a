/*
 * Reads the XML text of a processed electronic invoice and builds an Invoice model from part of
 * it. The text is deserialized into an nfeProc object and also parsed a second time into an
 * XDocument. Queries on that XDocument match elements by local name and gather one anonymous
 * object. That object holds identification, issuer, recipient, items with their tax groups,
 * installments, totals, transport, billing, protocol, payment and additional-information sections.
 * Helper methods of the partial class (getString, getInt, getDateTime, getDupDate, getDouble,
 * getDoubleTwoDecimals) convert each element's text. The returned Invoice receives only the
 * referenced access keys taken from the identification section.
 */
using System;
using RalsaZo.Models;
using RalsaZo.Models.Fiscal;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Models.Tax;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using RalsaZo.DataAccess;
using System.IO.Compression;
using System.Linq;
using RalsaZo.Library;
using System.Xml.Linq;
using RalsaZo.Utils;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {

        /// <summary>
        /// Expects the full XML of one processed document whose root the nfeProc serializer
        /// accepts. All work is eager: every query below is forced by FirstOrDefault or ToList
        /// while the anonymous object is built. So any conversion error in any section, such as
        /// int.Parse meeting non-numeric text in an ide or protocol field, throws out of this
        /// method and no Invoice comes back. Sections read with FirstOrDefault are null when no
        /// element matches, while det, dup and detPag are lists, possibly empty, kept in document
        /// order.
        /// </summary>
        public Invoice ReadXmlReturn(string xml)
        {
            // The serializer takes its expected root element name and namespace from the
            // serialization attributes of the nfeProc type. Constructing an XmlSerializer for a
            // type produces or loads the code that maps XML to that type, which is the costly part
            // of this step. Every call to this method builds a new serializer rather than keeping
            // one between calls.
            var serializer = new XmlSerializer(typeof(nfeProc));
            // The string is wrapped in a StringReader and read with default XmlReaderSettings.
            // With those defaults DTD processing is prohibited, so a document that carries a
            // DOCTYPE declaration fails during deserialization instead of being expanded.
            var reader = XmlReader.Create(new StringReader(xml));
            // Deserialize consumes the whole document. If the root element does not match what
            // nfeProc maps, or a value cannot be converted to its mapped member type, it throws
            // InvalidOperationException. That means structurally wrong input stops here, before
            // the XDocument parse. The cast is needed because Deserialize is declared to return
            // object.
            nfeProc objResult = (nfeProc)serializer.Deserialize(reader);
            // The same text is parsed again into an XDocument, and every query below reads from
            // it. The queries compare only Name.LocalName, so elements match whether or not they
            // carry the document's default namespace. doc.Descendants() walks the whole tree in
            // document order, so each top-level FirstOrDefault takes the earliest element with
            // that name anywhere in the document, not only under the expected parent.
            XDocument doc = XDocument.Parse(xml);
            // A new Invoice is created on each call, named through its namespace so the
            // Models.Fiscal type is the one used. The only property this method assigns is
            // ReturnAccessKey at the end. Every other property keeps whatever the constructor
            // gives it.
            var invoice = new Models.Fiscal.Invoice();

            // Most sections read fields with Elements(), which looks only at direct children. The
            // det tax groups, transporta, veicTransp, vol and detPag use Descendants() instead, so
            // they also find values nested deeper inside. For ICMS, PIS and COFINS, the variant
            // element must be a direct child of the matching group. Parent is never null in those
            // checks because Descendants() does not include det itself. For vDup, every dot and
            // comma is removed and the result divided by 100: "1234.50" becomes "123450" and then
            // 1234.5, whatever the culture's decimal separator. This relies on the text having
            // exactly two decimal digits.
            var objXml = new
            {
                ide = doc.Descendants().Where(x => x.Name.LocalName == "ide").Select(ide => new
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
                    NFref = ide.Descendants().Where(x => x.Name.LocalName == "NFref").Select(add => new
                    {
                        refNFe = getString(add.Elements(), "refNFe")
                    }).ToList(),
                    dhCont = getDateTime(ide.Elements(), "dhCont"),
                    xJust = getString(ide.Elements(), "xJust"),
                    indPag = getString(ide.Elements(), "indPag")
                }).FirstOrDefault(),
                emit = doc.Descendants().Where(x => x.Name.LocalName == "emit").Select(emit => new
                {
                    CNPJ = getString(emit.Elements(), "CNPJ"),
                    CPF = getString(emit.Elements(), "CPF"),
                    xNome = getString(emit.Elements(), "xNome"),
                    enderEmit = emit.Descendants().Where(x => x.Name.LocalName == "enderEmit").Select(add => new
                    {
                        xLgr = getString(add.Elements(), "xLgr"),
                        nro = getString(add.Elements(), "nro"),
                        xCpl = getString(add.Elements(), "xCpl"),
                        xBairro = getString(add.Elements(), "xBairro"),
                        cMun = getInt(add.Elements(), "cMun"),
                        xMun = getString(add.Elements(), "xMun"),
                        UF = getString(add.Elements(), "UF"),
                        CEP = getString(add.Elements(), "CEP"),
                        cPais = getInt(add.Elements(), "cPais"),
                        fone = getString(add.Elements(), "fone"),
                    }).FirstOrDefault(),
                    IE = getString(emit.Elements(), "IE"),
                    CRT = getInt(emit.Elements(), "CRT"),
                }).FirstOrDefault(),
                dest = doc.Descendants().Where(x => x.Name.LocalName == "dest").Select(dest => new
                {
                    CNPJ = getString(dest.Elements(), "CNPJ"),
                    CPF = getString(dest.Elements(), "CPF"),
                    xNome = getString(dest.Elements(), "xNome"),
                    enderDest = dest.Descendants().Where(x => x.Name.LocalName == "enderDest").Select(enderDest => new
                    {
                        xLgr = getString(enderDest.Elements(), "xLgr"),
                        nro = getString(enderDest.Elements(), "nro"),
                        xCpl = getString(enderDest.Elements(), "xCpl"),
                        xBairro = getString(enderDest.Elements(), "xBairro"),
                        cMun = getInt(enderDest.Elements(), "cMun"),
                        xMun = getString(enderDest.Elements(), "xMun"),
                        UF = getString(enderDest.Elements(), "UF"),
                        CEP = getString(enderDest.Elements(), "CEP"),
                        cPais = getInt(enderDest.Elements(), "cPais"),
                        fone = getString(enderDest.Elements(), "fone"),
                    }).FirstOrDefault(),
                    indIEDest = getString(dest.Elements(), "indIEDest"),
                    IE = getString(dest.Elements(), "IE"),
                    ISUF = getString(dest.Elements(), "ISUF"),
                    email = getString(dest.Elements(), "email")
                }).FirstOrDefault(),
                det = doc.Descendants().Where(x => x.Name.LocalName == "det").Select(det => new
                {
                    #region ICMS 
                    // IMPOSTO 
                    ICMS = det.Descendants().Where(x => x.Parent.Name.LocalName == "ICMS" &&
                    (x.Name.LocalName == "ICMS00" || x.Name.LocalName == "ICMS10" || x.Name.LocalName == "ICMS20" || x.Name.LocalName == "ICMS30" || x.Name.LocalName == "ICMS40" || x.Name.LocalName == "ICMS41" || x.Name.LocalName == "ICMS50" || x.Name.LocalName == "ICMS51" || x.Name.LocalName == "ICMS60" || x.Name.LocalName == "ICMS70" || x.Name.LocalName == "ICMS90" || x.Name.LocalName == "ICMSSN101" || x.Name.LocalName == "ICMSSN102" || x.Name.LocalName == "ICMSSN201" || x.Name.LocalName == "ICMSSN202" || x.Name.LocalName == "ICMSSN500" || x.Name.LocalName == "ICMSSN900"))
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
                        motDesICMS = getInt(icms.Descendants(), "motDesICMS")
                    }).FirstOrDefault(),
                    IPI = det.Descendants().Where(x => x.Name.LocalName == "IPI").Select(ipi => new
                    {
                        cEnq = getInt(ipi.Descendants(), "cEnq"),
                        IPITrib = ipi.Descendants().Where(x => x.Parent.Name.LocalName == "IPI" && x.Name.LocalName == "IPITrib").Select(ipiTrib => new
                        {
                            CST = getInt(ipiTrib.Descendants(), "CST"),
                            vBC = getDoubleTwoDecimals(ipiTrib.Descendants(), "vBC"),
                            pIPI = getDoubleTwoDecimals(ipiTrib.Descendants(), "pIPI"),
                            vIPI = getDoubleTwoDecimals(ipiTrib.Descendants(), "vIPI"),
                        }).FirstOrDefault(),
                        IPINT = ipi.Descendants().Where(x => x.Parent.Name.LocalName == "IPI" && x.Name.LocalName == "IPINT").Select(ipiInt => new
                        {
                            CST = getInt(ipiInt.Descendants(), "CST"),
                        }).FirstOrDefault()
                    }).FirstOrDefault(),
                    #endregion

                    #region IMPOSTO II 
                    II = det.Descendants().Where(x => x.Name.LocalName == "II").Select(ii => new
                    {
                        vBC = getDoubleTwoDecimals(ii.Descendants(), "vBC"),
                        vDespAdu = getDoubleTwoDecimals(ii.Descendants(), "vDespAdu"),
                        vII = getDoubleTwoDecimals(ii.Descendants(), "vII"),
                        vIOF = getDoubleTwoDecimals(ii.Descendants(), "vIOF"),
                    }).FirstOrDefault(),
                    #endregion

                    #region PIS 
                    PIS = det.Descendants().Where(x => x.Parent.Name.LocalName == "PIS" &&
                    (x.Name.LocalName == "PISAliq" || x.Name.LocalName == "PISQtde" || x.Name.LocalName == "PISNT" || x.Name.LocalName == "PISOutr"))
                    .Select(pis => new
                    {
                        CST = getInt(pis.Descendants(), "CST"),
                        qBCProd = getDouble(pis.Descendants(), "qBCProd"),
                        vAliqProd = getDouble(pis.Descendants(), "vAliqProd"),
                        vBC = getDoubleTwoDecimals(pis.Descendants(), "vBC"),
                        pPIS = getDoubleTwoDecimals(pis.Descendants(), "pPIS"),
                        vPIS = getDoubleTwoDecimals(pis.Descendants(), "vPIS")
                    }).FirstOrDefault(),
                    #endregion

                    #region COFINS 
                    COFINS = det.Descendants().Where(x => x.Parent.Name.LocalName == "COFINS" &&
                    (x.Name.LocalName == "COFINSAliq" || x.Name.LocalName == "COFINSQtde" || x.Name.LocalName == "COFINSNT" || x.Name.LocalName == "COFINSOutr"))
                    .Select(cofins => new
                    {
                        CST = getInt(cofins.Descendants(), "CST"),
                        qBCProd = getDouble(cofins.Descendants(), "qBCProd"),
                        vAliqProd = getDouble(cofins.Descendants(), "vAliqProd"),
                        vBC = getDoubleTwoDecimals(cofins.Descendants(), "vBC"),
                        pCOFINS = getDoubleTwoDecimals(cofins.Descendants(), "pCOFINS"),
                        vCOFINS = getDoubleTwoDecimals(cofins.Descendants(), "vCOFINS"),
                    }).FirstOrDefault(),
                    #endregion

                    #region ICMSUFDest 
                    ICMSUFDest = det.Descendants().Where(x => x.Name.LocalName == "ICMSUFDest").Select(difal => new
                    {
                        vBCUFDest = getDoubleTwoDecimals(difal.Descendants(), "vBCUFDest"),
                        vBCFCPUFDest = getDoubleTwoDecimals(difal.Descendants(), "vBCFCPUFDest"),
                        pFCPUFDest = getDoubleTwoDecimals(difal.Descendants(), "pFCPUFDest"),
                        pICMSUFDest = getDoubleTwoDecimals(difal.Descendants(), "pICMSUFDest"),
                        pICMSInter = getDoubleTwoDecimals(difal.Descendants(), "pICMSInter"),
                        pICMSInterPart = getDoubleTwoDecimals(difal.Descendants(), "pICMSInterPart"),
                        vFCPUFDest = getDoubleTwoDecimals(difal.Descendants(), "vFCPUFDest"),
                        vICMSUFRemet = getDoubleTwoDecimals(difal.Descendants(), "vICMSUFRemet"),
                    }).FirstOrDefault()
                    #endregion
                }).ToList(),
                dup = doc.Descendants().Where(x => x.Name.LocalName == "dup").Select(cobr => new
                {
                    dVenc = getDupDate(cobr.Elements(), "dVenc"),
                    vDup = Convert.ToDouble(getString(cobr.Elements(), "vDup").Replace(".", "").Replace(",", "")) / 100d,
                    nDup = getString(cobr.Elements(), "nDup")
                }).ToList(),
                total = doc.Descendants().Where(x => x.Name.LocalName == "ICMSTot").Select(total => new
                {
                    vBC = getDoubleTwoDecimals(total.Elements(), "vBC"),
                    vICMS = getDoubleTwoDecimals(total.Elements(), "vICMS"),
                    vICMSDeson = getDoubleTwoDecimals(total.Elements(), "vICMSDeson"),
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
                    vII = getDoubleTwoDecimals(total.Elements(), "vII"),
                    vIPI = getDoubleTwoDecimals(total.Elements(), "vIPI"),
                    vIPIDevol = getDoubleTwoDecimals(total.Elements(), "vIPIDevol"),
                    vPIS = getDoubleTwoDecimals(total.Elements(), "vPIS"),
                    vCOFINS = getDoubleTwoDecimals(total.Elements(), "vCOFINS"),
                    vOutro = getDoubleTwoDecimals(total.Elements(), "vOutro"),
                    vNF = getDoubleTwoDecimals(total.Elements(), "vNF"),
                    vTotTrib = getDoubleTwoDecimals(total.Elements(), "vTotTrib")
                }).FirstOrDefault(),
                transp = doc.Descendants().Where(x => x.Name.LocalName == "transp").Select(transp => new
                {
                    modFrete = getString(transp.Elements(), "modFrete"),
                    transporta = transp.Descendants().Where(x => x.Name.LocalName == "transporta").Select(transporta => new
                    {
                        CNPJ = getString(transporta.Descendants(), "CNPJ"),
                        CPF = getString(transporta.Descendants(), "CPF"),
                        xNome = getString(transporta.Descendants(), "xNome"),
                        IE = getString(transporta.Descendants(), "IE"),
                        xEnder = getString(transporta.Descendants(), "xEnder"),
                        xMun = getString(transporta.Descendants(), "xMun"),
                        UF = getString(transporta.Descendants(), "UF")
                    }).FirstOrDefault(),
                    veicTransp = transp.Descendants().Where(x => x.Name.LocalName == "veicTransp").Select(veicTransp => new
                    {
                        placa = getString(veicTransp.Descendants(), "placa"),
                        UF = getString(veicTransp.Descendants(), "UF"),
                        RNTC = getString(veicTransp.Descendants(), "RNTC")
                    }).FirstOrDefault(),
                    vol = transp.Descendants().Where(x => x.Name.LocalName == "vol").Select(vol => new
                    {
                        qVol = getInt(vol.Descendants(), "qVol"),
                        esp = getString(vol.Descendants(), "esp"),
                        marca = getString(vol.Descendants(), "marca"),
                        nVol = getString(vol.Descendants(), "nVol"),
                        pesoL = getDoubleTwoDecimals(vol.Descendants(), "pesoL"),
                        pesoB = getDoubleTwoDecimals(vol.Descendants(), "pesoB")
                    }).FirstOrDefault()
                }).FirstOrDefault(),
                fat = doc.Descendants().Where(x => x.Name.LocalName == "cobr").Select(total => new
                {
                    nFat = getString(total.Elements(), "nFat"),
                    vOrig = getDoubleTwoDecimals(total.Elements(), "vOrig"),
                    vDesc = getDoubleTwoDecimals(total.Elements(), "vDesc"),
                    vLiq = getDoubleTwoDecimals(total.Elements(), "vLiq")
                }).FirstOrDefault(),
                protocol = doc.Descendants().Where(x => x.Name.LocalName == "infProt").Select(protocol => new
                {
                    tpAmb = getInt(protocol.Elements(), "tpAmb"),
                    verAplic = getString(protocol.Elements(), "verAplic"),
                    dhRecbto = getDateTime(protocol.Elements(), "dhRecbto"),
                    nProt = getString(protocol.Elements(), "nProt"),
                    digVal = getString(protocol.Elements(), "digVal"),
                    cStat = int.Parse(getString(protocol.Elements(), "cStat")),
                    xMotivo = getString(protocol.Elements(), "xMotivo")
                }).FirstOrDefault(),
                detPag = doc.Descendants().Where(x => x.Name.LocalName == "detPag").Select(detPag => new
                {
                    indPag = getInt(detPag.Descendants(), "indPag"),
                    tPag = getString(detPag.Descendants(), "tPag"),
                    vPag = getDoubleTwoDecimals(detPag.Descendants(), "vPag"),
                    card = detPag.Descendants().Where(x => x.Name.LocalName == "card").Select(card => new
                    {
                        tpIntegra = getString(card.Elements(), "tpIntegra")
                    }).FirstOrDefault(),
                    vTroco = getDoubleTwoDecimals(detPag.Descendants(), "vTroco")
                }).ToList(),
                infCplDps = doc.Descendants().Where(x => x.Name.LocalName == "infAdic").Select(addInf => new
                {
                    infCpl = getString(addInf.Elements(), "infCpl"),
                }).FirstOrDefault()
            };

            // NFref is gathered with ide.Descendants(), so every NFref anywhere under ide counts,
            // in document order. refNFe is read from each NFref's direct children. Each key is
            // appended followed by a semicolon. C# string concatenation treats null as empty, so
            // starting from a null ReturnAccessKey the keys K1 and K2 give "K1;K2;". An empty
            // NFref list leaves the property as it was. This line requires an ide element: when
            // the document has none, objXml.ide is null and reading NFref throws
            // NullReferenceException.
            objXml.ide.NFref.ForEach(x => invoice.ReturnAccessKey = invoice.ReturnAccessKey + x.refNFe + ";");

            // The invoice is returned as built here. Beyond what its constructor sets, its only
            // value taken from the XML is the semicolon-terminated list of referenced access keys.
            // Callers that need other fields must read them from another source.
            return invoice;
        }
    }
}
