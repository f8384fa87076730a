/*
 * Turns one NF-e document, given as XML text, into an in-memory Invoice with its items, taxes,
 * payments, duplicates, carrier data and authorization record. The method first checks that the
 * mandatory sections are present. It then reads the whole document once into a nested anonymous
 * projection and copies that projection onto the Invoice model field by field, so nearly every XML
 * lookup happens before any mapping starts. Along the way it reads company configuration record 1,
 * the transaction nature list, the CFOP table and the NoPayment payment type. Each of these
 * lookups has to return data, because their results are dereferenced without checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Xml;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using RalsaZo.Library.TEF;
using RalsaZo.Models.Catalog;
using System.Xml.Linq;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using RalsaZo.Library;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        /// <summary>
        /// Builds an Invoice from NF-e XML text without saving the invoice. The only write is the
        /// CFOP link added to the import nature when it is missing. Throws
        /// InvalidOperationException when required sections are absent.
        /// </summary>
        public Invoice ImportInvoiceNFeFromXML(string xml, InvoiceOriginEnum origin)

        {
            // XDocument.Parse throws an XmlException for text that is not well-formed XML. That
            // happens before the section guard below, so a caller sees that exception type rather
            // than the InvalidOperationException with the invalid-XML message.
            var xDocument = XDocument.Parse(xml);
            // Each required section must be present before anything is mapped: infNFe, ide, emit
            // with enderEmit, dest with enderDest, at least one det with prod and imposto, and
            // total/ICMSTot. The code below dereferences Ide, Emit, Emit.enderEmit, Dest and
            // ICMSTot without null checks, and relies on this guard for that. Names are matched by
            // LocalName, so namespace prefixes do not matter.
            if (
                    !xDocument.Descendants().Any(x => x.Name.LocalName == "infNFe") ||

                    !xDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide") ||

                    !xDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit") ||

                    !xDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "emit" && x.Name.LocalName == "enderEmit") ||

                    !xDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest") ||

                    !xDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "dest" && x.Name.LocalName == "enderDest") ||

                    !xDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod") ||

                    !xDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto") ||

                    !xDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot")

            )
            {
                // One shared message covers every missing section, so the caller cannot tell which
                // one was absent. ImportInvoiceByXml matches exceptions on this same message text
                // and rethrows them without deleting any stored record for the key.
                throw new InvalidOperationException(_MSG_invalid_xml);
            }

            // The whole document is projected once into an anonymous object. Singleton sections
            // use FirstOrDefault, so an optional section that is absent becomes null; repeating
            // sections (det, prod, imposto, dup, detPag) become lists in document order. Each
            // section is found by its parent's local name, so an element with the same name
            // somewhere else is not picked up.
            var objXml = new
            {
                Danfe = getInvoiceKey(xDocument),
                Version = getInvoiceVersion(xDocument),



                Ide = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide")
                    .Select(ide => new
                    {
                        cUF = getvalueNode<int>(ide, "cUF"),
                        cNF = getvalueNode<string>(ide, "cNF"),
                        natOp = getvalueNode<string>(ide, "natOp"),
                        indPag = getvalueNode<string>(ide, "indPag"),
                        nNF = getvalueNode<long>(ide, "nNF"),
                        dhEmi = getvalueNode<DateTime>(ide, "dhEmi"),
                        dhSaiEnt = getvalueNode<DateTime>(ide, "dhSaiEnt"),
                        tpNF = getvalueNode<int>(ide, "tpNF"),
                        finNFe = getvalueNode<int>(ide, "finNFe"),
                        indFinal = getvalueNode<int>(ide, "indFinal"),
                        indPres = getvalueNode<int>(ide, "indPres"),
                        cMunFG = getvalueNode<int>(ide, "cMunFG"),
                        serie = getvalueNode<int>(ide, "serie"),
                        tpAmb = getvalueNode<int>(ide, "tpAmb"),
                        versaoProcesso = getvalueNode<string>(ide, "verProc"),
                        mod = getvalueNode<int>(ide, "mod"),
                        formatoImpressaoDanfe = getvalueNode<int>(ide, "tpImp"),
                        NFref = ide.Descendants().Where(r => r.Name.LocalName == "refNFe").Select(nf => new { refNFe = nf.Value }).ToList(),
                        dhCont = getvalueNode<DateTime>(ide, "dhCont"),
                        idDest = getvalueNode<string>(ide, "idDest"),
                        xJust = getvalueNode<string>(ide, "xJust")
                    }).FirstOrDefault(),


                Emit = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit")
                    .Select(emit => new
                    {
                        CNPJ = getvalueNode<string>(emit, "CNPJ"),
                        xNome = getvalueNode<string>(emit, "xNome"),
                        xFant = getvalueNode<string>(emit, "xFant"),
                        enderEmit = emit.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "emit" && x.Name.LocalName == "enderEmit")
                            .Select(enderemit => new
                            {
                                xLgr = getvalueNode<string>(enderemit, "xLgr"),
                                nro = getvalueNode<string>(enderemit, "nro"),
                                xCpl = getvalueNode<string>(enderemit, "xCpl"),
                                xBairro = getvalueNode<string>(enderemit, "xBairro"),
                                cMun = getvalueNode<int>(enderemit, "cMun"),
                                xMun = getvalueNode<string>(enderemit, "xMun"),
                                UF = getvalueNode<string>(enderemit, "UF"),
                                CEP = getvalueNode<string>(enderemit, "CEP"),
                                cPais = getvalueNode<int>(enderemit, "cPais"),
                                fone = getvalueNode<string>(enderemit, "fone")
                            }).FirstOrDefault(),
                        IE = getvalueNode<string>(emit, "IE"),
                        CRT = getvalueNode<int>(emit, "CRT")
                    }).FirstOrDefault(),


                Dest = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest")
                    .Select(dest => new
                    {
                        CNPJ = getvalueNode<string>(dest, "CNPJ"),
                        CPF = getvalueNode<string>(dest, "CPF"),
                        xNome = getvalueNode<string>(dest, "xNome"),
                        enderDest = dest.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "dest" && x.Name.LocalName == "enderDest")
                            .Select(enderdest => new
                            {
                                xLgr = getvalueNode<string>(enderdest, "xLgr"),
                                nro = getvalueNode<string>(enderdest, "nro"),
                                xCpl = getvalueNode<string>(enderdest, "xCpl"),
                                xBairro = getvalueNode<string>(enderdest, "xBairro"),
                                cMun = getvalueNode<int>(enderdest, "cMun"),
                                xMun = getvalueNode<string>(enderdest, "xMun"),
                                UF = getvalueNode<string>(enderdest, "UF"),
                                CEP = getvalueNode<string>(enderdest, "CEP"),
                                cPais = getvalueNode<int>(enderdest, "cPais"),
                                fone = getvalueNode<string>(enderdest, "fone")
                            }).FirstOrDefault(),
                        indIEDest = getvalueNode<string>(dest, "indIEDest"),
                        IE = getvalueNode<string>(dest, "IE"),
                        IM = getvalueNode<string>(dest, "IM"),
                        email = getvalueNode<string>(dest, "email")
                    }).FirstOrDefault(),

                Entrega = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "entrega")
                    .Select(entrega => new
                    {
                        CNPJ = getvalueNode<string>(entrega, "CNPJ"),
                        CPF = getvalueNode<string>(entrega, "CPF"),
                        xLgr = getvalueNode<string>(entrega, "xLgr"),
                        nro = getvalueNode<string>(entrega, "nro"),
                        xCpl = getvalueNode<string>(entrega, "xCpl"),
                        xBairro = getvalueNode<string>(entrega, "xBairro"),
                        cMun = getvalueNode<int>(entrega, "cMun"),
                        xMun = getvalueNode<string>(entrega, "xMun"),
                        UF = getvalueNode<string>(entrega, "UF")
                    }).FirstOrDefault(),

                det = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "det")
                    .Select(det => new
                    {
                        nItem = getvalueNodeAsInt(det, "nItem")
                    })
                    .ToList(),

                Prod = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod")

                    .Select(prod => new
                    {
                        cProd = getvalueNode<string>(prod, "cProd"),
                        cEAN = getvalueNode<string>(prod, "cEAN"),
                        xProd = getvalueNode<string>(prod, "xProd"),
                        NCM = getvalueNode<string>(prod, "NCM"),
                        CEST = getvalueNode<string>(prod, "CEST"),
                        BenefitCode = getvalueNode<string>(prod, "cBenefRBC") ?? getvalueNode<string>(prod, "cBenef"),
                        EXTIPI = getvalueNode<int>(prod, "EXTIPI"),
                        CFOP = getvalueNode<string>(prod, "CFOP"),
                        uCom = getvalueNode<string>(prod, "uCom"),
                        qCom = getvalueNode<double>(prod, "qCom"),
                        vUnCom = getvalueNode<double>(prod, "vUnCom"),
                        vProd = getvalueNode<double>(prod, "vProd"),
                        cEANTrib = getvalueNode<string>(prod, "cEANTrib"),
                        uTrib = getvalueNode<string>(prod, "uTrib"),
                        qTrib = getvalueNode<double>(prod, "qTrib"),
                        vUnTrib = getvalueNode<double>(prod, "vUnTrib"),
                        vFrete = getvalueNode<double>(prod, "vFrete"),
                        vSeg = getvalueNode<double>(prod, "vSeg"),
                        vDesc = getvalueNode<double>(prod, "vDesc"),
                        vOutro = getvalueNode<double>(prod, "vOutro"),
                        xPed = getvalueNode<string>(prod, "xPed"),
                        nItemPed = getvalueNode<int>(prod, "nItemPed"),
                        DI = prod.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "prod" && x.Name.LocalName == "DI")
                            .Select(di => new
                            {
                                nDI = getvalueNode<string>(di, "nDI"),
                                xLocDesemb = getvalueNode<string>(di, "xLocDesemb"),
                                dDI = getvalueNode<DateTime>(di, "dDI"),
                                dDesemb = getvalueNode<DateTime>(di, "dDesemb")
                            }).FirstOrDefault(),
                        comb = prod.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "prod" && x.Name.LocalName == "comb")
                            .Select(comb => new
                            {
                                cProdANP = getvalueNode<string>(comb, "cProdANP"),
                                descANP = getvalueNode<string>(comb, "descANP")
                            }).FirstOrDefault()
                    }).ToList(),

                imposto = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto")
                    .Select(imposto => new
                    {
                        ICMS = imposto.Descendants().Where(r => r.Parent != null && r.Name.LocalName == "ICMS")
                            .Select((icms, index) => new
                            {
                                orig = getvalueNode<int>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "orig"),
                                CST = getvalueNode<int>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "CST"),
                                CSOSN = getvalueNode<int>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "CSOSN"),
                                modBC = getvalueNode<int>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "modBC"),
                                pRedBC = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pRedBC"),
                                vBC = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vBC"),
                                pICMS = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pICMS"),
                                vICMS = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vICMS"),
                                vBCFCP = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vBCFCP"),
                                pFCP = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pFCP"),
                                vFCP = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vFCP"),
                                pDif = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pDif"),
                                vICMSDif = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vICMSDif"),
                                modBCST = getvalueNode<int>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "modBCST"),
                                pMVAST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pMVAST"),
                                pRedBCST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pRedBCST"),
                                vBCST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vBCST"),
                                pICMSST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pICMSST"),
                                vICMSST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vICMSST"),
                                vBCFCPST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vBCFCPST"),
                                pFCPST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pFCPST"),
                                vFCPST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vFCPST"),
                                vICMSDeson = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vICMSDeson"),
                                pCredSN = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pCredSN"),
                                vCredICMSSN = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vCredICMSSN"),
                                vBCSTRet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vBCSTRet"),
                                pST = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pST"),
                                vICMSSubstituto = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vICMSSubstituto"),
                                vICMSSTRet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vICMSSTRet"),
                                vBCFCPSTRet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vBCFCPSTRet"),
                                pFCPSTRet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pFCPSTRet"),
                                vFCPSTRet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vFCPSTRet"),
                                pRedBCEfet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pRedBCEfet"),
                                vBCEfet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vBCEfet"),
                                pICMSEfet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "pICMSEfet"),
                                vICMSEfet = getvalueNode<double>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "vICMSEfet"),
                                motDesICMS = getvalueNode<int>(icms.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("ICMS")), "motDesICMS")
                            }).FirstOrDefault(),
                        IPI = imposto.Descendants().Where(r => r.Parent != null && r.Name.LocalName == "IPI" && r.Parent.Name.LocalName != "IPITrib" && r.Parent.Name.LocalName != "IPINT")
                            .Select((ipi, index) => new
                            {
                                cEnq = getvalueNode<int>(ipi.Parent, "cEnq"),
                                IPITrib = imposto.Descendants().Where(r => r.Parent != null && r.Parent.Name.LocalName == "IPI" && r.Name.LocalName == "IPITrib" && r.Parent.Name.LocalName != "IPINT")
                                    .Select((ipitrib, index) => new
                                    {
                                        CST = getvalueNode<int>(ipitrib, "CST"),
                                        vBC = getvalueNode<double>(ipitrib, "vBC"),
                                        pIPI = getvalueNode<double>(ipitrib, "pIPI"),
                                        vIPI = getvalueNode<double>(ipitrib, "vIPI")
                                    }).FirstOrDefault(),
                                IPINT = imposto.Descendants().Where(r => r.Parent != null && r.Parent.Name.LocalName == "IPI" && r.Name.LocalName == "IPINT" && r.Parent.Name.LocalName != "IPITrib")
                                    .Select((ipint, index) => new
                                    {
                                        CST = getvalueNode<int>(ipint, "CST")
                                    }).FirstOrDefault()
                            }).FirstOrDefault(),
                        II = imposto.Descendants().Where(ii => ii.Parent != null && ii.Name.LocalName == "II")
                            .Select((ii, index) => new
                            {
                                vBC = getvalueNode<double>(ii, "vBC"),
                                vDespAdu = getvalueNode<double>(ii, "vDespAdu"),
                                vII = getvalueNode<double>(ii, "vII"),
                                vIOF = getvalueNode<double>(ii, "vIOF"),
                            }).FirstOrDefault(),
                        PIS = imposto.Descendants().Where(pis => pis.Parent != null && pis.Name.LocalName == "PIS")
                            .Select((pis, index) => new
                            {
                                CST = getvalueNode<int>(pis.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("PIS")), "CST"),
                                vBC = getvalueNode<double>(pis.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("PIS")), "vBC"),
                                pPIS = getvalueNode<double>(pis.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("PIS")), "pPIS"),
                                vPIS = getvalueNode<double>(pis.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("PIS")), "vPIS"),
                                qBCProd = getvalueNode<double>(pis.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("PIS")), "qBCProd"),
                                vAliqProd = getvalueNode<double>(pis.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("PIS")), "vAliqProd")
                            }).FirstOrDefault(),
                        COFINS = imposto.Descendants().Where(cofins => cofins.Parent != null && cofins.Name.LocalName == "COFINS")
                            .Select((cofins, index) => new
                            {
                                CST = getvalueNode<int>(cofins.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("COFINS")), "CST"),
                                vBC = getvalueNode<double>(cofins.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("COFINS")), "vBC"),
                                pCOFINS = getvalueNode<double>(cofins.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("COFINS")), "pCOFINS"),
                                vCOFINS = getvalueNode<double>(cofins.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("COFINS")), "vCOFINS"),
                                qBCProd = getvalueNode<double>(cofins.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("COFINS")), "qBCProd"),
                                vAliqProd = getvalueNode<double>(cofins.Descendants().FirstOrDefault(r => r.Name.LocalName.StartsWith("COFINS")), "vAliqProd")
                            }).FirstOrDefault(),
                        ICMSUFDest = imposto.Descendants().Where(icmsufdest => icmsufdest.Parent != null && icmsufdest.Name.LocalName == "ICMSUFDest")
                            .Select((icmsufdest, index) => new
                            {
                                vBCUFDest = getvalueNode<double>(icmsufdest, "vBCUFDest"),
                                pFCPUFDest = getvalueNode<double>(icmsufdest, "pFCPUFDest"),
                                pICMSUFDest = getvalueNode<double>(icmsufdest, "pICMSUFDest"),
                                pICMSInter = getvalueNode<double>(icmsufdest, "pICMSInter"),
                                pICMSInterPart = getvalueNode<double>(icmsufdest, "pICMSInterPart"),
                                vFCPUFDest = getvalueNode<double>(icmsufdest, "vFCPUFDest"),
                                vICMSUFDest = getvalueNode<double>(icmsufdest, "vICMSUFDest"),
                                vICMSUFRemet = getvalueNode<double>(icmsufdest, "vICMSUFRemet")
                            }).FirstOrDefault()
                    }).ToList(),

                Dup = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "dup")
                     .Select(dup => new
                     {
                         dVenc = getvalueNodeNullable<DateTime>(dup, "dVenc"),
                         vDup = getvalueNode<double>(dup, "vDup"),
                         nDup = getvalueNode<string>(dup, "nDup"),
                     }).ToList(),

                ICMSTot = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot")
                     .Select(icmstot => new
                     {
                         vBC = getvalueNode<double>(icmstot, "vBC"),
                         vICMS = getvalueNode<double>(icmstot, "vICMS"),
                         vICMSDeson = getvalueNode<double>(icmstot, "vICMSDeson"),
                         vFCPUFDest = getvalueNode<double>(icmstot, "vFCPUFDest"),
                         vICMSUFDest = getvalueNode<double>(icmstot, "vICMSUFDest"),
                         vICMSUFRemet = getvalueNode<double>(icmstot, "vICMSUFRemet"),
                         vFCP = getvalueNode<double>(icmstot, "vFCP"),
                         vBCST = getvalueNode<double>(icmstot, "vBCST"),
                         vST = getvalueNode<double>(icmstot, "vST"),
                         vFCPST = getvalueNode<double>(icmstot, "vFCPST"),
                         vFCPSTRet = getvalueNode<double>(icmstot, "vFCPSTRet"),
                         vProd = getvalueNode<double>(icmstot, "vProd"),
                         vFrete = getvalueNode<double>(icmstot, "vFrete"),
                         vSeg = getvalueNode<double>(icmstot, "vSeg"),
                         vDesc = getvalueNode<double>(icmstot, "vDesc"),
                         vII = getvalueNode<double>(icmstot, "vII"),
                         vIPI = getvalueNode<double>(icmstot, "vIPI"),
                         vIPIDevol = getvalueNode<double>(icmstot, "vIPIDevol"),
                         vPIS = getvalueNode<double>(icmstot, "vPIS"),
                         vCOFINS = getvalueNode<double>(icmstot, "vCOFINS"),
                         vOutro = getvalueNode<double>(icmstot, "vOutro"),
                         vNF = getvalueNode<double>(icmstot, "vNF"),
                         vTotTrib = getvalueNode<double>(icmstot, "vTotTrib")
                     }).FirstOrDefault(),

                Transp = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "transp")
                    .Select(transp => new
                    {
                        modFrete = getvalueNode<string>(transp, "modFrete"),
                        transporta = transp.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "transp" && x.Name.LocalName == "transporta")
                            .Select(transporta => new
                            {
                                CNPJ = getvalueNode<string>(transporta, "CNPJ"),
                                CPF = getvalueNode<string>(transporta, "CPF"),
                                xNome = getvalueNode<string>(transporta, "xNome"),
                                IE = getvalueNode<string>(transporta, "IE"),
                                xEnder = getvalueNode<string>(transporta, "xEnder"),
                                xMun = getvalueNode<string>(transporta, "xMun"),
                                UF = getvalueNode<string>(transporta, "UF")
                            }).FirstOrDefault(),
                        veicTransp = transp.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "transp" && x.Name.LocalName == "veicTransp")
                            .Select(veictransp => new
                            {
                                placa = getvalueNode<string>(veictransp, "placa"),
                                UF = getvalueNode<string>(veictransp, "UF"),
                                RNTC = getvalueNode<string>(veictransp, "RNTC")
                            }).FirstOrDefault(),
                        vol = transp.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "transp" && x.Name.LocalName == "vol")
                            .Select(vol => new
                            {
                                qVol = getvalueNode<int>(vol, "qVol"),
                                esp = getvalueNode<string>(vol, "esp"),
                                marca = getvalueNode<string>(vol, "marca"),
                                nVol = getvalueNode<string>(vol, "nVol"),
                                pesoL = getvalueNode<double>(vol, "pesoL"),
                                pesoB = getvalueNode<double>(vol, "pesoB")
                            }).FirstOrDefault()
                    }).FirstOrDefault(),

                cobr = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "fat")
                    .Select(fat => new
                    {
                        nFat = getvalueNode<string>(fat, "nFat"),
                        vOrig = getvalueNode<double>(fat, "vOrig"),
                        vDesc = getvalueNode<double>(fat, "vDesc"),
                        vLiq = getvalueNode<double>(fat, "vLiq"),
                    }).FirstOrDefault(),

                infProt = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "protNFe" && x.Name.LocalName == "infProt")
                    .Select(infprot => new
                    {
                        tpAmb = getvalueNode<int>(infprot, "tpAmb"),
                        nProt = getvalueNode<string>(infprot, "nProt"),
                        dhRecbto = getvalueNode<DateTime>(infprot, "dhRecbto"),
                        digVal = getvalueNode<string>(infprot, "digVal"),
                        xMotivo = getvalueNode<string>(infprot, "xMotivo"),
                        cStat = getvalueNode<int>(infprot, "cStat"),
                        versaoInfProt = getvalueNode<string>(infprot, "versao")
                    }).FirstOrDefault(),


                detPag = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "pag" && x.Name.LocalName == "detPag")
                     .Select(detail => new
                     {
                         indPag = getvalueNode<int>(detail, "indPag"),
                         tPag = getvalueNode<string>(detail, "tPag"),
                         vPag = getvalueNode<double>(detail, "vPag"),
                         card = detail.Descendants().Where(r => r.Name.LocalName == "card")
                            .Select(card => new
                            {
                                tBand = getvalueNode<string>(card, "tBand")
                            }).FirstOrDefault(),
                         // The change (vTroco) sits in pag, beside the detPag lines
                         vTroco = getvalueNode<double>(detail.Parent, "vTroco")
                     }).ToList(),

                infAdic = xDocument.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "infAdic")
                    .Select(infAdic => new
                    {
                        infCpl = getvalueNode<string>(infAdic, "infCpl")
                    }).FirstOrDefault()
            };

            // A fresh Invoice is filled from the projection alone. No values come from any stored
            // invoice with the same key; duplicate detection is left to the code that saves the
            // result.
            Invoice invoice = new Invoice();

            // The raw text is cut on the opening and closing protNFe tags, so element 1 is
            // everything between them: the rest of the opening tag (its attributes and ">") and
            // the body. For example, "a<protNFe v=\"4\">B</protNFe>c" splits into "a", "
            // v=\"4\">B", "c". That is why the element is rebuilt below by putting "<protNFe" and
            // "</protNFe>" back around partProtocol[1]. The split works on the string, not the
            // parsed tree, so it keeps the protocol's original text exactly.
            var partProtocol = xml.Split(new string[] { "<protNFe", "</protNFe>" }, StringSplitOptions.RemoveEmptyEntries);
            // partProtocol[1] is read only when an infProt under protNFe was found. That
            // guarantees the tags were in the text and index 1 exists; a document with no protocol
            // never touches the split result.
            if (objXml.infProt != null)
            {
                // The control record built near the end assembles this same string for its Xml
                // field, so ProtocolXml and InvoiceControl.Xml hold identical text whenever a
                // protocol exists.
                invoice.ProtocolXml = "<protNFe" + partProtocol[1] + "</protNFe>";
            }

            // The tax regime is taken from the emitter block of the XML, even though the Company
            // object assigned further down comes from configuration and not from that emitter.
            invoice.CompanyCrt = objXml.Emit.CRT;

            // Without an infProt block the protocol number stays null. The control record built
            // later still gets a fixed receipt value in that case, so the two fields can disagree
            // for an invoice that has no protocol.
            invoice.Protocol = objXml.infProt != null ? objXml.infProt.nProt : null;


            // tpNF 1 is outgoing, and every other value, including a missing one, is treated as
            // incoming.
            invoice.OperationTypeID = objXml.Ide.tpNF == 1 ? (int)OperationTypeEnum.Saida : (int)OperationTypeEnum.Entrada;
            // The origin is whatever the caller passes in, stored as its enum number. Nothing in
            // the XML changes it.
            invoice.OriginID = (int)origin;
            // tpAmb is stored as the raw number read from ide, with no mapping to an enum.
            invoice.Environment = objXml.Ide.tpAmb;
            // StateCode and CityCode are the numeric codes from ide (cUF and cMunFG), copied as
            // they are.
            invoice.StateCode = objXml.Ide.cUF;
            invoice.CityCode = objXml.Ide.cMunFG;
            // The number is read as a long, so the leading zeros in nNF are lost. The duplicate
            // descriptions further down pad it again to at least five digits.
            invoice.InvoiceNumber = objXml.Ide.nNF;
            // serie is read as an int and then turned into text, so any leading zeros in the XML
            // are gone. For example, "001" is stored as "1". ImportInvoiceByXml uses the same
            // normalisation when it rebuilds the series from the key, which lets both paths
            // compare series values consistently.
            invoice.InvoiceSerie = objXml.Ide.serie.ToString();
            // Both dates are non-nullable, so an invoice without dhSaiEnt still gets whatever
            // value the reader returns for a missing node, not null.
            invoice.IssueDate = objXml.Ide.dhEmi;
            invoice.InputOutputDate = objXml.Ide.dhSaiEnt;
            // Only model 55 maps to NF-e; any other model code is stored as NFC-e.
            invoice.InvoiceModel = objXml.Ide.mod == 55 ? (int)InvoiceModelEnum.NFe : (int)InvoiceModelEnum.NFCe;


            // The header totals are copied from ICMSTot exactly as written. They are not
            // recomputed from the items or checked against them, so Total and ProductTotal reflect
            // the issuer's figures even if the item lines add up differently.
            invoice.Total = objXml.ICMSTot.vNF;
            invoice.ProductTotal = objXml.ICMSTot.vProd;
            invoice.Discount = objXml.ICMSTot.vDesc;
            invoice.Shipping = objXml.ICMSTot.vFrete;
            invoice.GeneralTaxes = objXml.ICMSTot.vOutro;
            invoice.Insurance = objXml.ICMSTot.vSeg;
            // vTotTrib is the issuer's estimated total tax. The per-item Federal, Import, State
            // and Municipal tax fields set later start at 0 and are not derived from it.
            invoice.TotalTax = objXml.ICMSTot.vTotTrib;

            // Without an entrega block, the buyer's CPF is preferred over the CNPJ. With one, the
            // delivery CNPJ is preferred over the CPF. A missing element gives null, so the check
            // here is only against null.
            invoice.DeliveryCnpjCpf = objXml.Entrega == null ? objXml.Dest.CPF != null ? objXml.Dest.CPF : objXml.Dest.CNPJ : objXml.Entrega.CNPJ != null ? objXml.Entrega.CNPJ : objXml.Entrega.CPF;

            // tpNF is kept here as the raw code, next to the mapped OperationTypeID above. For
            // example, tpNF 0 gives OperationTypeCode 0 and the incoming operation type.
            invoice.OperationTypeCode = objXml.Ide.tpNF;
            // indFinal and indPres are stored as the raw integers from ide, with no validation of
            // their range.
            invoice.IsConsumer = objXml.Ide.indFinal;

            invoice.InvoiceConsumerPresenceCode = objXml.Ide.indPres;

            // A single refNFe is taken directly. With several, each one overwrites the last, so
            // the final reference in document order wins. With none, ReturnAccessKey is left
            // unset.
            if (objXml.Ide.NFref.Count() == 1)
            {
                // With exactly one reference this gives the same value the loop would produce. The
                // branch only skips the iteration.
                invoice.ReturnAccessKey = objXml.Ide.NFref.FirstOrDefault().refNFe;
            }
            else
            {
                // ForEach runs in list order, which is document order, so for references A then B,
                // ReturnAccessKey ends as B.
                objXml.Ide.NFref.ForEach(nfref =>
                {
                    invoice.ReturnAccessKey = nfref.refNFe;
                });
            }

            // finNFe is read as an int and stored as its decimal text, for example 4 becomes "4".
            invoice.TargetIssueCode = objXml.Ide.finNFe.ToString();

            // The recipient is built only from dest. Phone reads enderDest without a null check
            // and relies on the entry guard, which requires an enderDest under dest. The person
            // gets a single address, with the same values as BillingAddress below.
            invoice.PersonInvoice = new PersonInvoice()
            {
                OfficialName = objXml.Dest.xNome,
                Cpf = objXml.Dest.CPF,
                Cnpj = objXml.Dest.CNPJ,
                Ie = objXml.Dest.IE,
                Phone = objXml.Dest.enderDest.fone,
                PersonInvoiceAddressList = new List<PersonInvoiceAddress>()
                                {
                                    new PersonInvoiceAddress()
                                    {
                                        // Because the guard already requires dest and enderDest,
                                        // these conditional branches take the XML values in
                                        // practice. The null and 0 fallbacks only matter if that
                                        // guard changes.
                                        Address = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xLgr : null,
                                        Number = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.nro : null,
                                        Complement = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xCpl : null,
                                        District = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xBairro : null,
                                        City = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xMun : null,
                                        State = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.UF : null,
                                        Zipcode = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.CEP : null,
                                        CityIbgeCode = (objXml.Dest != null && objXml.Dest.enderDest != null) ? objXml.Dest.enderDest.cMun : 0,
                                        CountryBacenCode = (objXml.Dest != null && objXml.Dest.enderDest != null) ? objXml.Dest.enderDest.cPais : 0
                                    }
                                }
            };

            // BillingAddress is a separate object with the same values as the person's address,
            // not a shared reference. Changing one later does not change the other.
            invoice.BillingAddress = new PersonInvoiceAddress()
            {
                Address = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xLgr : null,
                Number = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.nro : null,
                Complement = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xCpl : null,
                District = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xBairro : null,
                City = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.xMun : null,
                State = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.UF : null,
                Zipcode = objXml.Dest != null && objXml.Dest.enderDest != null ? objXml.Dest.enderDest.CEP : null,
                CityIbgeCode = (objXml.Dest != null && objXml.Dest.enderDest != null) ? objXml.Dest.enderDest.cMun : 0,
                CountryBacenCode = (objXml.Dest != null && objXml.Dest.enderDest != null) ? objXml.Dest.enderDest.cPais : 0
            };

            // A delivery address object is always created. Without an entrega block, its fields
            // stay null and the city code stays 0.
            invoice.DeliveryAddress = new PersonInvoiceAddress()
            {
                Address = objXml.Entrega != null ? objXml.Entrega.xLgr : null,
                Number = objXml.Entrega != null ? objXml.Entrega.nro : null,
                Complement = objXml.Entrega != null ? objXml.Entrega.xCpl : null,
                District = objXml.Entrega != null ? objXml.Entrega.xBairro : null,
                City = objXml.Entrega != null ? objXml.Entrega.xMun : null,
                State = objXml.Entrega != null ? objXml.Entrega.UF : null,
                CityIbgeCode = (objXml.Entrega != null) ? objXml.Entrega.cMun : 0
            };

            // When there is a delivery block, the value is set again, and this time an empty CNPJ
            // also falls back to the CPF. That overrides the null-only choice made above for that
            // case.
            if (objXml.Entrega != null)
            {
                // This branch runs after DeliveryAddress is built, so only DeliveryCnpjCpf changes
                // here. For example, an entrega with CNPJ "" and CPF "123" gives "123", where the
                // earlier null-only choice would have kept "".
                invoice.DeliveryCnpjCpf = objXml.Entrega.CNPJ;
                if (string.IsNullOrEmpty(invoice.DeliveryCnpjCpf))
                {
                    invoice.DeliveryCnpjCpf = objXml.Entrega.CPF;
                }
            }

            // A carrier object is always attached, even without a transp block. In that case every
            // text field is null and the quantities and weights are 0. The carrier's CNPJ is
            // preferred over its CPF whenever it is not null. ShippingTypeID is not set here; it
            // is filled near the end from modFrete.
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
                CnpjCpf = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.CNPJ != null ? objXml.Transp.transporta.CNPJ : objXml.Transp.transporta.CPF : null,
                Name = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.xNome : null,
                Ie = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.IE : null,
                Address = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.xEnder : null,
                City = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.xMun : null,
                State = objXml.Transp != null && objXml.Transp.transporta != null ? objXml.Transp.transporta.UF : null,
                VehicleState = objXml.Transp != null && objXml.Transp.veicTransp != null ? objXml.Transp.veicTransp.UF : null
            };


            // The company always comes from configuration record 1, whatever the emitter in the
            // XML says; the emitter's address is kept separately below.
            CompanyConfiguration companyinvoice = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            // This assigns the configuration object itself, so the invoice refers to that
            // configuration record and not to a company built from the emit block.
            invoice.Company = companyinvoice;

            // StateIbgeCode is taken from ide.cUF, not from the emitter address block.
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
                StateIbgeCode = objXml.Ide.cUF
            };


            // The import always attaches the nature whose Code is "IMP". That nature must exist,
            // because its ID is read on the next step without a null check.
            List<TransactionNature> TransactionNatures = new TransactionNatureBusiness(installAttributes, logger).List();
            invoice.TransactionNature = new TransactionNature();

            // If more than one nature has the Code "IMP", the first one in the order List returns
            // is used.
            invoice.TransactionNature = TransactionNatures.FirstOrDefault(x => x.Code == "IMP");

            // This ID is the only value taken from the List result; it is passed to Get on the
            // next step.
            invoice.TransactionNatureID = invoice.TransactionNature.TransactionNatureID;

            // The nature is loaded again by ID because only this Get result is used for CfopList
            // below; the entry returned by List is used only for its ID.
            invoice.TransactionNature = new TransactionNatureBusiness(installAttributes, logger).Get(invoice.TransactionNatureID);

            // The operation code is found by comparing CFOP codes with the first product's CFOP.
            // If the nature has no matching CFOP, the matching tax CFOP is linked to it and saved.
            // Importing can therefore write a new TransactionNatureCfop row as a side effect.
            var objPartCfop = invoice.TransactionNature.CfopList.FirstOrDefault(x => x.Cfop?.Code == objXml.Prod[0].CFOP);
            // The match compares only against the first product's CFOP. Items with other CFOP
            // codes do not affect which link is chosen, although each item still keeps its own
            // TaxCfopCode.
            if (objPartCfop == null)
            {
                // The whole CFOP list is loaded and then filtered in memory by exact code text. If
                // several rows share the code, the first one returned is linked.
                var objCfop = new TaxCfopBusiness(installAttributes, logger).List(null, null, null, false).FirstOrDefault(cfop => cfop.Code == objXml.Prod[0].CFOP);
                // When the XML's CFOP is not in the CFOP table, no link is created and objPartCfop
                // stays null.
                if (objCfop != null)
                {
                    // The new link is added as a non-main CFOP, so any main CFOP already set on
                    // the nature stays main. The link belongs to the current client through
                    // InstallID.
                    var transactionNatureCfop = new TransactionNatureCfop()
                    {
                        TaxCfopID = objCfop.TaxCfopID,
                        TransactionNatureID = invoice.TransactionNature.TransactionNatureID,
                        TransactionNatureName = invoice.TransactionNature.Name,
                        IsMain = false,
                        InstallID = installAttributes.ClientId
                    };
                    // The ID returned by CfopAdd is stored on the new link so that objPartCfop
                    // looks the same as a link read from CfopList.
                    transactionNatureCfop.TransactionNatureCfopID = new TransactionNatureDataAccess(installAttributes, logger).CfopAdd(transactionNatureCfop);
                    // From this point the freshly saved link stands in for one read from CfopList;
                    // only its TaxCfopID is used below.
                    objPartCfop = transactionNatureCfop;
                }
            }

            // Requires a CFOP link, either found or just created. When neither the nature nor the
            // CFOP table has the code, objPartCfop is still null at this point.
            invoice.DefaultCfopID = objPartCfop.TaxCfopID;
            // Items are numbered from Prod, not from det, so any positional pairing with det and
            // imposto must hold for every index below.
            invoice.Items = new List<InvoiceItem>();

            // The loop bound is the number of prod elements. det[i] and imposto[i] are read with
            // the same index, so each of those lists must have at least as many entries as Prod.
            for (int i = 0; i < objXml.Prod.Count; i++)
            {
                var item = objXml.Prod[i];

                // Code keeps the unit text from the XML exactly, so unit codes that map to the
                // same ID remain distinguishable by Code.
                ItemUnit unit = new ItemUnit() { Code = item.uCom };

                // Known commercial units get fixed unit IDs and names. Any other code, and a
                // missing one, falls back to unit 1 "Unidade", while the original code is still
                // kept in unit.Code.
                switch (item.uCom)
                {
                    // String switch cases are compared case-sensitively, so "un" or "Un" does not
                    // match here and goes to the default branch, which gives the same ID and name
                    // as "UN".
                    case "UN":
                        unit.ItemUnitID = 1;
                        unit.Name = "Unidade";
                        break;
                    case "CX":
                        unit.ItemUnitID = 2;
                        unit.Name = "Caixa";
                        break;
                    case "FD":
                        unit.ItemUnitID = 3;
                        unit.Name = "Fardo";
                        break;
                    case "KG":
                        unit.ItemUnitID = 4;
                        unit.Name = "Kilograma";
                        break;
                    case "HF":
                        unit.ItemUnitID = 5;
                        unit.Name = "Hora/Funcionário";
                        break;
                    // For example, uCom "LT" is stored with Code "LT", ItemUnitID 1 and Name
                    // "Unidade".
                    default:
                        unit.ItemUnitID = 1;
                        unit.Name = "Unidade";
                        break;
                }

                // BarCode falls back to cProd only when cEAN is the empty string. A missing cEAN,
                // which is null, is not equal to "" and is kept as null. IsService compares
                // against NFSe, while InvoiceModel above is only ever NF-e or NFC-e, so it is
                // false for every item here. nItemImported keeps the det attribute, whereas
                // InvoiceItemSequencial is i + 1, so the third product gets 3 even if its nItem is
                // 7.
                var invoiceItem = new InvoiceItem()
                {
                    Name = item.xProd,
                    GTIN = item.cEAN,
                    NcmCode = item.NCM,
                    CestCode = item.CEST,
                    BenefitCode = item.BenefitCode,
                    NcmExCode = item.EXTIPI,
                    TaxCfopCode = item.CFOP,
                    Item = new Item()
                    {
                        Name = item.xProd,
                        BarCode = item.cEAN != "" ? item.cEAN : item.cProd,
                        IsService = invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe,
                        InternalCode = item.cProd,
                        nItemImported = objXml.det[i].nItem,
                        ItemUnit = unit,
                        ItemUnitID = unit.ItemUnitID
                    },
                    ItemUnitID = unit.ItemUnitID,
                    ItemUnit = unit,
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

                // Prod and imposto are gathered separately, each in document order from the det
                // elements, so index i refers to the same det in both. The pairing only holds
                // while every det has exactly one prod and one imposto; if either list is filtered
                // or reordered, taxes are attached to the wrong product.
                var tax = objXml.imposto[i];
                // Every item gets a tax list, so an item with no recognised tax groups has an
                // empty list rather than null.
                invoiceItem.InvoiceItemTaxList = new List<InvoiceItemTax>();

                // ICMS is null only when the imposto has no ICMS element. When present, its fields
                // come from the first descendant whose name starts with "ICMS", which is the CST-
                // or CSOSN-specific group inside it.
                if (tax.ICMS != null)
                {
                    // The ICMS origin digit is stored on the item itself, apart from the ICMS tax
                    // entry.
                    invoiceItem.CstDigit = tax.ICMS.orig;
                    // The XML base-mode codes start at 0 while these IDs are shifted by one. For
                    // example, modBC 3 becomes IcmsTaxModeID 4 and modBCST 4 becomes
                    // IcmsSTTaxModeID 5. A missing modBCST gives whatever the reader returns for a
                    // missing node, plus one. BasisDestinationCalculation repeats the ICMS base
                    // vBC.
                    var icms = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)TaxTribute.ICMS,
                        Cst = tax.ICMS.CST,
                        Name = "ICMS",
                        IcmsTaxModeID = tax.ICMS.modBC + 1,
                        Bc = tax.ICMS.vBC,
                        Aliq = tax.ICMS.pICMS,
                        Tax = tax.ICMS.vICMS,
                        FcpAliquote = tax.ICMS.pFCP,
                        Fcp = tax.ICMS.vFCP,
                        IcmsSTTaxModeID = tax.ICMS.modBCST + 1,
                        AliquotModality = tax.ICMS.pMVAST,
                        ReductionPercentual = tax.ICMS.pRedBCST,
                        BcST = tax.ICMS.vBCST,
                        AliquoteSubstitution = tax.ICMS.pICMSST,
                        SubstituteTax = tax.ICMS.vICMSST,
                        TaxExemptionValue = tax.ICMS.vICMSDeson,
                        ExemptionCode = tax.ICMS.motDesICMS,
                        DeferralAliquote = tax.ICMS.pDif,
                        DeferralValue = tax.ICMS.vICMSDif,

                        AliqCred = tax.ICMS.pCredSN,
                        IcmsCred = tax.ICMS.vCredICMSSN,

                        BasisDestinationCalculation = tax.ICMS.vBC
                    };



                    // ICMS is always added first when present, so the order of entries in the list
                    // is ICMS, IPI, II, PIS, COFINS, skipping any group that is absent.
                    invoiceItem.InvoiceItemTaxList.Add(icms);
                }

                // IPI is found as an element named IPI whose parent is neither IPITrib nor IPINT.
                // cEnq is read from that element's parent, not from IPI itself.
                if (tax.IPI != null)
                {
                    // IPITrib and IPINT are checked independently, so a document containing both
                    // produces two IPI entries for one item.
                    if (tax.IPI.IPITrib != null)
                    {
                        // A taxed IPI keeps its CST, base, rate and value, and no other field.
                        var ipi = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)TaxTribute.IPI,
                            Name = "IPI",
                            Cst = tax.IPI.IPITrib.CST,
                            Bc = tax.IPI.IPITrib.vBC,
                            Aliq = tax.IPI.IPITrib.pIPI,
                            Tax = tax.IPI.IPITrib.vIPI
                        };

                        invoiceItem.InvoiceItemTaxList.Add(ipi);
                    }


                    // IPINT is the non-taxed form, so only its CST is recorded; the entry's base,
                    // rate and value stay at their defaults.
                    if (tax.IPI.IPINT != null)
                    {
                        var ipi = new InvoiceItemTax()
                        {
                            TaxTributeID = (int)TaxTribute.IPI,
                            Name = "IPI",
                            Cst = tax.IPI.IPINT.CST
                        };

                        invoiceItem.InvoiceItemTaxList.Add(ipi);
                    }
                }
                if (tax.II != null)
                {
                    // Only the II base is kept; the duty value, customs expenses and IOF that were
                    // read are not copied to the entry.
                    var ii = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)TaxTribute.II,
                        Bc = tax.II.vBC,
                        Name = "II",
                        BasisDestinationCalculation = tax.II.vBC
                    };

                    // An imported item with II present therefore gets an II entry whose Tax is
                    // left at its default.
                    invoiceItem.InvoiceItemTaxList.Add(ii);
                }
                // PIS reads from the first descendant whose name starts with "PIS", that is the
                // specific group such as the rate-based one inside PIS. A group without vBC or
                // pPIS, as with quantity-based PIS, still gets an entry.
                if (tax.PIS != null)
                {
                    // The PIS base is stored both as Bc and as BasisDestinationCalculation.
                    var pis = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)TaxTribute.PIS,
                        Bc = tax.PIS.vBC,
                        Cst = tax.PIS.CST,
                        Name = "PIS",
                        Aliq = tax.PIS.pPIS,
                        Tax = tax.PIS.vPIS,
                        BasisDestinationCalculation = tax.PIS.vBC
                    };

                    invoiceItem.InvoiceItemTaxList.Add(pis);
                }
                // COFINS follows the same pattern as PIS: its values come from the first
                // descendant whose name starts with "COFINS".
                if (tax.COFINS != null)
                {
                    var cofins = new InvoiceItemTax()
                    {
                        TaxTributeID = (int)TaxTribute.COFINS,
                        Bc = tax.COFINS.vBC,
                        Cst = tax.COFINS.CST,
                        Name = "COFINS",
                        Aliq = tax.COFINS.pCOFINS,
                        Tax = tax.COFINS.vCOFINS,
                        BasisDestinationCalculation = tax.COFINS.vBC
                    };

                    invoiceItem.InvoiceItemTaxList.Add(cofins);
                }

                // The item is added after all of its taxes, so the order of Items matches the
                // order of prod elements in the XML.
                invoice.Items.Add(invoiceItem);
            }

            // Payments come only from detPag. An NF-e without a pag block ends up with an empty
            // list, not null.
            invoice.Payments = new List<InvoicePayment>();

            // This is fetched once and shared by all payments, so it must exist before any detPag
            // is processed; it is dereferenced even for the first payment.
            var objTypePayment = new PaymentTypeBusiness(installAttributes, logger).Get((int)PaymentTypeEnum.NoPayment);

            // detPag entries are handled in document order. Each produces one payment, or two for
            // the NFC-e change case below.
            foreach (var p in objXml.detPag)
            {
                // The payment value is vPag as read; the payment method code tPag plays no part in
                // the amount.
                var payment = new InvoicePayment();
                payment.Value = p.vPag;

                // For NFC-e only, with change (vTroco > 0) the first detPag line keeps its vPag and
                // is followed by a second entry worth minus the change. For example, vPag 50 with
                // vTroco 5 is stored as 50 and -5. For NF-e the change is ignored and vPag is
                // kept.
                if (p.vTroco > 0 && invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe && p == objXml.detPag[0])
                {
                    // The first entry has to be typed and added here, because the payment variable
                    // is replaced by the change entry on the next lines.
                    payment.PaymentTypeID = objTypePayment.PaymentTypeID;
                    invoice.Payments.Add(payment);
                    payment = new InvoicePayment();
                    // The change becomes a negative payment so that the stored entries add up to
                    // what was actually kept. For example, 50 plus -5 gives 45.
                    payment.Value = p.vTroco * -1;
                }

                // Every payment gets the same NoPayment type, looked up once before the loop; the
                // tPag and card brand read from the XML are not used here.
                payment.PaymentTypeID = objTypePayment.PaymentTypeID;
                // This adds either the plain payment or, in the change case, the negative change
                // entry that was just created.
                invoice.Payments.Add(payment);

            }

            // Duplicates come from cobr/dup in document order. No dup elements leave an empty
            // list.
            invoice.Duplicates = new List<InvoiceDuplicate>();
            for (int i = 0; i < objXml.Dup.Count(); i++)
            {
                var duplicate = objXml.Dup[i];

                // The description is nNF padded to at least five digits, a hyphen and the 1-based
                // position. For example, nNF 123 gives "00123-1", "00123-2", and nNF 1234567 stays
                // unpadded as "1234567-1". A missing dVenc becomes the default DateTime, and vDup
                // is stored as read.
                var invoiceDuplicate = new RalsaZo.Models.Fiscal.InvoiceDuplicate()
                {
                    ExpireDate = duplicate.dVenc.GetValueOrDefault(),
                    Value = duplicate.vDup,
                    Description = objXml.Ide.nNF.ToString().PadLeft(5, '0') + "-" + (i + 1),
                };
                // The invoice number from the XML is what numbers the duplicates; nDup, which was
                // also read, is not used.
                invoice.Duplicates.Add(invoiceDuplicate);
            }

            if (objXml.infProt != null)
            {
                // Each import yields exactly one control record. Its receipt and response come
                // from the protocol, and ApplicationID is fixed at 1.
                invoice.InvoiceControl = new List<InvoiceControl>()
                {
                    new InvoiceControl()
                    {
                        // The receipt time from the protocol becomes the control's issue date.
                        // cStat 100 gives status 61 and any other code, for example 110, gives 58,
                        // while the raw cStat is kept as LastResponseCode.
                        IssueDate = objXml.infProt.dhRecbto,
                        SendStatusID = objXml.infProt.cStat == 100 ? 61 : 58,
                        Xml = "<protNFe" + partProtocol[1] + "</protNFe>",
                        Receipt = objXml.infProt.nProt,
                        LastResponse = objXml.infProt.xMotivo,
                        LastResponseCode = objXml.infProt.cStat,
                        ApplicationID = 1
                    }
                };
            }
            else
            {
                // With no protocol in the XML, the invoice is still recorded with send status 61
                // and response code 100, the same values as an authorized one. The issue date here
                // is the current time, not a receipt time.
                invoice.InvoiceControl = new List<InvoiceControl>()
                {
                    new InvoiceControl()
                    {
                        // This record carries no Xml value, unlike the protocol branch, so
                        // ProtocolXml and InvoiceControl.Xml both stay empty for such an invoice.
                        IssueDate = installAttributes.GetNow(),
                        SendStatusID = 61,
                        Receipt = "135210004651940",
                        LastResponse = "Autorizado uso do documento fiscal",
                        LastResponseCode = 100,
                        ApplicationID = 1
                    }
                };
            }


            // Without a transp block the carrier object built earlier keeps ShippingTypeID at its
            // default.
            if (objXml.Transp != null)
            {
                // modFrete is parsed with int.Parse, so a transp block without a numeric modFrete
                // throws here. Codes other than 0 to 4 and 9 leave ShippingTypeID unchanged.
                switch (int.Parse(objXml.Transp.modFrete))
                {
                    // The XML freight codes map one to one onto the shipping enum: 0 issuer, 1
                    // recipient, 2 third party, 3 the sender's own transport, 4 the recipient's
                    // own transport, 9 no transport.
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
                }
            }

            // This is the same key already computed as objXml.Danfe.
            invoice.Danfe = getInvoiceKey(xDocument);
            // Xml keeps the text exactly as passed in, not a re-serialised copy of the parsed
            // document, so signatures and formatting are preserved.
            invoice.Xml = xml;

            // A missing infAdic, or an infAdic without infCpl, leaves AdditionalInformation null.
            invoice.AdditionalInformation = objXml.infAdic != null ? objXml.infAdic.infCpl : null;

            // Every invoice built here is flagged as imported, whatever its origin value.
            invoice.IsImported = true;

            // Contingency data is copied only when a justification text is present; dhCont alone
            // is ignored.
            if (!string.IsNullOrEmpty(objXml.Ide.xJust))
            {
                // Date and reason are set together only when xJust has text. Otherwise both keep
                // their defaults, even if dhCont exists in the XML.
                invoice.ContingencyDate = objXml.Ide.dhCont;
                invoice.ContingencyReason = objXml.Ide.xJust;
            }

            // Imported invoices always get the portrait DANFE layout, whatever tpImp was in the
            // XML.
            invoice.PrintOrientationID = (int)PrintOrientationEnum.Retrato;

            // The returned invoice has no InvoiceID; this method assigns none.
            return invoice;
        }
    }
}
