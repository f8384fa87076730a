/*
 * Imports a CT-e transport document, given as XML text, into the invoice model, saves it and
 * returns the stored invoice. The XML is parsed with LINQ to XML, and every block is matched by
 * local element name into anonymous snapshots, so namespaces do not affect matching. The method
 * then checks the structure and that the issuer CNPJ matches the configured company, and rejects
 * an XML that CheckExists reports as already imported. Next it copies the snapshots onto an
 * Invoice: parties, carrier, cargo quantities, ICMS rows, referenced documents and the data of
 * whichever transport modal is present. CFOP, transaction nature and catalog item are resolved
 * last, and then the invoice and one authorized control row are saved in that order.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Person;
using RalsaZo.Business.Tax;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        /// <summary>
        /// Takes the raw XML text and returns the invoice as read back through Get after saving.
        /// Rejections raise InvalidOperationException with _MSG_invalid_xml, _MSG_diff_company or
        /// _MSG_already_imported. Parse failures from XDocument.Parse, int.Parse and long.Parse
        /// propagate as their own exceptions, so a caller must expect both kinds. Every lookup
        /// compares Name.LocalName, so prefixed and unprefixed documents are read the same way.
        /// </summary>
        public Invoice RecoveryBrabedorInvoiceCTe(string xml)
        {
            // XDocument.Parse throws XmlException on text that is not well-formed XML, so a broken
            // file never reaches the structural checks. The untouched string is stored later in
            // invoice.Xml.
            var doc = XDocument.Parse(xml);

            // The configured company is loaded before any parsing, but its only use in this method
            // is the issuer CNPJ comparison further down.
            var company = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);

            // Structural gate. Each flag scans the whole document again. infCte must exist and
            // must have ide, emit and dest as direct children.
            var hasCte = doc.Descendants().Any(x => x.Name.LocalName == "infCte");
            var hasDadosCteIde = doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infCte" && x.Name.LocalName == "ide");
            var hasDadosCteEmit = doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infCte" && x.Name.LocalName == "emit");
            // The address checks are looser than the ones above. enderEmit only needs some parent
            // named emit, and enderDest some parent named dest, wherever those parents sit in the
            // document.
            var hasDadosCteEmitEnderEmit = doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "emit" && x.Name.LocalName == "enderEmit");
            var hasDadosCteDest = doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infCte" && x.Name.LocalName == "dest");
            var hasDadosCteDestEnderDest = doc.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "dest" && x.Name.LocalName == "enderDest");

            // If any one of the six flags is false, the import stops before a single field value
            // is read or converted.
            if (!hasCte || !hasDadosCteIde || !hasDadosCteEmit || !hasDadosCteEmitEnderEmit || !hasDadosCteDest || !hasDadosCteDestEnderDest)
            {
                // Nothing has been built or stored by this call yet, so rejecting here leaves no
                // partial data behind.
                throw new InvalidOperationException(_MSG_invalid_xml);
            }


            // The access key and version come from helpers outside this file. danfe is carried in
            // the cte bundle, and invoice.Danfe calls getInvoiceKey again on the same document.
            var danfe = getInvoiceKey(doc);
            var vesion = getInvoiceVersion(doc);

            // ide is the only block restricted to a child of infCte; every later block matches its
            // name anywhere in the document and takes the first hit in document order. Fields
            // wrapped in int.Parse or long.Parse must hold valid numeric text, or the parse throws
            // and the whole import fails. getInt and getDateTime fields keep whatever those
            // helpers return. FirstOrDefault runs the projection immediately, so all conversions
            // happen here.
            var ide = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infCte" && x.Name.LocalName == "ide").Select(ide => new
            {
                cUF = int.Parse(getString(ide.Elements(), "cUF")),
                cCT = getString(ide.Elements(), "cCT"),
                CFOP = getString(ide.Elements(), "CFOP"),
                natOp = getString(ide.Elements(), "natOp"),
                mod = int.Parse(getString(ide.Elements(), "mod")),
                serie = getString(ide.Elements(), "serie"),
                nCT = long.Parse(getString(ide.Elements(), "nCT")),
                dhEmi = getDateTime(ide.Elements(), "dhEmi"),
                tpImp = int.Parse(getString(ide.Elements(), "tpImp")),
                tpEmis = int.Parse(getString(ide.Elements(), "tpEmis")),
                cDV = int.Parse(getString(ide.Elements(), "cDV")),
                tpAmb = int.Parse(getString(ide.Elements(), "tpAmb")),
                tpCTe = int.Parse(getString(ide.Elements(), "tpCTe")),
                procEmi = int.Parse(getString(ide.Elements(), "procEmi")),
                verProc = getString(ide.Elements(), "verProc"),
                indGlobalizado = getString(ide.Elements(), "indGlobalizado"),
                cMunEnv = int.Parse(getString(ide.Elements(), "cMunEnv")),
                xMunEnv = getString(ide.Elements(), "xMunEnv"),
                UFEnv = getString(ide.Elements(), "UFEnv"),
                modal = getString(ide.Elements(), "modal"),
                tpServ = int.Parse(getString(ide.Elements(), "tpServ")),
                cMunIni = int.Parse(getString(ide.Elements(), "cMunIni")),
                xMunIni = getString(ide.Elements(), "xMunIni"),
                UFIni = getString(ide.Elements(), "UFIni"),
                cMunFim = int.Parse(getString(ide.Elements(), "cMunFim")),
                xMunFim = getString(ide.Elements(), "xMunFim"),
                UFFim = getString(ide.Elements(), "UFFim"),
                retira = getString(ide.Elements(), "retira"),
                xDetRetira = getString(ide.Elements(), "xDetRetira"),
                indIEToma = getInt(ide.Elements(), "indIEToma"),
                toma3 = ide.Descendants().Where(x => x.Name.LocalName == "toma3").Select(add => new
                {
                    toma = getInt(add.Elements(), "toma")

                }).FirstOrDefault(),
                toma4 = ide.Descendants().Where(x => x.Name.LocalName == "toma4").Select(add => new
                {
                    toma = getString(add.Elements(), "toma"),
                    CNPJ = getString(add.Elements(), "CNPJ"),
                    CPF = getString(add.Elements(), "CPF"),
                    IE = getString(add.Elements(), "IE"),
                    xNome = getString(add.Elements(), "xNome"),
                    xFant = getString(add.Elements(), "xFant"),
                    fone = getString(add.Elements(), "fone"),
                    enderToma = add.Elements("enderToma").Select(ender => new
                    {
                        xLgr = getString(ender.Elements(), "xLgr"),
                        nro = getString(ender.Elements(), "nro"),
                        xCpl = getString(ender.Elements(), "xCpl"),
                        xBairro = getString(ender.Elements(), "xBairro"),
                        cMun = int.Parse(getString(ender.Elements(), "cMun")),
                        xMun = getString(ender.Elements(), "xMun"),
                        CEP = getString(ender.Elements(), "CEP"),
                        UF = getString(ender.Elements(), "UF"),
                        cPais = getString(ender.Elements(), "cPais"),
                        xPais = getString(ender.Elements(), "xPais"),

                    }).FirstOrDefault(),
                    email = getString(add.Elements(), "email")

                }).FirstOrDefault(),
                dhCont = getDateTime(ide.Elements(), "dhCont"),
                xJust = getString(ide.Elements(), "xJust")
            }).FirstOrDefault();


            // The first element named emit in document order becomes the issuer snapshot. Its CNPJ
            // feeds the company check, and its IE, name, CRT and enderEmit address feed
            // InvoiceCarrier. enderEmit.cMun goes through int.Parse, so a non-numeric city code
            // throws at this point.
            var emit = doc.Descendants().Where(x => x.Name.LocalName == "emit").Select(emit => new
            {
                CNPJ = getString(emit.Elements(), "CNPJ"),
                CPF = getString(emit.Elements(), "CPF"),
                IE = getString(emit.Elements(), "IE"),
                IEST = getString(emit.Elements(), "IEST"),
                xNome = getString(emit.Elements(), "xNome"),
                xFant = getString(emit.Elements(), "xFant"),
                enderEmit = emit.Descendants().Where(x => x.Name.LocalName == "enderEmit").Select(ender => new
                {
                    xLgr = getString(ender.Elements(), "xLgr"),
                    nro = getString(ender.Elements(), "nro"),
                    xCpl = getString(ender.Elements(), "xCpl"),
                    xBairro = getString(ender.Elements(), "xBairro"),
                    cMun = int.Parse(getString(ender.Elements(), "cMun")),
                    xMun = getString(ender.Elements(), "xMun"),
                    CEP = getString(ender.Elements(), "CEP"),
                    UF = getString(ender.Elements(), "UF"),
                    cPais = getString(ender.Elements(), "cPais"),
                    xPais = getString(ender.Elements(), "xPais"),

                }).FirstOrDefault(),
                CRT = getInt(emit.Elements(), "CRT"),

            }).FirstOrDefault();

            // rem is the sender. It fills invoice.Company and invoice.CompanyFatAddress, not a
            // person record. If the XML has no rem, this stays null and the later ?. reads yield
            // nulls, with city and country codes falling back to 0. Its enderReme.cMun is parsed
            // with int.Parse.
            var rem = doc.Descendants().Where(x => x.Name.LocalName == "rem").Select(rem => new
            {
                CNPJ = getString(rem.Elements(), "CNPJ"),
                CPF = getString(rem.Elements(), "CPF"),
                IE = getString(rem.Elements(), "IE"),
                xNome = getString(rem.Elements(), "xNome"),
                xFant = getString(rem.Elements(), "xFant"),
                fone = getString(rem.Elements(), "fone"),
                enderReme = rem.Descendants().Where(x => x.Name.LocalName == "enderReme").Select(ender => new
                {
                    xLgr = getString(ender.Elements(), "xLgr"),
                    nro = getString(ender.Elements(), "nro"),
                    xCpl = getString(ender.Elements(), "xCpl"),
                    xBairro = getString(ender.Elements(), "xBairro"),
                    cMun = int.Parse(getString(ender.Elements(), "cMun")),
                    xMun = getString(ender.Elements(), "xMun"),
                    CEP = getString(ender.Elements(), "CEP"),
                    UF = getString(ender.Elements(), "UF"),
                    cPais = getInt(ender.Elements(), "cPais"),
                    xPais = getString(ender.Elements(), "xPais"),

                }).FirstOrDefault(),
                email = getString(rem.Elements(), "email")

            }).FirstOrDefault();

            // exped becomes the consignor further down, but only when it has a CNPJ. Its address
            // uses getInt for the city and country codes instead of int.Parse.
            var exped = doc.Descendants().Where(x => x.Name.LocalName == "exped").Select(exped => new
            {
                CNPJ = getString(exped.Elements(), "CNPJ"),
                CPF = getString(exped.Elements(), "CPF"),
                IE = getString(exped.Elements(), "IE"),
                xNome = getString(exped.Elements(), "xNome"),
                fone = getString(exped.Elements(), "fone"),
                email = getString(exped.Elements(), "email"),
                enderExped = exped.Descendants().Where(x => x.Name.LocalName == "enderExped").Select(ender => new
                {
                    xLgr = getString(ender.Elements(), "xLgr"),
                    nro = getString(ender.Elements(), "nro"),
                    xCpl = getString(ender.Elements(), "xCpl"),
                    xBairro = getString(ender.Elements(), "xBairro"),
                    cMun = getInt(ender.Elements(), "cMun"),
                    xMun = getString(ender.Elements(), "xMun"),
                    UF = getString(ender.Elements(), "UF"),
                    CEP = getString(ender.Elements(), "CEP"),
                    cPais = getInt(ender.Elements(), "cPais"),
                    xPais = getString(ender.Elements(), "xPais"),

                }).FirstOrDefault(),
            }).FirstOrDefault();

            // receb is read with the same shape as exped, taking the first element named receb in
            // document order, and is kept in the cte bundle.
            var receb = doc.Descendants().Where(x => x.Name.LocalName == "receb").Select(receb => new
            {
                CNPJ = getString(receb.Elements(), "CNPJ"),
                CPF = getString(receb.Elements(), "CPF"),
                IE = getString(receb.Elements(), "IE"),
                xNome = getString(receb.Elements(), "xNome"),
                fone = getString(receb.Elements(), "fone"),
                email = getString(receb.Elements(), "email"),
                enderReceb = receb.Descendants().Where(x => x.Name.LocalName == "enderReceb").Select(ender => new
                {
                    xLgr = getString(ender.Elements(), "xLgr"),
                    nro = getString(ender.Elements(), "nro"),
                    xCpl = getString(ender.Elements(), "xCpl"),
                    xBairro = getString(ender.Elements(), "xBairro"),
                    cMun = getInt(ender.Elements(), "cMun"),
                    xMun = getString(ender.Elements(), "xMun"),
                    UF = getString(ender.Elements(), "UF"),
                    CEP = getString(ender.Elements(), "CEP"),
                    cPais = getString(ender.Elements(), "cPais"),
                    xPais = getString(ender.Elements(), "xPais"),

                }).FirstOrDefault(),
            }).FirstOrDefault();

            // dest is the recipient and becomes invoice.PersonInvoice with one main address. The
            // structural gate proves that a dest exists under infCte. This query, however, takes
            // the first element named dest anywhere, which is the same element only when no
            // earlier element in the document has that name.
            var dest = doc.Descendants().Where(x => x.Name.LocalName == "dest").Select(dest => new
            {
                CNPJ = getString(dest.Elements(), "CNPJ"),
                CPF = getString(dest.Elements(), "CPF"),
                IE = getString(dest.Elements(), "IE"),
                xNome = getString(dest.Elements(), "xNome"),
                fone = getString(dest.Elements(), "fone"),
                ISUF = getString(dest.Elements(), "ISUF"),
                email = getString(dest.Elements(), "email"),
                enderDest = dest.Descendants().Where(x => x.Name.LocalName == "enderDest").Select(ender => new
                {
                    xLgr = getString(ender.Elements(), "xLgr"),
                    nro = getString(ender.Elements(), "nro"),
                    xCpl = getString(ender.Elements(), "xCpl"),
                    xBairro = getString(ender.Elements(), "xBairro"),
                    cMun = getInt(ender.Elements(), "cMun"),
                    xMun = getString(ender.Elements(), "xMun"),
                    UF = getString(ender.Elements(), "UF"),
                    CEP = getString(ender.Elements(), "CEP"),
                    cPais = getInt(ender.Elements(), "cPais"),
                    xPais = getString(ender.Elements(), "xPais"),

                }).FirstOrDefault(),

            }).FirstOrDefault();

            // vPrest supplies the freight value for invoice.Shipping. Only the first Comp
            // component is kept, even when several are listed.
            var vPrest = doc.Descendants().Where(x => x.Name.LocalName == "vPrest").Select(vPrest => new
            {
                vTPrest = getDoubleInvariant(vPrest.Elements(), "vTPrest"),
                vRec = getDoubleInvariant(vPrest.Elements(), "vRec"),
                Comp = vPrest.Descendants().Where(x => x.Name.LocalName == "Comp").Select(comp => new
                {
                    xNome = getString(comp.Elements(), "xNome"),
                    vComp = getDoubleInvariant(comp.Elements(), "vComp"),

                }).FirstOrDefault(),
            }).FirstOrDefault();

            // imp keeps every ICMS element under the first imp as a list. Each list entry holds
            // the first match of each ICMS group found beneath it. ICMSUFFim is searched under the
            // whole imp element, not under the current ICMS, so every list entry carries the
            // values of the same first ICMSUFFim.
            var imp = doc.Descendants().Where(x => x.Name.LocalName == "imp").Select(imp => new
            {
                ICMS = imp.Descendants().Where(x => x.Name.LocalName == "ICMS").Select(icms => new
                {
                    ICMS00 = icms.Descendants().Where(x => x.Name.LocalName == "ICMS00").Select(icms00 => new
                    {
                        CST = getInt(icms00.Elements(), "CST"),
                        vBC = getDoubleInvariant(icms00.Elements(), "vBC"),
                        pICMS = getDoubleInvariant(icms00.Elements(), "pICMS"),
                        vICMS = getDoubleInvariant(icms00.Elements(), "vICMS"),

                    }).FirstOrDefault(),
                    ICMS20 = icms.Descendants().Where(x => x.Name.LocalName == "ICMS20").Select(icms20 => new
                    {
                        CST = getInt(icms20.Elements(), "CST"),
                        pRedBC = getDoubleInvariant(icms20.Elements(), "pRedBC"),
                        vBC = getDoubleInvariant(icms20.Elements(), "vBC"),
                        pICMS = getDoubleInvariant(icms20.Elements(), "pICMS"),
                        vICMS = getDoubleInvariant(icms20.Elements(), "vICMS"),

                    }).FirstOrDefault(),
                    ICMS45 = icms.Descendants().Where(x => x.Name.LocalName == "ICMS45").Select(icms45 => new
                    {
                        CST = getInt(icms45.Elements(), "CST"),

                    }).FirstOrDefault(),
                    ICMS60 = icms.Descendants().Where(x => x.Name.LocalName == "ICMS60").Select(icms60 => new
                    {
                        CST = getInt(icms60.Elements(), "CST"),
                        vBCSTRet = getDoubleInvariant(icms60.Elements(), "vBCSTRet"),
                        vICMSSTRet = getDoubleInvariant(icms60.Elements(), "vICMSSTRet"),
                        pICMSSTRet = getDoubleInvariant(icms60.Elements(), "pICMSSTRet"),
                        vCred = getDoubleInvariant(icms60.Elements(), "vCred"),

                    }).FirstOrDefault(),
                    ICMS90 = icms.Descendants().Where(x => x.Name.LocalName == "ICMS90").Select(icms90 => new
                    {
                        CST = getInt(icms90.Elements(), "CST"),
                        pRedBC = getDoubleInvariant(icms90.Elements(), "pRedBC"),
                        vBC = getDoubleInvariant(icms90.Elements(), "vBC"),
                        pICMS = getDoubleInvariant(icms90.Elements(), "pICMS"),
                        vICMS = getDoubleInvariant(icms90.Elements(), "vICMS"),
                        vCred = getDoubleInvariant(icms90.Elements(), "vCred"),

                    }).FirstOrDefault(),
                    ICMSOutraUF = icms.Descendants().Where(x => x.Name.LocalName == "ICMSOutraUF").Select(icmsOutraUf => new
                    {
                        CST = getInt(icmsOutraUf.Elements(), "CST"),
                        pRedBCOutraUF = getDoubleInvariant(icmsOutraUf.Elements(), "pRedBCOutraUF"),
                        vBCOutraUF = getDoubleInvariant(icmsOutraUf.Elements(), "vBCOutraUF"),
                        pICMSOutraUF = getDoubleInvariant(icmsOutraUf.Elements(), "pICMSOutraUF"),
                        vICMSOutraUF = getDoubleInvariant(icmsOutraUf.Elements(), "vICMSOutraUF"),

                    }).FirstOrDefault(),
                    ICMSSN = icms.Descendants().Where(x => x.Name.LocalName == "ICMSSN").Select(icmssn => new
                    {
                        CST = getInt(icmssn.Elements(), "CST"),
                        indSN = getString(icmssn.Elements(), "indSN"),
                    }).FirstOrDefault(),

                    ICMSUFFim = imp.Descendants().Where(x => x.Name.LocalName == "ICMSUFFim").Select(icmsUfFim => new
                    {
                        vBCUFFim = getDoubleInvariant(icmsUfFim.Elements(), "vBCUFFim"),
                        pFCPUFFim = getDoubleInvariant(icmsUfFim.Elements(), "pFCPUFFim"),
                        pICMSUFFim = getDoubleInvariant(icmsUfFim.Elements(), "pICMSUFFim"),
                        pICMSInter = getDoubleInvariant(icmsUfFim.Elements(), "pICMSInter"),
                        vFCPUFFim = getDoubleInvariant(icmsUfFim.Elements(), "vFCPUFFim"),
                        vICMSUFFim = getDoubleInvariant(icmsUfFim.Elements(), "vICMSUFFim"),
                        vICMSUFIni = getDoubleInvariant(icmsUfFim.Elements(), "vICMSUFIni"),
                    }).FirstOrDefault(),
                }).ToList(),

                vTotTrib = getDoubleInvariant(imp.Elements(), "vTotTrib"),
                infAdFisco = getString(imp.Elements(), "infAdFisco")


            }).FirstOrDefault();

            // infCTeNorm gathers cargo (infCarga with its infQ list), referenced documents (infDoc
            // with infNF, infNFe and infOutros lists), the previous-document chain (docAnt), the
            // modal block, substitution and linked-service data. Inside infModal the lookups use
            // Elements, so rodo, aereo, aquav, ferrov and multimodal must be direct children.
            // idDocAnt and idDocAntEle are searched from docAnt rather than from emiDocAnt, so the
            // chain yields the first chCTe under the first docAnt.
            var infCTeNorm = doc.Descendants().Where(x => x.Name.LocalName == "infCTeNorm").Select(infCTeNorm => new
            {
                infCarga = infCTeNorm.Descendants().Where(x => x.Name.LocalName == "infCarga").Select(infCarga => new
                {
                    vCarga = getDoubleInvariant(infCarga.Elements(), "vCarga"),
                    proPred = getString(infCarga.Elements(), "proPred"),
                    xOutCat = getString(infCarga.Elements(), "xOutCat"),

                    infQ = infCarga.Descendants().Where(x => x.Name.LocalName == "infQ").Select(infQ => new
                    {
                        cUnid = getString(infQ.Elements(), "cUnid"),
                        tpMed = getString(infQ.Elements(), "tpMed"),
                        qCarga = getDoubleInvariant(infQ.Elements(), "qCarga")
                    }).ToList()
                }).FirstOrDefault(),
                infDoc = infCTeNorm.Descendants().Where(x => x.Name.LocalName == "infDoc").Select(infDocument => new
                {
                    infNF = infDocument.Descendants().Where(x => x.Name.LocalName == "infNF").Select(infNF => new
                    {
                        nRoma = getString(infNF.Elements(), "nRoma"),
                        nPed = getString(infNF.Elements(), "nPed"),
                        mod = getString(infNF.Elements(), "mod"),
                        serie = getString(infNF.Elements(), "serie"),
                        nDoc = getString(infNF.Elements(), "nDoc"),
                        dEmi = getDateTime(infNF.Elements(), "dEmi"),
                        vBC = getString(infNF.Elements(), "vBC"),
                        vICMS = getString(infNF.Elements(), "vICMS"),
                        vBCST = getString(infNF.Elements(), "vBCST"),
                        vST = getString(infNF.Elements(), "vST"),
                        vProd = getString(infNF.Elements(), "vProd"),
                        vNF = getString(infNF.Elements(), "vNF"),
                        nCFOP = getString(infNF.Elements(), "nCFOP"),
                        nPeso = getDoubleInvariant(infNF.Elements(), "nPeso"),
                        PIN = getString(infNF.Elements(), "PIN"),
                        dPrev = getDateTime(infNF.Elements(), "dPrev"),
                    }).ToList(),
                    infNFe = infDocument.Descendants().Where(x => x.Name.LocalName == "infNFe").Select(infNFe => new
                    {
                        chave = getString(infNFe.Elements(), "chave"),
                        PIN = getString(infNFe.Elements(), "PIN"),
                        dPrev = getDateTime(infNFe.Elements(), "dPrev"),
                    }).ToList(),
                    infOutros = infDocument.Descendants().Where(x => x.Name.LocalName == "infOutros").Select(infOutros => new
                    {
                        tpDoc = getString(infOutros.Elements(), "tpDoc"),
                        descOutros = getString(infOutros.Elements(), "descOutros"),
                        nDoc = getString(infOutros.Elements(), "nDoc"),
                        dEmi = getDateTime(infOutros.Elements(), "dEmi"),
                        vDocFisc = getDoubleInvariant(infOutros.Elements(), "vDocFisc"),
                        dPrev = getDateTime(infOutros.Elements(), "dPrev"),
                    }).ToList(),

                }).FirstOrDefault(),

                docAnt = infCTeNorm.Descendants().Where(x => x.Name.LocalName == "docAnt").Select(docAnt => new
                {
                    emiDocAnt = docAnt.Descendants().Where(x => x.Name.LocalName == "emiDocAnt").Select(emiDocAnt => new
                    {
                        CNPJ = getString(emiDocAnt.Elements(), "CNPJ"),
                        CPF = getString(emiDocAnt.Elements(), "CPF"),
                        IE = getString(emiDocAnt.Elements(), "IE"),
                        UF = getString(emiDocAnt.Elements(), "UF"),
                        xNome = getString(emiDocAnt.Elements(), "xNome"),
                        idDocAnt = docAnt.Descendants().Where(x => x.Name.LocalName == "idDocAnt").Select(idDocAnt => new
                        {
                            idDocAntEle = docAnt.Descendants().Where(x => x.Name.LocalName == "idDocAntEle").Select(idDocAntEle => new
                            {
                                chCTe = getString(idDocAntEle.Elements(), "chCTe")

                            }).FirstOrDefault()
                        }).FirstOrDefault()
                    }).FirstOrDefault()
                }).FirstOrDefault(),

                infModal = infCTeNorm.Descendants().Where(x => x.Name.LocalName == "infModal").Select(infModal => new
                {
                    versaoModal = infModal.Attribute("versaoModal")?.Value,
                    rodo = infModal.Elements().Where(x => x.Name.LocalName == "rodo").Select(rodo => new
                    {
                        RNTRC = getString(rodo.Elements(), "RNTRC"),
                        occ = rodo.Elements().Where(x => x.Name.LocalName == "occ").Select(occ => new
                        {
                            serie = getString(occ.Elements(), "serie"),
                            nOcc = getInt(occ.Elements(), "nOcc"),
                            dEmi = getDateTime(occ.Elements(), "dEmi"),
                            emiOcc = occ.Elements().Where(x => x.Name.LocalName == "emiOcc").Select(emiOcc => new
                            {
                                CNPJ = getString(emiOcc.Elements(), "CNPJ"),
                                cInt = getString(emiOcc.Elements(), "cInt"),
                                IE = getString(emiOcc.Elements(), "IE"),
                                UF = getString(emiOcc.Elements(), "UF"),
                                fone = getString(emiOcc.Elements(), "fone"),
                            }).FirstOrDefault()

                        }).ToList()


                    }).FirstOrDefault(),

                    aereo = infModal.Elements().Where(x => x.Name.LocalName == "aereo").Select(aereo => new
                    {
                        nMinu = getString(aereo.Elements(), "nMinu"),
                        nOCA = getString(aereo.Elements(), "nOCA"),
                        dPrevAereo = getDateTime(aereo.Elements(), "dPrevAereo"),
                        natCarga = aereo.Elements().Where(x => x.Name.LocalName == "natCarga").Select(natCarga => new
                        {
                            xDime = getString(natCarga.Elements(), "xDime"),

                        }).FirstOrDefault(),

                        tarifa = aereo.Elements().Where(x => x.Name.LocalName == "tarifa").Select(tarifa => new
                        {
                            CL = getString(tarifa.Elements(), "CL"),
                            cTar = getString(tarifa.Elements(), "cTar"),
                            vTar = getDoubleInvariant(tarifa.Elements(), "vTar"),
                        }).FirstOrDefault(),

                        peri = aereo.Elements().Where(x => x.Name.LocalName == "peri").Select(peri => new
                        {
                            nONU = getString(peri.Elements(), "nONU"),
                            qTotEmb = getInt(peri.Elements(), "qTotEmb"),
                            infTotAP = peri.Elements().Where(x => x.Name.LocalName == "infTotAP").Select(infTotAP => new
                            {
                                qTotProd = getDoubleInvariant(infTotAP.Elements(), "qTotProd"),
                                uniAP = getInt(infTotAP.Elements(), "uniAP"),

                            }).FirstOrDefault()

                        }).ToList()



                    }).FirstOrDefault(),

                    aquav = infModal.Elements().Where(x => x.Name.LocalName == "aquav").Select(aquav => new
                    {
                        vPrest = getDoubleInvariant(aquav.Elements(), "vPrest"),
                        vAFRMM = getDoubleInvariant(aquav.Elements(), "vAFRMM"),
                        xNavio = getString(aquav.Elements(), "xNavio"),
                        balsa = aquav.Elements().Where(x => x.Name.LocalName == "balsa").Select(balsa => new
                        {
                            xBalsa = getString(balsa.Elements(), "xBalsa"),

                        }).ToList(),
                        nViag = getInt(aquav.Elements(), "nViag"),
                        direc = getString(aquav.Elements(), "direc"),
                        irin = getString(aquav.Elements(), "irin"),
                        detCont = aquav.Elements().Where(x => x.Name.LocalName == "detCont").Select(detCont => new
                        {
                            nCont = getString(detCont.Elements(), "nCont"),
                            lacre = detCont.Elements().Where(x => x.Name.LocalName == "lacre").Select(lacre => new
                            {
                                nLacre = getString(lacre.Elements(), "nLacre"),
                            }).ToList(),
                            infDoc = detCont.Elements().Where(x => x.Name.LocalName == "infDoc").Select(infDocCont => new
                            {
                                infNF = infDocCont.Elements().Where(x => x.Name.LocalName == "infNF").Select(infNF => new
                                {
                                    serie = getString(infNF.Elements(), "serie"),
                                    nDoc = getString(infNF.Elements(), "nDoc"),
                                    unidRat = getDoubleInvariant(infNF.Elements(), "unidRat"),
                                }).ToList(),
                                infNFe = infDocCont.Elements().Where(x => x.Name.LocalName == "infNFe").Select(infNFe => new
                                {
                                    chave = getString(infNFe.Elements(), "chave"),
                                    unidRat = getDoubleInvariant(infNFe.Elements(), "unidRat"),
                                }).ToList()

                            }).FirstOrDefault()

                        }).ToList(),
                    }).FirstOrDefault(),

                    ferrov = infModal.Elements().Where(x => x.Name.LocalName == "ferrov").Select(ferrov => new
                    {
                        tpTraf = getInt(ferrov.Elements(), "tpTraf"),
                        trafMut = ferrov.Elements().Where(x => x.Name.LocalName == "trafMut").Select(trafMut => new
                        {
                            respFat = getInt(trafMut.Elements(), "respFat"),
                            ferrEmi = getInt(trafMut.Elements(), "ferrEmi"),
                            vFrete = getDoubleInvariant(trafMut.Elements(), "vFrete"),
                            chCTeFerroOrigem = getString(trafMut.Elements(), "chCTeFerroOrigem"),
                            ferroEnv = trafMut.Elements().Where(x => x.Name.LocalName == "ferroEnv").Select(ferroEnv => new
                            {
                                CNPJ = getString(ferroEnv.Elements(), "CNPJ"),
                                cInt = getString(ferroEnv.Elements(), "cInt"),
                                IE = getString(ferroEnv.Elements(), "IE"),
                                xNome = getString(ferroEnv.Elements(), "xNome"),
                                enderFerro = ferroEnv.Elements().Where(x => x.Name.LocalName == "enderFerro").Select(enderFerro => new
                                {
                                    xLgr = getString(enderFerro.Elements(), "xLgr"),
                                    nro = getString(enderFerro.Elements(), "nro"),
                                    xCpl = getString(enderFerro.Elements(), "xCpl"),
                                    xBairro = getString(enderFerro.Elements(), "xBairro"),
                                    cMun = getInt(enderFerro.Elements(), "cMun"),
                                    xMun = getString(enderFerro.Elements(), "xMun"),
                                    CEP = getString(enderFerro.Elements(), "CEP"),
                                    UF = getString(enderFerro.Elements(), "UF"),

                                }).FirstOrDefault(),

                            }).ToList(),

                        }).FirstOrDefault(),
                        fluxo = getString(ferrov.Elements(), "fluxo"),
                    }).FirstOrDefault(),

                    multimodal = infModal.Elements().Where(x => x.Name.LocalName == "multimodal").Select(multimodal => new
                    {
                        COTM = getString(multimodal.Elements(), "COTM"),
                        indNegociavel = getInt(multimodal.Elements(), "indNegociavel"),
                        seg = multimodal.Elements().Where(x => x.Name.LocalName == "seg").Select(seg => new
                        {
                            infSeg = seg.Elements().Where(x => x.Name.LocalName == "infSeg").Select(infSeg => new
                            {
                                xSeg = getString(infSeg.Elements(), "xSeg"),
                                CNPJ = getString(infSeg.Elements(), "CNPJ"),
                            }).FirstOrDefault(),
                            nApol = getString(seg.Elements(), "nApol"),
                            nAver = getString(seg.Elements(), "nAver"),
                        }).FirstOrDefault(),
                    }).FirstOrDefault(),
                }).FirstOrDefault(),

                infCteSub = infCTeNorm.Descendants().Where(x => x.Name.LocalName == "infCteSub").Select(infCteSub => new
                {
                    chCte = getString(infCteSub.Elements(), "chCte"),
                    indAlteraToma = getString(infCteSub.Elements(), "indAlteraToma"),

                }).FirstOrDefault(),

                infServVinc = infCTeNorm.Descendants().Where(x => x.Name.LocalName == "infServVinc").Select(infServVinc => new
                {
                    infCTeMultimodal = infServVinc.Elements().Where(x => x.Name.LocalName == "infCTeMultimodal").Select(infCTeMultimodal => new
                    {
                        chCTeMultimodal = getString(infCTeMultimodal.Elements(), "chCTeMultimodal"),
                    }).FirstOrDefault(),

                }).FirstOrDefault(),

            }).FirstOrDefault();

            // infCteComp holds one chCTe key. Whether it is non-null is what decides
            // IsComplementaryCTe below.
            var infCteComp = doc.Descendants().Where(x => x.Name.LocalName == "infCteComp").Select(infCteComp => new
            {
                chCTe = getString(infCteComp.Elements(), "chCTe"),

            }).FirstOrDefault();

            // Unlike every other top-level block, autXML keeps all matches as a list, each entry
            // with its CNPJ and CPF.
            var autXML = doc.Descendants().Where(x => x.Name.LocalName == "autXML").Select(autXML => new
            {
                CNPJ = getString(autXML.Elements(), "CNPJ"),
                CPF = getString(autXML.Elements(), "CPF"),

            }).ToList();

            // infRespTec is read from the first match only and is carried in the cte bundle.
            var infRespTec = doc.Descendants().Where(x => x.Name.LocalName == "infRespTec").Select(infRespTec => new
            {
                CNPJ = getString(infRespTec.Elements(), "CNPJ"),
                xContato = getString(infRespTec.Elements(), "xContato"),
                email = getString(infRespTec.Elements(), "email"),

                fone = getString(infRespTec.Elements(), "fone"),

            }).FirstOrDefault();

            // cte groups the snapshots under one object. Its members are the same instances as the
            // locals, so later code reading cte.dest or reading infCTeNorm directly sees identical
            // data.
            var cte = new
            {
                Danfe = danfe,
                Version = vesion,
                Ide = ide,
                emit,
                rem,
                exped,
                receb,
                dest,
                vPrest,
                imp,
                infCTeNorm,
                infCteComp,
                autXML,
                infRespTec
            };

            //Valida se o xml é para esta empresa
            if ((!string.IsNullOrEmpty(emit.CNPJ) && emit.CNPJ != Text.RemoveSpecialCharacters(company.Cnpj, false, true, false, false, "")) || (string.IsNullOrEmpty(emit.CNPJ)))
            {
                // The issuer check fails when emit.CNPJ is null or empty, or when it differs from
                // the configured company CNPJ after Text.RemoveSpecialCharacters. The XML value is
                // compared exactly as written. An issuer that carries only a CPF therefore ends
                // here, because its CNPJ is empty.
                throw new InvalidOperationException(_MSG_diff_company);
            }

            // The snapshots are now copied onto a new Invoice. Key, number, series and XML are set
            // before the duplicate check, which receives this partly built object.
            var invoice = new Invoice();
            // cUF was already parsed with int.Parse, so StateCode always receives a number here.
            invoice.StateCode = cte.Ide.cUF;
            invoice.DefaultCfopCode = cte.Ide.CFOP;
            invoice.OriginID = (int)InvoiceOriginEnum.CTE;
            invoice.InvoiceModel = (int)InvoiceModelEnum.CTe;
            invoice.InvoiceSerie = cte.Ide.serie;
            // nCT was parsed with long.Parse, so the invoice number can exceed the int range.
            invoice.InvoiceNumber = cte.Ide.nCT;
            invoice.IssueDate = cte.Ide.dhEmi;
            // tpImp 1 maps to Retrato. Any other value, including a missing one if getInt returned
            // null, maps to PaisagemLotada.
            invoice.PrintOrientationID = cte.Ide.tpImp == 1 ? (int)PrintOrientationEnum.Retrato : (int)PrintOrientationEnum.PaisagemLotada;
            // tpAmb is stored raw in Environment. The value 2 also sets InHomologation, and any
            // other value leaves InHomologation false.
            invoice.Environment = cte.Ide.tpAmb;
            invoice.InHomologation = cte.Ide.tpAmb == 2;
            // indGlobalizado is compared as text, so only the exact string "1" marks the CT-e as
            // globalized. Values like " 1" or "true" give false.
            invoice.IsGlobalizedCTe = cte.Ide.indGlobalizado == "1";
            // tpServ 1 sets the subcontract flag here. A previous-document key can still switch it
            // on two steps later.
            invoice.IsSubcontractCTe = cte.Ide.tpServ == 1 ? true : false;
            // TakenInvoiceID comes only from toma3. When the XML uses toma4 instead, toma3 is null
            // and TakenInvoiceID stays null, which the ShippingTypeID switch near the end sends to
            // its default branch.
            invoice.TakenInvoiceID = cte.Ide.toma3?.toma;            
            // Shipping uses vTPrest whenever it is non-null, otherwise vRec, otherwise 0. Example:
            // vTPrest 250.00 with vRec 240.00 gives 250.00. A null vTPrest with vRec 240.00 gives
            // 240.00. No vPrest element at all gives 0.
            invoice.Shipping = vPrest?.vTPrest != null ? vPrest?.vTPrest ?? 0 : vPrest?.vRec ?? 0;
            // The previous-document key follows docAnt, emiDocAnt, idDocAnt, idDocAntEle and
            // chCTe. Any missing link makes it null.
            invoice.ReturnAccessKey = infCTeNorm?.docAnt?.emiDocAnt?.idDocAnt?.idDocAntEle?.chCTe;
            // A non-null previous-document key forces IsSubcontractCTe to true even when tpServ
            // was not 1. It never turns a true flag back to false.
            invoice.IsSubcontractCTe = invoice.IsSubcontractCTe == true || invoice.ReturnAccessKey != null;
            invoice.SubstitutionAccessKey = infCTeNorm?.infCteSub?.chCte;
            invoice.ComplementaryCTeAccessKey = infCteComp?.chCTe;
            // IsComplementaryCTe is true exactly when infCteComp supplied a non-null chCTe. An
            // empty infCteComp whose chCTe reads as null leaves it false.
            invoice.IsComplementaryCTe = invoice.ComplementaryCTeAccessKey != null ? true : false;
            // The key is read a second time from the document. The XML text is attached unchanged
            // on the next line.
            invoice.Danfe = getInvoiceKey(doc);
            invoice.Xml = xml;

            //Valida se o Xml já foi importado
            if (CheckExists(invoice) > 0)
            {
                // CheckExists runs before any person, carrier or tax object is built and before
                // anything is saved. A positive result therefore stops a repeated import with
                // _MSG_already_imported before this method writes anything.
                throw new InvalidOperationException(_MSG_already_imported);
            }

            //PersonInvoiceAddress Destinatario
            PersonInvoiceAddress RecipientPersonInvoiceAddress = new PersonInvoiceAddress()
            {
                Address = cte?.dest?.enderDest?.xLgr,
                Number = cte?.dest?.enderDest?.nro,
                Complement = cte?.dest?.enderDest?.xCpl,
                District = cte?.dest?.enderDest?.xBairro,                
                City = cte?.dest?.enderDest?.xMun,
                State = cte?.dest?.enderDest?.UF,
                Zipcode = cte?.dest?.enderDest?.CEP,
                CityIbgeCode = cte?.dest?.enderDest?.cMun ?? 0,
                CountryBacenCode = cte?.dest?.enderDest?.cPais ?? 0,
                AddressTypeID = (int)PersonInvoiceAddressTypeEnum.Main,
            };


            //RecipientPersonInvoice Destinatario
            invoice.PersonInvoice = new PersonInvoice()
            {
                OfficialName = cte?.dest?.xNome,
                Cpf = cte?.dest?.CPF,
                Cnpj = cte?.dest?.CNPJ,
                Ie = cte?.dest?.IE,
                Phone = cte?.dest?.fone,
                Email = cte?.dest?.email,
                PersonInvoiceAddressList = new List<PersonInvoiceAddress>() { RecipientPersonInvoiceAddress },
                IsClient = true,
                IcmsContributorTypeID = cte.Ide.indIEToma != (int)IcmsContributorType.ContributorExemptIe ? cte.Ide.indIEToma : (int)IcmsContributorType.NotContributor,
            };
            // The recipient passed on here has one main address built from enderDest, with city
            // and country codes defaulting to 0 when absent. Its ICMS contributor type is
            // indIEToma as read, except that ContributorExemptIe is recorded as NotContributor.
            // buildPersonInvoice receives the whole invoice only after PersonInvoice is assigned.
            buildPersonInvoice(invoice);

            //CompanyAddress Emitente
            RalsaZo.Models.Person.CompanyAddress quoterSenderCompanyAdress = new RalsaZo.Models.Person.CompanyAddress()
            {
                Address = cte?.emit?.enderEmit?.xLgr,
                Number = cte?.emit?.enderEmit?.nro,
                Complement = cte?.emit?.enderEmit?.xCpl,
                District = cte?.emit?.enderEmit?.xBairro,
                CityIbgeCode = cte?.emit?.enderEmit?.cMun ?? 0,
                City = cte?.emit?.enderEmit?.xMun,
                Zipcode = cte?.emit?.enderEmit?.CEP,
                State = cte?.emit?.enderEmit?.UF
            };

            //invoice invoiceCarrier
            invoice.InvoiceCarrier = new InvoiceCarrier()
            {
                Crt = cte?.emit?.CRT,
                isMultimodalCte = cte?.Ide?.tpServ == (int)InvoiceIdeTypeOfService.MultimodalTransport,
                //Cnpj_cpf 
                CnpjCpf = cte?.emit?.CNPJ != null ? cte?.emit?.CNPJ : cte?.emit?.CPF,
                Ie = cte?.emit?.IE,
                Name = cte?.emit?.xNome,
                MultimodalAccessKey = infCTeNorm?.infServVinc?.infCTeMultimodal?.chCTeMultimodal,
                CarrierAddress = quoterSenderCompanyAdress
            };

            // The carrier built just above takes CnpjCpf from the issuer CNPJ, or from the CPF
            // when the CNPJ is null, and must exist before the cargo quantities are written into
            // it. qtdInfQ is null when infCTeNorm, infCarga or infQ is missing, and then the
            // quantity fields are not touched.
            var qtdInfQ = infCTeNorm?.infCarga?.infQ?.Count;
            if (qtdInfQ is not null && qtdInfQ > 0)
            {
                // The bound is re-read through the same ?. chain on each pass. A null count
                // compares as false and ends the loop.
                for (int i = 0; i < infCTeNorm?.infCarga?.infQ?.Count; i++)
                {
                    var infQ = infCTeNorm?.infCarga?.infQ[i];

                    // Only the first infQ entry decides MeasureTypeID. Later entries never change
                    // the unit, even when their cUnid differs.
                    if (i == 0)
                    {
                        // cUnid codes 00 to 05 map to Meters, Kilograms, Tons, Unit, Liters and
                        // MMBTU. Any other or missing code falls back to Unit.
                        switch (infQ?.cUnid ?? "")
                        {
                            case "00":
                                invoice.InvoiceCarrier.MeasureTypeID = (int)MeasureUnitType.Meters;
                                break;
                            case "01":
                                invoice.InvoiceCarrier.MeasureTypeID = (int)MeasureUnitType.Kilograms;
                                break;
                            case "02":
                                invoice.InvoiceCarrier.MeasureTypeID = (int)MeasureUnitType.Tons;
                                break;
                            case "03":
                                invoice.InvoiceCarrier.MeasureTypeID = (int)MeasureUnitType.Unit;
                                break;
                            case "04":
                                invoice.InvoiceCarrier.MeasureTypeID = (int)MeasureUnitType.Liters;
                                break;
                            case "05":
                                invoice.InvoiceCarrier.MeasureTypeID = (int)MeasureUnitType.MMBTU;
                                break;
                            default:
                                invoice.InvoiceCarrier.MeasureTypeID = (int)MeasureUnitType.Unit;
                                break;
                        }
                    }

                    // Every entry, not only the first, writes a quantity, and later entries
                    // overwrite earlier ones of the same kind. Example: (01, 500) then (03, 10)
                    // gives Kilograms, both weights 500 and VolumeAmount 10. (03, 10) then (03,
                    // 20) gives Unit and VolumeAmount 20.
                    if ((infQ?.cUnid ?? "") == "01")
                    {
                        // A kilogram quantity sets net and gross weight to the same value, because
                        // the XML gives only one figure.
                        invoice.InvoiceCarrier.NetWeight = infQ?.qCarga;
                        invoice.InvoiceCarrier.GrossWeight = infQ?.qCarga;
                    }
                    else
                    {
                        invoice.InvoiceCarrier.VolumeAmount = infQ?.qCarga;
                    }

                }
            }

            //CompanyAddress Remetente
            RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress senderCompanyAddress = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress()
            {
                StreetName = cte.rem?.enderReme.xLgr,
                StreetNumber = cte.rem?.enderReme.nro,
                AddressComplement = cte.rem?.enderReme.xCpl,
                Quarter = cte.rem?.enderReme.xBairro,
                City = cte.rem?.enderReme.xMun,
                ZipCode = cte.rem?.enderReme.CEP,
                CountryBacenCode = cte.rem?.enderReme.cPais ?? 0,
                StateUF = cte.rem?.enderReme.UF,
                CityIbgeCode = cte.rem?.enderReme.cMun ?? 0
            };
            // The sender address becomes the invoice billing address, with codes defaulting to 0.
            // The ?. guards only rem, so whenever rem exists its enderReme is read without a null
            // check.
            invoice.CompanyFatAddress = senderCompanyAddress;

            // invoice.Company describes the CT-e sender, not the configured company loaded at the
            // start. Its Cnpj falls back to the sender CPF when the CNPJ is null.
            // IsMultipleSenders later compares this value with the carrier's CnpjCpf.
            invoice.Company = new CompanyConfiguration()
            {
                Cnpj = cte.rem?.CNPJ != null ? cte.rem?.CNPJ : cte.rem?.CPF,
                Ie = cte.rem?.IE,
                OfficialName = cte.rem?.xNome,
                Phone = cte.rem?.fone,
            };

            //Consignatario do frete
            if (cte.exped?.CNPJ != null)
            {
                // A consignor is recorded only when exped has a CNPJ. Otherwise this method does
                // not assign ConsignorInvoice or ConsignorAddress.
                invoice.ConsignorInvoice = new PersonInvoice()
                {
                    Cnpj = cte.exped?.CNPJ != null ? cte.exped?.CNPJ : cte.exped?.CPF,
                    Ie = cte.exped?.IE,
                    OfficialName = cte.exped?.xNome,
                };
                // The consignor address comes from enderExped, with city and country codes
                // defaulting to 0 when absent.
                invoice.ConsignorAddress = new PersonInvoiceAddress()
                {
                    Address = cte.exped?.enderExped?.xLgr,
                    Number = cte.exped?.enderExped?.nro,
                    Complement = cte.exped?.enderExped?.xCpl,
                    District = cte.exped?.enderExped?.xBairro,
                    CityIbgeCode = cte.exped?.enderExped?.cMun ?? 0,
                    City = cte.exped?.enderExped?.xMun,
                    Zipcode = cte.exped?.enderExped?.CEP,
                    State = cte.exped?.enderExped?.UF,
                    CountryBacenCode = cte.exped?.enderExped?.cPais ?? 0,
                };
            }

            // Each CT-e is imported as exactly one invoice item. Its Name is proPred, or empty
            // when proPred is missing, and its Total and Value are vCarga, or 0 when vCarga is
            // missing. The Item object set here is later replaced by the catalog item, so proPred
            // survives only in the item's own Name.
            var invoiceItem = new InvoiceItem()
            {
                Name = infCTeNorm?.infCarga?.proPred ?? string.Empty,
                
                Item = new Item()
                {
                    Name = infCTeNorm?.infCarga?.proPred ?? string.Empty,
                },

                //InvoiceItem total
                Total = infCTeNorm?.infCarga?.vCarga ?? 0,

                //Invoice item value
                Value = infCTeNorm?.infCarga?.vCarga ?? 0,

                //Invoice item tax                
                InvoiceItemTaxList = new List<InvoiceItemTax>(),

            };

            //InvoiceItemTaxList
            if (imp?.ICMS?.Count > 0)
            {
                // Each ICMS entry can add several rows, one for each group present among ICMS00,
                // ICMS20, ICMS45, ICMS90 and ICMSOutraUF. All rows are tagged TaxTributeID ICMS
                // with the name "ICMS".
                for (int i = 0; i < imp?.ICMS?.Count; i++)
                {
                    var itemTax = (imp.ICMS[i]);
                    // An ICMS00 row carries base, rate and tax amount, with no reduction
                    // percentage.
                    if (itemTax.ICMS00 is not null)
                    {
                        InvoiceItemTax invoiceItemTax = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)TaxTribute.ICMS,
                            Name = "ICMS",
                            Cst = itemTax.ICMS00.CST,
                            Bc = itemTax.ICMS00.vBC,
                            Aliq = itemTax.ICMS00.pICMS,
                            Tax = itemTax.ICMS00.vICMS,
                        };
                        invoiceItem.InvoiceItemTaxList.Add(invoiceItemTax);
                    }
                    // An ICMS20 row adds the base reduction pRedBC to the same base, rate and
                    // amount fields.
                    if (itemTax.ICMS20 is not null)
                    {
                        InvoiceItemTax invoiceItemTax = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)TaxTribute.ICMS,
                            Name = "ICMS",
                            Cst = itemTax.ICMS20.CST,
                            ReductionPercentual = itemTax.ICMS20.pRedBC,
                            Bc = itemTax.ICMS20.vBC,
                            Aliq = itemTax.ICMS20.pICMS,
                            Tax = itemTax.ICMS20.vICMS,
                        };
                        invoiceItem.InvoiceItemTaxList.Add(invoiceItemTax);
                    }
                    // An ICMS45 row carries only its CST, leaving base, rate and amount unset.
                    if (itemTax.ICMS45 is not null)
                    {
                        InvoiceItemTax invoiceItemTax = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)TaxTribute.ICMS,
                            Name = "ICMS",
                            Cst = itemTax.ICMS45.CST,
                        };
                        invoiceItem.InvoiceItemTaxList.Add(invoiceItemTax);
                    }
                    // An ICMS90 row also records the credit vCred in IcmsCred.
                    if (itemTax.ICMS90 is not null)
                    {
                        InvoiceItemTax invoiceItemTax = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)TaxTribute.ICMS,
                            Name = "ICMS",
                            Cst = itemTax.ICMS90.CST,
                            ReductionPercentual = itemTax.ICMS90.pRedBC,
                            Bc = itemTax.ICMS90.vBC,
                            Aliq = itemTax.ICMS90.pICMS,
                            Tax = itemTax.ICMS90.vICMS,
                            IcmsCred = itemTax.ICMS90.vCred,
                        };
                        invoiceItem.InvoiceItemTaxList.Add(invoiceItemTax);
                    }
                    // ICMSOutraUF reads its OutraUF-suffixed elements into the same
                    // ReductionPercentual, Bc, Aliq and Tax slots as the other groups.
                    if (itemTax.ICMSOutraUF is not null)
                    {
                        InvoiceItemTax invoiceItemTax = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)TaxTribute.ICMS,
                            Name = "ICMS",
                            Cst = itemTax.ICMSOutraUF.CST,
                            ReductionPercentual = itemTax.ICMSOutraUF.pRedBCOutraUF,
                            Bc = itemTax.ICMSOutraUF.vBCOutraUF,
                            Aliq = itemTax.ICMSOutraUF.pICMSOutraUF,
                            Tax = itemTax.ICMSOutraUF.vICMSOutraUF,
                        };
                        invoiceItem.InvoiceItemTaxList.Add(invoiceItemTax);
                    }

                }
            }
            invoice.Items = new List<InvoiceItem>() { invoiceItem };
            // With one item, Total equals that item's Total, which is vCarga. Example: vCarga
            // 12000.50 gives Total and ProductTotal of 12000.50. A CT-e without infCarga gives 0
            // for both.
            invoice.Total = invoice.Items.Sum(x => x.Total);
            invoice.ProductTotal = invoice.Total;

            #region RefInvoiceInformation

            // The reference list is created unconditionally, so an invoice without infDoc ends
            // with an empty list, not null.
            invoice.RefInvoiceInformationList = new List<RefInvoiceInformation>();

            if (infCTeNorm?.infDoc is not null)
            {
                #region infNF - Série normal de Nota Fiscal (modelos 01 e 1-A)

                // Each non-empty group sets RefInvoiceTypeID in turn: NF, then NFe, then Others.
                // The last non-empty group wins. Example: a CT-e listing both infNF and infNFe
                // ends with RefInvoiceTypeID NFe, while the list holds rows of both types.
                if ((infCTeNorm?.infDoc.infNF?.Count ?? 0) > 0)
                {
                    invoice.RefInvoiceTypeID = (int)InvoiceRefType.NF;

                    for (int i = 0; i < infCTeNorm?.infDoc.infNF?.Count; i++)
                    {
                        var infoNF = infCTeNorm?.infDoc.infNF?[i];

                        // The single item's CFOP is overwritten by each infNF entry, so after this
                        // loop it holds the nCFOP of the last entry.
                        invoice.Items[0].TaxCfopCode = infoNF.nCFOP;

                        // NF rows keep the shipping list, order, series, number, date, weight, PIN
                        // and expected delivery date. The amount fields read into the snapshot are
                        // not copied into the row.
                        invoice.RefInvoiceInformationList.Add(new RefInvoiceInformation()
                        {
                            RefInvoiceTypeID = (int)InvoiceRefType.NF,
                            MailingNumber = infoNF.nRoma,
                            OrderNumber = infoNF.nPed,
                            RefInvoiceSerie = infoNF.serie,
                            RefDocNumber = infoNF.nDoc,
                            RefInvoiceDate = infoNF.dEmi,
                            TotalWeight = infoNF.nPeso,
                            PINSuframa = infoNF.PIN,
                            RefExpectedDeliveryDate = infoNF.dPrev,
                        });
                    }


                }

                #endregion

                #region InfNFe – Informações das NF-e (modelo 55)

                if ((infCTeNorm?.infDoc.infNFe?.Count ?? 0) > 0)
                {
                    invoice.RefInvoiceTypeID = (int)InvoiceRefType.NFe;

                    for (int i = 0; i < infCTeNorm?.infDoc.infNFe?.Count; i++)
                    {
                        var infNFe = infCTeNorm?.infDoc.infNFe?[i];

                        // NF-e rows carry only the access key, the PIN and the expected delivery
                        // date.
                        invoice.RefInvoiceInformationList.Add(new RefInvoiceInformation()
                        {
                            RefInvoiceTypeID = (int)InvoiceRefType.NFe,
                            RefAccessKey = infNFe?.chave,
                            PINSuframa = infNFe?.PIN,
                            RefExpectedDeliveryDate = infNFe?.dPrev,
                        });

                    }
                }

                #endregion

                #region infOutros - Outros documentos fiscais (modelos 07, 08)

                if ((infCTeNorm?.infDoc.infOutros?.Count ?? 0) > 0)
                {
                    invoice.RefInvoiceTypeID = (int)InvoiceRefType.Others;

                    for (int i = 0; i < infCTeNorm?.infDoc.infOutros?.Count; i++)
                    {
                        var infoOutros = infCTeNorm?.infDoc.infOutros?[i];

                        var documentType = 0;

                        // tpDoc codes 00, 10, 59 and 65 map to their own document types. Code 99
                        // and any other or missing code map to Outros.
                        switch (infoOutros.tpDoc ?? "")
                        {
                            case "00":
                                documentType = (int)InvoiceRefType.DeclaracaoDeDocumentos;
                                break;
                            case "10":
                                documentType = (int)InvoiceRefType.DutoviaRodoviaria;
                                break;
                            case "59":
                                documentType = (int)InvoiceRefType.CupomFiscal;
                                break;
                            case "65":
                                documentType = (int)InvoiceRefType.NFCe;
                                break;
                            case "99":
                                documentType = (int)InvoiceRefType.Outros;
                                break;
                            default:
                                documentType = (int)InvoiceRefType.Outros;
                                break;
                        }

                        // Every row from infOutros keeps RefInvoiceTypeID Others. The specific
                        // type from the switch goes into RefDocumentTypeID.
                        invoice.RefInvoiceInformationList.Add(new RefInvoiceInformation()
                        {
                            RefInvoiceTypeID = (int)InvoiceRefType.Others,
                            RefDocumentTypeID = documentType,
                            RefDocumentDescription = infoOutros?.descOutros,
                            RefDocNumber = infoOutros?.nDoc,
                            RefInvoiceDate = infoOutros?.dEmi,
                            InvoiceTotalValue = infoOutros?.vDocFisc,
                            RefExpectedDeliveryDate = infoOutros?.dPrev,
                        });

                    }
                }

                #endregion
            }

            #endregion

            #region InfModal - Informações do Modal (rodoviario)

            //rodo_RNTRC
            if (infCTeNorm?.infModal?.rodo is not null)
            {
                // Road modal. RNTRC goes to AnttCode, and CollectionOrderList is created only
                // inside this branch, so CT-es of other modals do not get it assigned here.
                var infModalRodo = infCTeNorm?.infModal?.rodo;

                invoice.InvoiceCarrier.AnttCode = infModalRodo.RNTRC;
                invoice.InvoiceCarrier.CollectionOrderList = new List<CollectionOrder>();

                //rodo_OCC - Ordem de Coleta
                if (infModalRodo.occ?.Count > 0)
                {
                    for (int i = 0; i < infModalRodo.occ.Count; i++)
                    {
                        // Each occ becomes one CollectionOrder. Its emiOcc fields are null when
                        // that child element is missing.
                        var occ = infModalRodo.occ[i];

                        (invoice.InvoiceCarrier.CollectionOrderList).Add(new CollectionOrder()
                        {
                            Serial = occ.serie,
                            OccNumber = occ.nOcc,
                            EmissionDate = occ.dEmi,
                            CNPJ = occ.emiOcc?.CNPJ,
                            InternalCode = occ.emiOcc?.cInt,
                            IE = occ.emiOcc?.IE,
                            UF = occ.emiOcc?.UF,
                            Phone = occ.emiOcc?.fone,
                        });
                    }
                }
            }

            #endregion

            #region InfModal - Informações do Modal (aereo)

            if (infCTeNorm?.infModal?.aereo is not null)
            {
                var infModalAereo = infCTeNorm?.infModal?.aereo;

                // Air modal. The draft number, operation number and expected delivery date are
                // copied straight from the aereo snapshot.
                invoice.InvoiceCarrier.DraftNumber = infModalAereo.nMinu;
                invoice.InvoiceCarrier.OperationNumber = infModalAereo.nOCA;
                invoice.InvoiceCarrier.ExpectedDeliveryDate = infModalAereo.dPrevAereo;

                // Fare classes M, G and E map to Medium, High and Economy. Any other class leaves
                // FareClassID unchanged. tarifa is dereferenced without a guard, so an aereo block
                // is expected to contain tarifa.
                switch (infModalAereo.tarifa.CL ?? "")
                {
                    case "M":
                        invoice.InvoiceCarrier.FareClassID = (int)InvoiceFareClassType.Medium;
                        break;
                    case "G":
                        invoice.InvoiceCarrier.FareClassID = (int)InvoiceFareClassType.High;
                        break;
                    case "E":
                        invoice.InvoiceCarrier.FareClassID = (int)InvoiceFareClassType.Economy;
                        break;
                }

                invoice.InvoiceCarrier.FareCode = infModalAereo.tarifa.cTar;
                invoice.InvoiceCarrier.FareValue = infModalAereo.tarifa.vTar;

                // The dangerous-item list is created for air CT-es only. Each peri entry adds one
                // item with its ONU number, package count and the infTotAP quantity and unit, read
                // from infTotAP without a guard.
                invoice.InvoiceCarrier.InvoiceDangerousItem = new List<InvoiceDangerousItem>();
                if (infModalAereo.peri?.Count > 0)
                {
                    for (int i = 0; i < infModalAereo.peri.Count; i++)
                    {
                        var peri = infModalAereo.peri[i];
                        invoice.InvoiceCarrier.InvoiceDangerousItem.Add(new InvoiceDangerousItem()
                        {
                            ONUNumber = peri.nONU,
                            DangerousArticlesVolNumber = peri.qTotEmb,
                            DangerousArticlesQuantity = peri.infTotAP.qTotProd,
                            MeasurementUnitID = peri.infTotAP.uniAP
                        });
                    }
                }

            }

            #endregion

            #region InfModal - Informações do Modal (aquav)

            if (infCTeNorm?.infModal?.aquav is not null)
            {
                var infModalAquav = infCTeNorm?.infModal?.aquav;

                invoice.InvoiceCarrier.InstallmentAFRMM = infModalAquav.vPrest;
                invoice.InvoiceCarrier.AdditionalShipping = infModalAquav.vAFRMM;
                // The vessel name is stored in ShipIdentification.
                invoice.InvoiceCarrier.ShipIdentification = infModalAquav.xNavio;

                // FerryList gets one entry per balsa element and stays empty when there are none.
                invoice.InvoiceCarrier.FerryList = new List<InvoiceFerry>();

                if (infModalAquav.balsa?.Count > 0)
                {
                    for (int i = 0; i < infModalAquav.balsa.Count; i++)
                    {
                        var balsa = infModalAquav.balsa[i];
                        invoice.InvoiceCarrier.FerryList.Add(new InvoiceFerry()
                        {
                            FerryIdentification = balsa.xBalsa,
                        });
                    }
                }

                // The voyage number comes from getInt and is stored as returned.
                invoice.InvoiceCarrier.TripNumber = infModalAquav.nViag;

                // Directions N, S, L and O map to North, South, East and West. Any other value
                // leaves TripDirectionID unchanged.
                switch (infModalAquav.direc ?? "")
                {
                    case "N":
                        invoice.InvoiceCarrier.TripDirectionID = (int)InvoiceDirectionType.North;
                        break;
                    case "S":
                        invoice.InvoiceCarrier.TripDirectionID = (int)InvoiceDirectionType.South;
                        break;
                    case "L":
                        invoice.InvoiceCarrier.TripDirectionID = (int)InvoiceDirectionType.East;
                        break;
                    case "O":
                        invoice.InvoiceCarrier.TripDirectionID = (int)InvoiceDirectionType.West;
                        break;
                }

                invoice.InvoiceCarrier.ShipIrin = infModalAquav.irin;

                // Each detCont becomes one container detail with three lists built fresh for that
                // container: seals, NF references and NF-e references. Only the first infDoc under
                // a container is read, and a container without one gets two empty reference lists.
                invoice.InvoiceCarrier.ContainerDetails = new List<InvoiceContainerDetail>();

                if (infModalAquav.detCont?.Count > 0)
                {
                    for (int i = 0; i < infModalAquav.detCont.Count; i++)
                    {
                        var detCont = infModalAquav.detCont[i];

                        List<InvoiceSeal> invoiceSealList = new List<InvoiceSeal>();
                        if (detCont.lacre?.Count > 0)
                        {
                            for (int j = 0; j < detCont.lacre.Count; j++)
                            {
                                var lacre = detCont.lacre[j];

                                invoiceSealList.Add(new InvoiceSeal()
                                {
                                    SealNumber = lacre.nLacre,
                                });
                            }
                        }

                        List<InvoiceInformation> invoiceInformationListNF = new List<InvoiceInformation>();
                        if (detCont.infDoc?.infNF?.Count > 0)
                        {
                            for (int j = 0; j < detCont.infDoc.infNF.Count; j++)
                            {
                                var infDocCont = detCont.infDoc.infNF[j];

                                // NF rows keep series, number and the prorated unit measure
                                // unidRat.
                                invoiceInformationListNF.Add(new InvoiceInformation()
                                {
                                    InvoiceInformationTypeID = (int)InformationType.InvoiceInformation,
                                    Serie = infDocCont.serie,
                                    Number = infDocCont.nDoc,
                                    ProratedUnitMeasure = infDocCont.unidRat,
                                });
                            }
                        }

                        List<InvoiceInformation> invoiceInformationListNFe = new List<InvoiceInformation>();
                        if (detCont.infDoc?.infNFe?.Count > 0)
                        {
                            for (int j = 0; j < detCont.infDoc.infNFe.Count; j++)
                            {
                                var infDocContN = detCont.infDoc.infNFe[j];

                                // NF-e rows put the access key in Danfe, together with unidRat.
                                invoiceInformationListNFe.Add(new InvoiceInformation()
                                {
                                    InvoiceInformationTypeID = (int)InformationType.EInvoiceInformation,
                                    Danfe = infDocContN.chave,
                                    ProratedUnitMeasure = infDocContN.unidRat,
                                });
                            }
                        }

                        invoice.InvoiceCarrier.ContainerDetails.Add(new InvoiceContainerDetail()
                        {
                            ContainerIdentification = detCont.nCont,
                            Seals = invoiceSealList,
                            NFInformationList = invoiceInformationListNF,
                            NFEInformationList = invoiceInformationListNFe,
                        });
                    }
                }

            }

            #endregion

            #region InfModal - Informações do Modal (ferrov)

            if (infCTeNorm?.infModal?.ferrov is not null)
            {
                var infModalFerrov = infCTeNorm?.infModal?.ferrov;

                // Rail modal. TrafficTypeID is tpTraf shifted up by one, so XML 0 becomes 1 and 2
                // becomes 3. The mutual-traffic fields that follow are null when trafMut is
                // missing.
                invoice.InvoiceCarrier.TrafficTypeID = infModalFerrov.tpTraf + 1;
                invoice.InvoiceCarrier.BillingResponsibleID = infModalFerrov.trafMut?.respFat;
                invoice.InvoiceCarrier.IssuerRailway = infModalFerrov.trafMut?.ferrEmi;
                invoice.InvoiceCarrier.MutualTrafficFreightValue = infModalFerrov.trafMut?.vFrete;
                invoice.InvoiceCarrier.DanfeCTeOrigin = infModalFerrov.trafMut?.chCTeFerroOrigem;
                invoice.InvoiceCarrier.RailwayFlow = infModalFerrov.fluxo;

                // RailwayInvolvedList gets one entry per ferroEnv under trafMut. Each entry's
                // enderFerro address is flattened into the same object, with null fields when that
                // address element is absent.
                invoice.InvoiceCarrier.RailwayInvolvedList = new List<RailwayInvolved>();

                if (infModalFerrov.trafMut?.ferroEnv?.Count > 0)
                {
                    for (int i = 0; i < infModalFerrov.trafMut.ferroEnv.Count; i++)
                    {
                        var ferroEnv = infModalFerrov.trafMut.ferroEnv[i];

                        invoice.InvoiceCarrier.RailwayInvolvedList.Add(new RailwayInvolved()
                        {
                            CNPJ = ferroEnv.CNPJ,
                            InternalCode = ferroEnv.cInt,
                            IE = ferroEnv.IE,
                            OfficialName = ferroEnv.xNome,
                            Street = ferroEnv.enderFerro?.xLgr,
                            Number = ferroEnv.enderFerro?.nro,
                            Complement = ferroEnv.enderFerro?.xCpl,
                            Quarter = ferroEnv.enderFerro?.xBairro,
                            CityIbgeCode = ferroEnv.enderFerro?.cMun,
                            City = ferroEnv.enderFerro?.xMun,
                            Zipcode = ferroEnv.enderFerro?.CEP,
                            UF = ferroEnv.enderFerro?.UF,
                        });
                    }
                }
            }

            #endregion

            #region InfModal - Informações do Modal (multimodal)

            if (infCTeNorm?.infModal?.multimodal is not null)
            {
                var infModalMultimodal = infCTeNorm?.infModal?.multimodal;

                invoice.InvoiceCarrier.OperatorCertificateNumber = infModalMultimodal.COTM;
                // Multimodal. TradableIndicatorID is indNegociavel plus one, so 0 becomes 1 and 1
                // becomes 2. The insurer, policy and registration come from the first seg and its
                // first infSeg.
                invoice.InvoiceCarrier.TradableIndicatorID = infModalMultimodal.indNegociavel + 1;
                invoice.InvoiceCarrier.InsurerName = infModalMultimodal.seg?.infSeg?.xSeg;
                invoice.InvoiceCarrier.InsurerCNPJ = infModalMultimodal.seg?.infSeg?.CNPJ;
                invoice.InvoiceCarrier.PolicyNumber = infModalMultimodal.seg?.nApol;
                invoice.InvoiceCarrier.RegistrationNumber = infModalMultimodal.seg?.nAver;

            }

            #endregion

            // GetDefaultCfop runs on the fully mapped invoice, after DefaultCfopCode and any item
            // CFOP taken from infNF are already in place.
            GetDefaultCfop(invoice);

            // The transaction nature starts as just the natOp text. It must be set before
            // GetTransactionNature is called with it in place.
            invoice.TransactionNature = new TransactionNature()
            {
                Name = cte.Ide.natOp,
            };

            GetTransactionNature(invoice);
            // A TransactionNatureID still 0 after that call sends the invoice to
            // buildInvoiceTransactionNature.
            if (invoice.TransactionNatureID == 0)
            {
                buildInvoiceTransactionNature(invoice);
            }

            // CreateFakeItemForCte supplies one catalog item object. Every invoice item, here
            // exactly one, points to that same instance, replacing the Item created with proPred.
            var itemCatalog = new ItemBusiness(installAttributes, logger).CreateFakeItemForCte();
            invoice.Items.ForEach(x =>
            {
                x.Item = itemCatalog;
            });

            // One control entry marks the imported document as authorized, with response code 100
            // and fixed receipt and response texts. The Authorized filter after saving selects
            // this entry.
            invoice.InvoiceControl = new List<InvoiceControl>()
            {
                new InvoiceControl()
                {
                    // The control IssueDate is the import moment from installAttributes.GetNow(),
                    // not the CT-e emission date dhEmi.
                    IssueDate = installAttributes.GetNow(),
                    SendStatusID = (int)InvoiceStatusEnum.Authorized,
                    Receipt = "135210004651940",
                    LastResponse = "Autorizado uso do documento fiscal",
                    LastResponseCode = 100,
                    ApplicationID = 1,
                }
            };

            // IsMultipleRecipients is true when the recipient CNPJ equals the carrier CnpjCpf,
            // with RemoveSpecialCharacters applied to both sides before comparing.
            invoice.IsMultipleRecipients = invoice.PersonInvoice.CNPJ.RemoveSpecialCharacters() == invoice.InvoiceCarrier.CnpjCpf.RemoveSpecialCharacters();
            // IsMultipleSenders compares the sender CNPJ stored in invoice.Company with the
            // carrier CnpjCpf in the same way.
            invoice.IsMultipleSenders = invoice.Company.Cnpj.RemoveSpecialCharacters() == invoice.InvoiceCarrier.CnpjCpf.RemoveSpecialCharacters();

            // ShippingTypeID follows the taker. ByCompany gives Emitente. BySender, ByRecipient
            // and Other give Terceiros. Any other value, including a null TakenInvoiceID when
            // toma3 is absent, falls to Emitente.
            switch (invoice.TakenInvoiceID)
            {
                case (int)InvoiceTakenType.ByCompany:
                    invoice.InvoiceCarrier.ShippingTypeID = (int)ShippingTypeEnum.Emitente;
                    break;
                case (int)InvoiceTakenType.BySender:
                case (int)InvoiceTakenType.ByRecipient:
                case (int)InvoiceTakenType.Other:
                    invoice.InvoiceCarrier.ShippingTypeID = (int)ShippingTypeEnum.Terceiros;
                    break;
                default:
                    invoice.InvoiceCarrier.ShippingTypeID = (int)ShippingTypeEnum.Emitente;
                    break;
            }


            // IsImported is set before SaveInvoice, so the flag is part of what gets saved.
            invoice.IsImported = true;
            // Saving goes through a new InvoiceBusiness built with the same installAttributes and
            // logger as this one.
            new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);

            // InvoiceID is copied onto the control entries only after SaveInvoice, so they take
            // whatever ID the invoice carries once saved. Reversing these steps would pass the ID
            // from before saving instead.
            invoice.InvoiceControl.ForEach(x => { x.InvoiceID = invoice.InvoiceID; });
            // Of the control entries, the last one with Authorized status is saved. With the
            // single entry built above, that entry is the one written.
            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoice.InvoiceControl.Where(x => x.SendStatusID == (int)InvoiceStatusEnum.Authorized).LastOrDefault());

            // Returns a fresh Get by InvoiceID instead of the object built here, so the caller
            // receives the invoice as it reads back after saving.
            return Get(invoice.InvoiceID);

        }
    }
}
