/*
 * Reads an electronic invoice XML packed in a zip archive and maps part of it onto an Invoice
 * model. Read opens the stream as a zip, reads every entry whose path contains ".xml" into text,
 * and hands that text, re-encoded as UTF-8 bytes, to ReadXml. ReadXml parses the text with
 * XDocument and finds elements by local name only, so namespace prefixes do not matter. Four local
 * lookup helpers turn the first matching element into a string, date, integer or two-decimal
 * number. Header fields come from the identification group, and each product becomes an
 * InvoiceItem whose Ncm and Cest come from two batch Get<T> queries. Because ReadXml runs inside
 * Read's try block, any parse or lookup failure reaches the caller as a ModelException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Tax;
using RestSharp;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        /// <summary>
        /// Treats the stream as a zip archive and parses every entry whose name contains ".xml".
        /// When several match, each is parsed in turn and the last one's result replaces the
        /// earlier ones; that result is returned.
        /// </summary>
        public Invoice Read(FileStream xml)
        {
            // Returned unchanged when no entry path contains ".xml", so an archive without XML
            // yields a blank Invoice rather than an error.
            var invoice = new Invoice();

            try
            {
                // The ZipArchive constructor throws when the stream is not a readable zip, and the
                // catch below turns that into the same ModelException as any other failure.
                var zipArchiveFormat = new ZipArchive(xml, ZipArchiveMode.Read);
                byte[] bytesXml = null;

                foreach (var file in zipArchiveFormat.Entries)
                {
                    // This is a case-sensitive substring match on the full path: "nota.xml" and
                    // "dir/a.xml.bak" both match, while "NOTA.XML" is skipped.
                    if (file.FullName.Contains(".xml"))
                    {
                        var entityFile = file.Open();

                        var text = new StringBuilder();

                        using (StreamReader sr = new StreamReader(entityFile))
                        {
                            // ReadToEnd consumes the whole entry, so the loop body runs once. For
                            // an empty entry it never runs, the text stays empty, and
                            // XDocument.Parse later throws, which ends as a ModelException.
                            while (!sr.EndOfStream)
                            {
                                string fileAsLine = sr.ReadToEnd();

                                text.Append(fileAsLine);
                            }
                        }

                        // StreamReader has already decoded the entry, as UTF-8 unless a byte-order
                        // mark says otherwise. The text is turned back into UTF-8 bytes because
                        // ReadXml takes bytes and decodes them again.
                        bytesXml = Encoding.UTF8.GetBytes(text.ToString());

                        invoice = ReadXml(bytesXml);
                    }
                }
            }
            catch
            {
                // The original exception is not kept as an inner exception. Callers see only this
                // fixed message, whether the failure came from the zip, the XML parse or a missing
                // required field in ReadXml.
                throw new ModelException("Erro ao ler XML");
            }

            return invoice;
        }

        /// <summary>
        /// Maps one invoice XML document onto a new Invoice. Header fields come from the first ide
        /// element, and items come from every prod element in document order. The emitter, tax,
        /// total, payment, additional-info and protocol groups are also parsed into local anonymous
        /// objects, so a malformed value in any of them still throws. Any field read with int.Parse
        /// or long.Parse on a getString result is required: a missing element passes null, and the
        /// parse throws.
        /// </summary>
        private Invoice ReadXml(byte[] objXml)
        {
            // Decodes with UTF-8, the same encoding Read used to produce the bytes.
            var texto = Encoding.UTF8.GetString(objXml);

            var doc = XDocument.Parse(texto);

            var elements = doc.Descendants();

            // Returns the text of the first element in xElements whose local name is key, or null
            // when none matches. Only members of the given sequence are checked, so callers pass
            // Elements() to search children or Descendants() to search any depth.
            Func<IEnumerable<XElement>, string, string> getString = (xElements, key) =>
            {
                return xElements.Where(x => x.Name.LocalName == key)
                        .Select(ide => ide.Value).FirstOrDefault();
            };

            // Parses the first match with DateTime.Parse under the current culture. With no match
            // it returns default(DateTime), which is DateTime.MinValue, and an unparsable value
            // throws. Because Select is lazy and FirstOrDefault stops after one item, later
            // matches are never parsed.
            Func<IEnumerable<XElement>, string, DateTime> getDateTime = (xElements, key) =>
            {
                return xElements.Where(x => x.Name.LocalName == key)
                        .Select(dt => DateTime.Parse(dt.Value)).FirstOrDefault();
            };

            // Works like getDateTime but uses int.Parse. It returns 0 when the element is absent
            // and throws when the text is not an integer, such as "12.5" or an empty string.
            Func<IEnumerable<XElement>, string, int> getInt = (xElements, key) =>
            {
                return xElements.Where(x => x.Name.LocalName == key)
                        .Select(itm => int.Parse(itm.Value)).FirstOrDefault();
            };

            // Reads a decimal with '.' as the separator and keeps exactly two fractional digits,
            // truncating the rest. When no element matches, this returns 0.
            Func<IEnumerable<XElement>, string, double> getDouble = (xElements, key) =>
            {
                // The value is split on '.' only. A value with more than one '.' gives three or
                // more parts, takes the "00" branch below, and keeps only the part before the
                // first '.'; for example, "1.2.3" gives 1.
                var valor = xElements.Where(x => x.Name.LocalName == key)
                    .Select(itm => itm.Value).FirstOrDefault()?.Split(new char[] {'.'});

                if (valor == null)
                    return 0;

                // valor[0] is the text before the first '.', including any sign. For "-3.75" it is
                // "-3", and the steps below give -3.75.
                var ints = valor[0];

                // Padding with "00" guarantees at least two characters for the Substring below. A
                // fraction "7" becomes "700" and yields "70", and a missing fraction becomes "00".
                var decimals = valor.Length == 2 ? valor[1] + "00" : "00";

                decimals = decimals.Substring(0, 2);

                // Joining the integer part with exactly two digits and dividing by 100 means
                // double.Parse never sees a decimal separator, so the culture's separator does not
                // matter. Trace: "12.3456" splits into "12" and "3456", decimals becomes "34",
                // "1234" parses to 1234, and the result is 12.34. The input "5" gives "500", which
                // is 5.00.
                return double.Parse(ints + decimals) / 100;
            };

            var invoice = new Invoice();

            #region Identification

            var infNFe = doc.Descendants()
                .Where(x => x.Name.LocalName == "infNFe");

            // These three values are fixed rather than read from the XML: the receipt time is the
            // local clock at parse time, and both the branch id and the cost-centre id are 1.
            invoice.ReceiptDate = DateTime.Now;
            invoice.BranchID = 1;
            invoice.CenterCostID = 1;

            invoice.Dest = null;
            // State gets the text of the first child element named versao under any infNFe
            // element, or null when there is no such element.
            invoice.State = getString.Invoke(infNFe.Elements(), "versao");

            // Only the first ide element is projected, because FirstOrDefault stops the lazy
            // Select after one. If the document has no ide, ide is null and the first assignment
            // below throws a NullReferenceException.
            var ide = doc.Descendants()
                .Where(x => x.Name.LocalName == "ide")
                .Select(ide => new
                {
                    cUF = int.Parse(getString.Invoke(ide.Elements(), "cUF")),
                    natOp = getString.Invoke(ide.Elements(), "natOp"),
                    mod = int.Parse(getString.Invoke(ide.Elements(), "mod")),
                    serie = getString.Invoke(ide.Elements(), "serie"),
                    nNF = long.Parse(getString.Invoke(ide.Elements(), "nNF")),
                    dhEmi = getDateTime.Invoke(ide.Elements(), "dhEmi"),
                    dhSaiEnt = getDateTime.Invoke(ide.Elements(), "dhSaiEnt"),
                    tpNF = int.Parse(getString.Invoke(ide.Elements(), "tpNF")),
                    idDest = int.Parse(getString.Invoke(ide.Elements(), "idDest")),
                    cMunFG = int.Parse(getString.Invoke(ide.Elements(), "cMunFG")),
                    tpImp = int.Parse(getString.Invoke(ide.Elements(), "tpImp")),
                    tpEmis = int.Parse(getString.Invoke(ide.Elements(), "tpEmis")),
                    cDV = int.Parse(getString.Invoke(ide.Elements(), "cDV")),
                    tpAmb = int.Parse(getString.Invoke(ide.Elements(), "tpAmb")),
                    finNFe = getString.Invoke(ide.Elements(), "finNFe"),
                    indFinal = int.Parse(getString.Invoke(ide.Elements(), "indFinal")),
                    indPres = int.Parse(getString.Invoke(ide.Elements(), "indPres")),
                    NFref = ide.Descendants()
                        .Where(x => x.Name.LocalName == "NFref")
                        .Select(@add => new
                        {
                            refNFe = getString.Invoke(@add.Elements(), "refNFe")
                        }).ToList(),
                    dhCont = getDateTime.Invoke(ide.Elements(), "dhCont"),
                    xJust = getString.Invoke(ide.Elements(), "xJust"),
                    indPag = getString.Invoke(ide.Elements(), "indPag")
                }).FirstOrDefault();
            
            // nNF was parsed as a long, so invoice numbers beyond the int range still fit in
            // InvoiceNumber.
            invoice.MachineModel = ide.mod;
            invoice.Serial = ide.serie;
            invoice.InvoiceNumber = ide.nNF;
            // dhEmi and dhSaiEnt go through getDateTime, so an absent dhSaiEnt leaves Date at
            // DateTime.MinValue instead of failing.
            invoice.EmitDate = ide.dhEmi;
            invoice.Date = ide.dhSaiEnt;
            // This inverts tpNF: tpNF 0 stores "1", and any other value, such as 1, stores "0".
            invoice.WayType = ide.tpNF == 0 ? "1" : "0"; //1=SAIDA - 0=ENTRADA
            invoice.Finality = ide.finNFe;
            invoice.FinalityConsumer = ide.indFinal;
            invoice.BuyerPresence = ide.indPres;
            // Each referenced access key is appended to ReturnAccessKey, followed by ';'. For
            // references A and B, starting from null or empty, this gives "A;B;". With no NFref
            // elements, the property keeps its earlier value.
            ide.NFref.ForEach(x => invoice.ReturnAccessKey += x.refNFe + ";");
            // When dhCont is absent, DateEPEC becomes DateTime.MinValue, the getDateTime default.
            invoice.DateEPEC = ide.dhCont;

            // Only the first emit element is read. Unlike ide, a missing emit leaves this null
            // without an exception. Its address comes from the first enderEmit at any depth below
            // it, and cMun and cPais become 0 when absent.
            var emit = doc.Descendants()
                .Where(x => x.Name.LocalName == "emit")
                .Select(emit => new
                {
                    CNPJ = getString.Invoke(emit.Elements(), "CNPJ"),
                    CPF = getString.Invoke(emit.Elements(), "CPF"),
                    xNome = getString.Invoke(emit.Elements(), "xNome"),
                    enderEmit = emit.Descendants()
                        .Where(x => x.Name.LocalName == "enderEmit")
                        .Select(add => new
                        {
                            xLgr = getString.Invoke(add.Elements(), "xLgr"),
                            nro = getString.Invoke(add.Elements(), "nro"),
                            xCpl = getString.Invoke(add.Elements(), "xCpl"),
                            xBairro = getString.Invoke(add.Elements(), "xBairro"),
                            cMun = getInt.Invoke(add.Elements(), "cMun"),
                            xMun = getString.Invoke(add.Elements(), "xMun"),
                            UF = getString.Invoke(add.Elements(), "UF"),
                            CEP = getString.Invoke(add.Elements(), "CEP"),
                            cPais = getInt.Invoke(add.Elements(), "cPais"),
                            fone = getString.Invoke(add.Elements(), "fone")
                        }).FirstOrDefault(),
                    IE = getString.Invoke(emit.Elements(), "IE"),
                    CRT = getInt.Invoke(emit.Elements(), "CRT")
                }).FirstOrDefault();

            #endregion

            #region Produtos e Impostos

            // There is one entry per prod element anywhere in the document, in document order, and
            // each field is looked up among prod's direct children. Quantities and money go
            // through getDouble, so qCom "1.0000" becomes 1.0 and vUnCom "10.129" becomes 10.12,
            // truncated rather than rounded.
            var items = doc.Descendants()
                .Where(x => x.Name.LocalName == "prod")
                .Select(det => new
                {
                    cProd = getString.Invoke(det.Elements(), "cProd"),
                    cEAN = getString.Invoke(det.Elements(), "cEAN"),
                    xProd = getString.Invoke(det.Elements(), "xProd"),
                    NCM = getString.Invoke(det.Elements(), "NCM"),
                    CEST = getString.Invoke(det.Elements(), "CEST"),
                    cBenef = getString.Invoke(det.Elements(), "cBenef"),
                    EXTIPI = getInt.Invoke(det.Elements(), "EXTIPI"),
                    CFOP = getString.Invoke(det.Elements(), "CFOP"),
                    uCom = getString.Invoke(det.Elements(), "uCom"),
                    qCom = getDouble.Invoke(det.Elements(), "qCom"),
                    vUnCom = getDouble.Invoke(det.Elements(), "vUnCom"),
                    vProd = getDouble.Invoke(det.Elements(), "vProd"),
                    cEANTrib = getString.Invoke(det.Elements(), "cEANTrib"),
                    uTrib = getString.Invoke(det.Elements(), "uTrib"),
                    qTrib = getDouble.Invoke(det.Elements(), "qTrib"),
                    nItemPed = getInt.Invoke(det.Elements(), "nItemPed")
                }).ToList();

            // For ICMS, PIS and COFINS, the Parent test keeps only the group element directly
            // under its wrapper, and only the first group per det is read. Absent getDouble and
            // getInt fields give 0.
            var taxes = doc.Descendants()
                .Where(x => x.Name.LocalName == "det")
                .Select(det => new
                {
                    ICMS = det.Descendants()
                        .Where(x => x.Parent.Name.LocalName == "ICMS" &&
                                    (x.Name.LocalName == "ICMS00" || x.Name.LocalName == "ICMS10" ||
                                     x.Name.LocalName == "ICMS20" || x.Name.LocalName == "ICMS30" ||
                                     x.Name.LocalName == "ICMS40" || x.Name.LocalName == "ICMS41" ||
                                     x.Name.LocalName == "ICMS50" || x.Name.LocalName == "ICMS51" ||
                                     x.Name.LocalName == "ICMS60" || x.Name.LocalName == "ICMS70" ||
                                     x.Name.LocalName == "ICMS90" || x.Name.LocalName == "ICMSSN101" ||
                                     x.Name.LocalName == "ICMSSN102" || x.Name.LocalName == "ICMSSN201" ||
                                     x.Name.LocalName == "ICMSSN202" || x.Name.LocalName == "ICMSSN500" ||
                                     x.Name.LocalName == "ICMSSN900"))
                        .Select(icms => new
                        {
                            orig = getInt.Invoke(icms.Descendants(), "orig"),
                            CSOSN = getInt.Invoke(icms.Descendants(), "CSOSN"),
                            CST = getInt.Invoke(icms.Descendants(), "CST"),
                            modBC = getInt.Invoke(icms.Descendants(), "modBC"),
                            vBC = getDouble.Invoke(icms.Descendants(), "vBC"),
                            pICMS = getDouble.Invoke(icms.Descendants(), "pICMS"),
                            vICMSOp = getDouble.Invoke(icms.Descendants(), "vICMSOp"),
                            pDif = getDouble.Invoke(icms.Descendants(), "pDif"),
                            vICMSDif = getDouble.Invoke(icms.Descendants(), "vICMSDif"),
                            vICMS = getDouble.Invoke(icms.Descendants(), "vICMS"),
                            vBCFCP = getDouble.Invoke(icms.Descendants(), "vBCFCP"),
                            pFCP = getDouble.Invoke(icms.Descendants(), "pFCP"),
                            vFCP = getDouble.Invoke(icms.Descendants(), "vFCP"),
                            modBCST = getInt.Invoke(icms.Descendants(), "modBCST"),
                            pMVAST = getDouble.Invoke(icms.Descendants(), "pMVAST"),
                            pRedBCST = getDouble.Invoke(icms.Descendants(), "pRedBCST"),
                            vBCST = getDouble.Invoke(icms.Descendants(), "vBCST"),
                            vBCSTRet = getDouble.Invoke(icms.Descendants(), "vBCSTRet"),
                            pST = getDouble.Invoke(icms.Descendants(), "pST"),
                            vICMSSubstituto = getDouble.Invoke(icms.Descendants(), "vICMSSubstituto"),
                            vICMSSTRet = getDouble.Invoke(icms.Descendants(), "vICMSSTRet"),
                            vBCFCPSTRet = getDouble.Invoke(icms.Descendants(), "vBCFCPSTRet"),
                            pFCPSTRet = getDouble.Invoke(icms.Descendants(), "pFCPSTRet"),
                            vFCPSTRet = getDouble.Invoke(icms.Descendants(), "vFCPSTRet"),
                            pRedBCEfet = getDouble.Invoke(icms.Descendants(), "pRedBCEfet"),
                            vBCEfet = getDouble.Invoke(icms.Descendants(), "vBCEfet"),
                            pICMSEfet = getDouble.Invoke(icms.Descendants(), "pICMSEfet"),
                            vICMSEfet = getDouble.Invoke(icms.Descendants(), "vICMSEfet"),
                            pICMSST = getDouble.Invoke(icms.Descendants(), "pICMSST"),
                            vICMSST = getDouble.Invoke(icms.Descendants(), "vICMSST"),
                            vBCFCPST = getDouble.Invoke(icms.Descendants(), "vBCFCPST"),
                            pFCPST = getDouble.Invoke(icms.Descendants(), "pFCPST"),
                            vFCPST = getDouble.Invoke(icms.Descendants(), "vFCPST"),
                            pCredSN = getDouble.Invoke(icms.Descendants(), "pCredSN"),
                            vCredICMSSN = getDouble.Invoke(icms.Descendants(), "vCredICMSSN"),
                            vICMSDeson = getDouble.Invoke(icms.Descendants(), "vICMSDeson"),
                            motDesICMS = getInt.Invoke(icms.Descendants(), "motDesICMS")
                        }).FirstOrDefault(),
                    II = det.Descendants()
                        .Where(x => x.Name.LocalName == "II")
                        .Select(ii => new
                        {
                            vBC = getDouble.Invoke(ii.Descendants(), "vBC"),
                            vDespAdu = getDouble.Invoke(ii.Descendants(), "vDespAdu"),
                            vII = getDouble.Invoke(ii.Descendants(), "vII"),
                            vIOF = getDouble.Invoke(ii.Descendants(), "vIOF")
                        }).FirstOrDefault(),
                    PIS = det.Descendants()
                        .Where(x => x.Parent.Name.LocalName == "PIS" &&
                                    (x.Name.LocalName == "PISAliq" || x.Name.LocalName == "PISQtde" ||
                                     x.Name.LocalName == "PISNT" || x.Name.LocalName == "PISOutr"))
                        .Select(pis => new
                        {
                            CST = getInt.Invoke(pis.Descendants(), "CST"),
                            qBCProd = getDouble.Invoke(pis.Descendants(), "qBCProd"),
                            vAliqProd = getDouble.Invoke(pis.Descendants(), "vAliqProd"),
                            vBC = getDouble.Invoke(pis.Descendants(), "vBC"),
                            pPIS = getDouble.Invoke(pis.Descendants(), "pPIS"),
                            vPIS = getDouble.Invoke(pis.Descendants(), "vPIS")
                        }).FirstOrDefault(),
                    COFINS = det.Descendants()
                        .Where(x => x.Parent.Name.LocalName == "COFINS" &&
                                    (x.Name.LocalName == "COFINSAliq" || x.Name.LocalName == "COFINSQtde" ||
                                     x.Name.LocalName == "COFINSNT" || x.Name.LocalName == "COFINSOutr"))
                        .Select(cofins => new
                        {
                            CST = getInt.Invoke(cofins.Descendants(), "CST"),
                            qBCProd = getDouble.Invoke(cofins.Descendants(), "qBCProd"),
                            vAliqProd = getDouble.Invoke(cofins.Descendants(), "vAliqProd"),
                            vBC = getDouble.Invoke(cofins.Descendants(), "vBC"),
                            pCOFINS = getDouble.Invoke(cofins.Descendants(), "pCOFINS"),
                            vCOFINS = getDouble.Invoke(cofins.Descendants(), "vCOFINS")
                        }).FirstOrDefault(),
                    ICMSUFDest = det.Descendants()
                        .Where(x => x.Name.LocalName == "ICMSUFDest")
                        .Select(difal => new
                        {
                            vBCUFDest = getDouble.Invoke(difal.Descendants(), "vBCUFDest"),
                            vBCFCPUFDest = getDouble.Invoke(difal.Descendants(), "vBCFCPUFDest"),
                            pFCPUFDest = getDouble.Invoke(difal.Descendants(), "pFCPUFDest"),
                            pICMSUFDest = getDouble.Invoke(difal.Descendants(), "pICMSUFDest"),
                            pICMSInter = getDouble.Invoke(difal.Descendants(), "pICMSInter"),
                            pICMSInterPart = getDouble.Invoke(difal.Descendants(), "pICMSInterPart"),
                            vFCPUFDest = getDouble.Invoke(difal.Descendants(), "vFCPUFDest"),
                            vICMSUFRemet = getDouble.Invoke(difal.Descendants(), "vICMSUFRemet")
                        }).FirstOrDefault()
                }).ToList();

            // Reads the direct children of the first ICMSTot element. Every total is a getDouble
            // value, so an absent total is 0 and all totals are truncated to two decimals.
            var total = doc.Descendants()
                .Where(x => x.Name.LocalName == "ICMSTot")
                .Select(total => new
                {
                    vBC = getDouble.Invoke(total.Elements(), "vBC"),
                    vICMS = getDouble.Invoke(total.Elements(), "vICMS"),
                    vICMSDeson = getDouble.Invoke(total.Elements(), "vICMSDeson"),
                    vFCPUFDest = getDouble.Invoke(total.Elements(), "vFCPUFDest"),
                    vICMSUFDest = getDouble.Invoke(total.Elements(), "vICMSUFDest"),
                    vICMSUFRemet = getDouble.Invoke(total.Elements(), "vICMSUFRemet"),
                    vFCP = getDouble.Invoke(total.Elements(), "vFCP"),
                    vBCST = getDouble.Invoke(total.Elements(), "vBCST"),
                    vST = getDouble.Invoke(total.Elements(), "vST"),
                    vFCPST = getDouble.Invoke(total.Elements(), "vFCPST"),
                    vFCPSTRet = getDouble.Invoke(total.Elements(), "vFCPSTRet"),
                    vProd = getDouble.Invoke(total.Elements(), "vProd"),
                    vFrete = getDouble.Invoke(total.Elements(), "vFrete"),
                    vSeg = getDouble.Invoke(total.Elements(), "vSeg"),
                    vDesc = getDouble.Invoke(total.Elements(), "vDesc"),
                    vII = getDouble.Invoke(total.Elements(), "vII"),
                    vIPI = getDouble.Invoke(total.Elements(), "vIPI"),
                    vIPIDevol = getDouble.Invoke(total.Elements(), "vIPIDevol"),
                    vPIS = getDouble.Invoke(total.Elements(), "vPIS"),
                    vCOFINS = getDouble.Invoke(total.Elements(), "vCOFINS"),
                    vOutro = getDouble.Invoke(total.Elements(), "vOutro"),
                    vNF = getDouble.Invoke(total.Elements(), "vNF"),
                    vTotTrib = getDouble.Invoke(total.Elements(), "vTotTrib")
                }).FirstOrDefault();

            // Only the first detPag is read, and its fields are searched among all of its
            // descendants. An element of the same name nested deeper, for example inside card,
            // would also match. tpIntegra is taken from the first card's direct children.
            var detPag = doc.Descendants()
                .Where(x => x.Name.LocalName == "detPag")
                .Select(detPag => new
                {
                    indPag = getInt.Invoke(detPag.Descendants(), "indPag"),
                    tPag = getString.Invoke(detPag.Descendants(), "tPag"),
                    vPag = getDouble.Invoke(detPag.Descendants(), "vPag"),
                    card = detPag.Descendants()
                        .Where(x => x.Name.LocalName == "card")
                        .Select(card => new
                        {
                            tpIntegra = getInt.Invoke(card.Elements(), "tpIntegra")
                        }).FirstOrDefault(),
                    vTroco = getDouble.Invoke(detPag.Descendants(), "vTroco")
                }).FirstOrDefault();

            #endregion

            #region Informacoes Adicionais

            // Only the first infAdic is read, and infCpl is null when absent.
            var infAdic = doc.Descendants()
                .Where(x => x.Name.LocalName == "infAdic")
                .Select(addInf => new
                {
                    infCpl = getString.Invoke(addInf.Elements(), "infCpl")
                }).FirstOrDefault();

            #endregion

            #region Informacoes Comercial

            // Only the first infNFeSupl is read, and qrCode is null when absent.
            var infNFeSupl = doc.Descendants()
                .Where(x => x.Name.LocalName == "infNFeSupl")
                .Select(infNFeSupl => new
                {
                    qrCode = getString.Invoke(infNFeSupl.Elements(), "qrCode")
                }).FirstOrDefault();

            // Reads the first infProt element. cStat is parsed with int.Parse, so a protocol
            // without cStat throws here. A document with no infProt at all leaves this null and
            // fails when it is dereferenced just below.
            var infProtNFe = doc.Descendants()
                .Where(x => x.Name.LocalName == "infProt")
                .Select(protocol => new
                {
                    tpAmb = getInt.Invoke(protocol.Elements(), "tpAmb"),
                    verAplic = getString.Invoke(protocol.Elements(), "verAplic"),
                    dhRecbto = getDateTime.Invoke(protocol.Elements(), "dhRecbto"),
                    nProt = getString.Invoke(protocol.Elements(), "nProt"),
                    digVal = getString.Invoke(protocol.Elements(), "digVal"),
                    cStat = int.Parse(getString.Invoke(protocol.Elements(), "cStat")),
                    xMotivo = getString.Invoke(protocol.Elements(), "xMotivo")
                }).FirstOrDefault();

            // LastStatusCode takes the protocol's cStat value unchanged.
            var InvoiceControl = new InvoiceControl
            {
                LastStatusCode = infProtNFe.cStat,
            };

            // The InvoiceID copied here is whatever the Invoice created at the start of this
            // method holds, because nothing in this method assigns it.
            new List<InvoiceControl> { InvoiceControl }.ForEach(x => x.InvoiceID = invoice.InvoiceID);

            #endregion

            #region Tax

            // The codes are gathered first, so the stored Ncm and Cest rows are fetched with one
            // Get<T> call per type rather than one call per product.
            var ncmCodes = new List<string>();
            var cestCodes = new List<string>();

            // ToString on a null NCM throws, so every prod must carry NCM for this list to build.
            // A product without CEST is skipped.
            items.ForEach(x => { ncmCodes.Add(x.NCM.ToString()); });

            items.ForEach(x => { if (x.CEST != null) cestCodes.Add(x.CEST); });

            // The predicate matches every stored Ncm whose NcmCode equals any collected code.
            // Duplicate codes in the list do not change which rows match.
            var storedNCM = Get<Ncm>(x => ncmCodes.Contains(x.NcmCode));

            var storedCEST = Get<Cest>(x => cestCodes.Contains(x.CestCode));

            // One invoice item per parsed product, in the same order; the loop below pairs them by
            // position.
            invoice.Items = items.Select(x => new InvoiceItem()).ToList();

            // i indexes both lists at once. items and invoice.Items have the same count because
            // Items was built from items just above.
            for (var i = 0; i < items.Count(); i++)
            {
                var item = items.ToArray()[i];

                var invoiceItem = invoice.Items.ToArray()[i];

                // FirstOrDefault leaves Ncm null when no stored row has this product's code. If
                // several stored rows share the code, the first one in Get's result wins.
                invoiceItem.Ncm = storedNCM.FirstOrDefault(ncm => ncm.NcmCode == item.NCM.ToString());

                // For a product without CEST, null is compared against each CestCode. It therefore
                // picks up only a stored Cest whose own code is null, and otherwise Cest stays
                // null.
                invoiceItem.Cest = storedCEST.FirstOrDefault(cest => cest.CestCode == item.CEST);

                // ItemPackQuantity takes the commercial quantity qCom, and GrossValue takes the
                // product total vProd. Both are already truncated to two decimals by getDouble.
                invoiceItem.ItemPackQuantity = item.qCom;

                invoiceItem.GrossValue = item.vProd;
            }

            #endregion

            // The returned invoice carries the header fields and one item per prod. When this
            // method is called from Read, a later archive entry that also matches replaces this
            // result.
            return invoice;
        }
    }
}
