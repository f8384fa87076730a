/*
 * Builds the XML text for an electronic fiscal coupon (CFe) sale and for its cancellation from a
 * RequestInvoice. The send path writes its sections in a fixed order: ide, emit, dest, an optional
 * entrega, one det per item, total, pgto and infAdic. It throws FiscalValidationException as soon
 * as a required value is missing or a tax code is not one it handles. In homologation the
 * constructor values supply the identifiers; in production they come from the request and fixed
 * literals. Both builders share the same signature and cashier-number rules, and both return the
 * text with pipe characters and diacritics removed.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    /// <summary>
    /// Keeps no state beyond the four constructor values, so one instance can build documents for
    /// any number of requests.
    /// </summary>
    public class Sat
    {
        /// <summary>
        /// Sent as the emit CNPJ only in homologation; production uses the request's company CNPJ.
        /// </summary>
        public string IssuerCNPJ { get; set; }

        /// <summary>
        /// Sent as the emit IE only in homologation; production uses the company IE from the
        /// request.
        /// </summary>
        public string IssuerIE { get; set; }

        /// <summary>
        /// Used as the ide CNPJ by GenerateSendXml in homologation only; GenerateCancelXml reads
        /// the request's own field instead.
        /// </summary>
        public string SoftwareHouseCNPJ { get; set; }

        /// <summary>
        /// Written into the versaoDadosEnt attribute and also parsed as an invariant-culture number
        /// to decide where an item's CEST goes.
        /// </summary>
        public string LayoutVersion { get; set; }

        public Sat(string issuerCNPJ, string issuerIE, string softwareHouseCNPJ, string layoutVersion)
        {
            IssuerCNPJ = issuerCNPJ;
            IssuerIE = issuerIE;
            SoftwareHouseCNPJ = softwareHouseCNPJ;
            LayoutVersion = layoutVersion;
        }

        /// <summary>
        /// Returns the serialized sale document. A missing signature, IE, ICMS, PIS, COFINS or
        /// CEST, or an unhandled tax code, aborts the whole build with no partial output.
        /// </summary>
        public string GenerateSendXml(RequestInvoice request)
        {
            XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
            XElement cFe = new XElement("CFe");
            XElement infCFe = new XElement("infCFe", new XAttribute("versaoDadosEnt", this.LayoutVersion));

            // ide - Dados de Identificação
            XElement ide = new XElement("ide");

            // Homologation uses the configured software-house CNPJ; any other environment always
            // sends the fixed literal.
            if (request.invoice.Environment == EnumEnvironment.Homologation)
            {
                ide.Add(new XElement("CNPJ", this.SoftwareHouseCNPJ));
            }
            else
            {
                ide.Add(new XElement("CNPJ", "13998916000124"));
            }

            if (request.invoice.Environment == EnumEnvironment.Homologation)
            {
                // Homologation always sends a fixed signature text, so the request's signature is
                // checked only outside homologation.
                ide.Add(new XElement("signAC", "SGR-SAT SISTEMA DE GESTAO E RETAGUARDA DO SAT"));
            }
            else
            {
                if (String.IsNullOrEmpty(request.satSignature))
                {
                    throw new FiscalValidationException("Assinatura do SAT não foi configurada corretamente.");
                }

                // A signature longer than 344 characters goes through ParserTools.FromBase64
                // before being sent; one of 344 characters or fewer is sent unchanged.
                if (request.satSignature.Length > 344)
                {
                    ide.Add(new XElement("signAC", ParserTools.FromBase64(request.satSignature)));
                }
                else
                {
                    ide.Add(new XElement("signAC", request.satSignature));
                }
            }

            // The cashier number is formatted to a length of three by NumericTools.FormatLength.
            ide.Add(new XElement("numeroCaixa", NumericTools.FormatLength(request.satCashierNumber, 3)));
            infCFe.Add(ide);

            // emit - Dados do emitente.
            XElement emit = new XElement("emit");
            if (request.invoice.Environment == EnumEnvironment.Homologation)
            {
                // The CNPJ passes through FixCnpjCpf in both environments.
                emit.Add(new XElement("CNPJ", DocumentValidation.FixCnpjCpf(IssuerCNPJ)));
            }
            else
            {
                emit.Add(new XElement("CNPJ", DocumentValidation.FixCnpjCpf(request.invoice.Company.Cnpj)));
            }
            
            if (request.invoice.Environment == EnumEnvironment.Homologation)
            {
                emit.Add(new XElement("IE", IssuerIE));
            }
            else
            {
                if (String.IsNullOrEmpty(request.invoice.Company.Ie))
                {
                    throw new FiscalValidationException("IE do emitente não informada.");
                }

                // The IE is cut to at most 12 characters.
                emit.Add(new XElement("IE", request.invoice.Company.Ie.FormatMaxLength(12)));
            }
             
            // The ISSQN apportionment flag is always "N".
            emit.Add(new XElement("indRatISSQN", "N"));
            infCFe.Add(emit);

            // dest - Dados do Destinatário
            XElement dest = new XElement("dest");
            // The dest element is always added. It stays empty when the buyer has neither CPF nor
            // CNPJ, and then no xNome is written.
            if (!String.IsNullOrEmpty(request.invoice.PersonInvoice.Cpf) || !String.IsNullOrEmpty(request.invoice.PersonInvoice.Cnpj))
            {
                // When both are filled, the CPF wins and the CNPJ is ignored.
                if (!String.IsNullOrEmpty(request.invoice.PersonInvoice.Cpf))
                {
                    dest.Add(new XElement("CPF", DocumentValidation.FixCnpjCpf(request.invoice.PersonInvoice.Cpf)));
                }
                else if (!String.IsNullOrEmpty(request.invoice.PersonInvoice.Cnpj))
                {
                    var cnpj = DocumentValidation.FixCnpjCpf(request.invoice.PersonInvoice.Cnpj);
                    // The number is left-padded with zeros to 14 digits: a 12-digit "123456000199"
                    // becomes "00000000000000123456000199", and the last 14 characters are
                    // "00123456000199".
                    cnpj = "00000000000000" + cnpj;
                    cnpj = cnpj.Substring(cnpj.Length - 14);
                    dest.Add(new XElement("CNPJ", cnpj));
                }

                // Special characters are stripped except "+" and "&", and the name is capped at 60
                // characters.
                dest.Add(new XElement("xNome", request.invoice.PersonInvoice.OfficialName.RemoveSpecialCharacters(false, true, false, false, "+&").FormatMaxLength(60, true)));
            }
            infCFe.Add(dest);

            // entrega - Identificação do local de entrega
            if(request.invoice?.PersonInvoice?.PersonInvoiceAddressList?.FirstOrDefault() != null)
            {
                var entrega = new XElement("entrega");

                // Only the first address of the list is used for delivery, even when there are
                // several.
                entrega.Add(new XElement("xLgr", request.invoice.PersonInvoice.PersonInvoiceAddressList[0].Address.FormatMaxLength(60, true)));
                // A missing street number becomes "SN"; any other value is capped at 60
                // characters.
                entrega.Add(new XElement("nro", !String.IsNullOrEmpty(request.invoice.PersonInvoice.PersonInvoiceAddressList[0].Number) ? request.invoice.PersonInvoice.PersonInvoiceAddressList[0].Number.FormatMaxLength(60, true) : "SN"));

                // xCpl is written only when a complement exists, so an empty complement produces
                // no element.
                if (!string.IsNullOrEmpty(request.invoice.PersonInvoice.PersonInvoiceAddressList[0].Complement))
                {
                    entrega.Add(new XElement("xCpl", request.invoice.PersonInvoice.PersonInvoiceAddressList[0].Complement.FormatMaxLength(60, true)));
                }

                entrega.Add(new XElement("xBairro", request.invoice.PersonInvoice.PersonInvoiceAddressList[0].District.FormatMaxLength(60, true)));
                entrega.Add(new XElement("xMun", request.invoice.PersonInvoice.PersonInvoiceAddressList[0].City.FormatMaxLength(60, true)));
                // The state is upper-cased before it is cut to two characters, e.g. "sp" becomes
                // "SP".
                entrega.Add(new XElement("UF", request.invoice.PersonInvoice.PersonInvoiceAddressList[0].State.ToUpper().FormatMaxLength(2, true)));

                infCFe.Add(entrega);
            }
            
            // det - Notas por item
            for (int i = 0; i < request.invoice.Items.Count; i++)
            {
                // nItem is 1-based: the first list entry is written as nItem="1".
                var det = new XElement("det", new XAttribute("nItem", i + 1));

                var item = request.invoice.Items[i];

                // prod - Dados do Produto/Serviço
                var prod = new XElement("prod");
                // The barcode is preferred; the balance code is used only when the barcode is null
                // or empty.
                prod.Add(new XElement("cProd", !string.IsNullOrEmpty(item.Item.BarCode) ? item.Item.BarCode.FormatMaxLength(60, true) : item.Item.BalanceCode.FormatMaxLength(60, true)));
                // The second Trim removes a trailing space that truncation to 120 characters can
                // expose.
                prod.Add(new XElement("xProd", item.Item.Name.RemoveSpecialCharacters(false, true, true).Trim().FormatMaxLength(120).Trim()));

                // NCM values above 99 are formatted to length 8, e.g. 84713012. Values of 99 or
                // less are formatted to length 2. Convert.ToInt64 throws on non-numeric text.
                if (Convert.ToInt64(item.NcmCode) > 99)
                {
                    prod.Add(new XElement("NCM", NumericTools.FormatLength(Convert.ToInt64(item.NcmCode), 8)));
                }
                else
                {
                    prod.Add(new XElement("NCM", NumericTools.FormatLength(Convert.ToInt64(item.NcmCode), 2)));
                }

                // Set when a substitution-CST item with a CEST cannot carry the CEST in prod, so
                // the code further down adds it as a detail note.
                bool forceAddCest = false;
                int[] cstSubstituicao = { 201, 202, 203, 900 };
                // Applies only to items that have an ICMS row with CST 201, 202, 203 or 900 and a
                // non-empty CEST. Double.Parse of LayoutVersion runs only here, so a non-numeric
                // version throws only for such items.
                if (item.InvoiceItemTaxList.Any(x => x.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.ICMS && cstSubstituicao.Contains(x.Cst.Value)) && !string.IsNullOrEmpty(item.CestCode))
                {
                    // The CEST goes into its own prod element only when the layout version, read
                    // as a dot-decimal number, is at least 0.08 and the
                    // clock is on or after 2019-01-01. Otherwise it is flagged for the detail-note
                    // path below.
                    if (Double.Parse(this.LayoutVersion, System.Globalization.CultureInfo.InvariantCulture) >= 0.08 && DateTime.Now >= new DateTime(2019, 1, 1))
                    {
                        prod.Add(new XElement("CEST", item.CestCode.RemoveSpecialCharacters()));
                    }
                    else
                    {
                        forceAddCest = true;
                    }
                }

                // The CFOP is capped at four characters.
                prod.Add(new XElement("CFOP", item.TaxCfopCode.FormatMaxLength(4)));
                // A missing unit code becomes "UN"; any other code is stripped, trimmed and cut to
                // six characters.
                prod.Add(new XElement("uCom", !string.IsNullOrEmpty(item.ItemUnit.Code) ? item.ItemUnit.Code.RemoveSpecialCharacters(false, true).Trim().FormatMaxLength(6) : "UN"));
                // The quantity carries four decimals and the unit price three, both with a dot
                // separator.
                prod.Add(new XElement("qCom", item.Amount.FormatDecimalEN(15, 4)));
                prod.Add(new XElement("vUnCom", item.Value.FormatDecimalEN(15, 3)));
                // The rounding/truncation rule is always "A".
                prod.Add(new XElement("indRegra", "A"));

                // vDesc is written only for a positive discount; zero or negative discounts are
                // omitted.
                if (item.Discount > 0)
                {
                    prod.Add(new XElement("vDesc", item.Discount.FormatDecimalEN(15)));
                }

                // A wider code set (adding 500 and 60) now requires a CEST, and every matching
                // item gets a "Cod. CEST" obsFiscoDet. An item with CST 201 therefore gets this
                // note and also either the prod CEST or the forced note below.
                cstSubstituicao = new int[] { 201, 202, 203, 500, 900, 60 };
                if (item.InvoiceItemTaxList.Any(x => x.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.ICMS && cstSubstituicao.Contains(x.Cst.Value)))
                {
                    if (string.IsNullOrEmpty(item.CestCode))
                    {
                        // The message uses the item's Description, while the other item errors use
                        // Name.
                        throw new FiscalValidationException($"Produto [{item.Item.Description}] configurado com substituição tributária, porém, não possui o código CEST preenchido.");
                    }

                    var obsCest = new XElement("obsFiscoDet", new XAttribute("xCampoDet", "Cod. CEST"));
                    obsCest.Add(new XElement("xTextoDet", item.CestCode.RemoveSpecialCharacters()));
                    prod.Add(obsCest);
                }

                // Adds a second "Cod. CEST" note built the same way as the one above.
                if (forceAddCest)
                {
                    var obsCest = new XElement("obsFiscoDet", new XAttribute("xCampoDet", "Cod. CEST"),
                                                              new XElement("xTextoDet", item.CestCode.RemoveSpecialCharacters()));
                    prod.Add(obsCest);
                }

                det.Add(prod);

                // imposto - Informações relacionadas a cobranças de imposto.
                var icmsTaxes = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID.Equals((int)Enumeration.Fiscal.EnumTaxTribute.ICMS));
                // Only the first row of each tribute is used; any further ICMS, PIS or COFINS rows
                // of the item are ignored here.
                var pisTaxes = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID.Equals((int)Enumeration.Fiscal.EnumTaxTribute.PIS));
                var cofinsTaxes = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID.Equals((int)Enumeration.Fiscal.EnumTaxTribute.COFINS));

                var imposto = new XElement("imposto");
                // The per-item approximate tax is the item's TotalTax with a dot decimal
                // separator.
                imposto.Add(new XElement("vItem12741", item.TotalTax.FormatDecimalEN(15)));

                if (icmsTaxes != null)
                {
                    var element = new XElement("ICMS");
                    // The ICMS CST chooses the group. 0, 20 and 90 give ICMS00 with a rate; 40,
                    // 41, 50 and 60 give ICMS40. Codes 102, 300, 400 and 500 give ICMSSN102 and
                    // 900 gives ICMSSN900, both with a three-digit CSOSN.
                    switch (icmsTaxes.Cst)
                    {
                        case 0:     // Tributada
                        case 20:    // Tributada com redução na BC
                        case 90:    // Outras
                            var icms00 = new XElement("ICMS00");
                            icms00.Add(new XElement("Orig", item.CstDigit.ToString()));
                            icms00.Add(new XElement("CST", NumericTools.FormatLength(icmsTaxes.Cst.Value, 2)));
                            // A null rate is written as zero.
                            icms00.Add(new XElement("pICMS", icmsTaxes.Aliq.GetValueOrDefault().FormatDecimalEN(5, 2)));
                            element.Add(icms00);
                            break;
                        case 40:    // Isenta
                        case 41:    // Não Tributada
                        case 50:    // Suspensão
                        case 60:
                            var icms40 = new XElement("ICMS40");
                            icms40.Add(new XElement("Orig", item.CstDigit.ToString()));
                            icms40.Add(new XElement("CST", NumericTools.FormatLength(icmsTaxes.Cst.Value, 2)));
                            element.Add(icms40);
                            break;
                        case 102:   // Tributada pela alíquota básica, sem permissão de crédito
                        case 300:   // Imune
                        case 400:   // Não tributada
                        case 500:   // Substituição tributária
                            var icmssn102 = new XElement("ICMSSN102");
                            icmssn102.Add(new XElement("Orig", item.CstDigit.ToString()));
                            icmssn102.Add(new XElement("CSOSN", NumericTools.FormatLength(icmsTaxes.Cst.Value, 3)));
                            element.Add(icmssn102);
                            break;                        
                        case 900:   // Outros
                            var icmssn900 = new XElement("ICMSSN900");
                            icmssn900.Add(new XElement("Orig", item.CstDigit.ToString()));
                            icmssn900.Add(new XElement("CSOSN", NumericTools.FormatLength(icmsTaxes.Cst.Value, 3)));
                            icmssn900.Add(new XElement("pICMS", icmsTaxes.Aliq.GetValueOrDefault().FormatDecimalEN(5, 2)));
                            element.Add(icmssn900);
                            break;
                        // A null CST also lands here, since it matches no case.
                        default:
                            throw new FiscalValidationException($"Item possui configuração de ICMS inválida. id:{item.ItemID} | nome:{item.Item.Name} | cst:{icmsTaxes.Cst}");
                    }

                    imposto.Add(element);
                }
                else
                {
                    // Every item must carry an ICMS row; the first item without one stops the
                    // build.
                    throw new FiscalValidationException($"Item não possui ICMS. id:{item.ItemID} | nome:{item.Item.Name}");
                }

                if (pisTaxes == null) { throw new FiscalValidationException("Nota não possui PIS!"); }
                var pis = new XElement("PIS");
                // PIS CST 1 and 2 use base and rate, 3 and 99 use quantity and per-unit value, 4
                // and 6–9 use only the CST, and 49 uses PISSN. Any other value throws.
                switch (pisTaxes.Cst)
                {
                    case 1:
                    case 2:
                        var pisAliq = new XElement("PISAliq");
                        pisAliq.Add(new XElement("CST", NumericTools.FormatLength(pisTaxes.Cst.Value, 2)));
                        pisAliq.Add(new XElement("vBC", pisTaxes.Bc.GetValueOrDefault().FormatDecimalEN(15, 2)));
                        // The stored percentage is divided by 100, so 1.65 becomes 0.0165 with
                        // four decimals. A null rate gives 0.
                        pisAliq.Add(new XElement("pPIS", (pisTaxes.Aliq / 100).GetValueOrDefault().FormatDecimalEN(5, 4)));
                        pis.Add(pisAliq);
                        break;
                    case 3:
                        var pisQtde = new XElement("PISQtde");
                        pisQtde.Add(new XElement("CST", NumericTools.FormatLength(pisTaxes.Cst.Value, 2)));
                        pisQtde.Add(new XElement("qBCProd", pisTaxes.Bc.GetValueOrDefault().FormatDecimalEN(16, 4)));
                        // The per-unit value comes from Tax, not Aliq.
                        pisQtde.Add(new XElement("vAliqProd", pisTaxes.Tax.GetValueOrDefault().FormatDecimalEN(15, 4)));
                        pis.Add(pisQtde);
                        break;
                    case 4:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        pis.Add(new XElement("PISNT", new XElement("CST", NumericTools.FormatLength(pisTaxes.Cst.Value, 2))));
                        break;
                    case 49:
                        pis.Add(new XElement("PISSN", new XElement("CST", NumericTools.FormatLength(pisTaxes.Cst.Value, 2))));
                        break;
                    case 99:
                        var pisOutr = new XElement("PISOutr");
                        pisOutr.Add(new XElement("CST", NumericTools.FormatLength(pisTaxes.Cst.Value, 2)));
                        pisOutr.Add(new XElement("qBCProd", pisTaxes.Bc.GetValueOrDefault().FormatDecimalEN(16, 4)));
                        pisOutr.Add(new XElement("vAliqProd", pisTaxes.Tax.GetValueOrDefault().FormatDecimalEN(15, 4)));
                        pis.Add(pisOutr);
                        break;
                    default:
                        throw new FiscalValidationException($"Item possui configuração de PIS inválida. id:{item.ItemID} | nome:{item.Item.Name} | cst:{pisTaxes.Cst}");
                }
                imposto.Add(pis);

                // The COFINS rules mirror PIS, case for case.
                if (cofinsTaxes == null) { throw new FiscalValidationException("Nota fiscal não possui COFINS"); }
                var cofins = new XElement("COFINS");
                switch (cofinsTaxes.Cst)
                {
                    case 1:
                    case 2:
                        var cofinsAliq = new XElement("COFINSAliq");
                        cofinsAliq.Add(new XElement("CST", NumericTools.FormatLength(cofinsTaxes.Cst.Value, 2)));
                        cofinsAliq.Add(new XElement("vBC", cofinsTaxes.Bc.GetValueOrDefault().FormatDecimalEN(15, 2)));
                        // For example, 7.6 is written as 0.0760.
                        cofinsAliq.Add(new XElement("pCOFINS", (cofinsTaxes.Aliq / 100).GetValueOrDefault().FormatDecimalEN(15, 4)));
                        cofins.Add(cofinsAliq);
                        break;
                    case 3:
                        var cofinsQtde = new XElement("COFINSQtde");
                        cofinsQtde.Add(new XElement("CST", NumericTools.FormatLength(cofinsTaxes.Cst.Value, 2)));
                        cofinsQtde.Add(new XElement("qBCProd", cofinsTaxes.Bc.GetValueOrDefault().FormatDecimalEN(15, 4)));
                        // In this case vAliqProd is taken from Aliq, while case 99 below takes it
                        // from Tax.
                        cofinsQtde.Add(new XElement("vAliqProd", cofinsTaxes.Aliq.GetValueOrDefault().FormatDecimalEN(15, 4)));
                        cofins.Add(cofinsQtde);
                        break;
                    case 4:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        cofins.Add(new XElement("COFINSNT", new XElement("CST", NumericTools.FormatLength(cofinsTaxes.Cst.Value, 2))));
                        break;
                    case 49:
                        cofins.Add(new XElement("COFINSSN", new XElement("CST", NumericTools.FormatLength(cofinsTaxes.Cst.Value, 2))));
                        break;
                    case 99:
                        var cofinsOutr = new XElement("COFINSOutr");
                        cofinsOutr.Add(new XElement("CST", NumericTools.FormatLength(cofinsTaxes.Cst.Value, 2)));
                        cofinsOutr.Add(new XElement("qBCProd", cofinsTaxes.Bc.GetValueOrDefault().FormatDecimalEN(16, 4)));
                        cofinsOutr.Add(new XElement("vAliqProd", cofinsTaxes.Tax.GetValueOrDefault().FormatDecimalEN(15, 4)));
                        cofins.Add(cofinsOutr);
                        break;
                    default:
                        throw new FiscalValidationException($"Item possui configuração de COFINS inválida. id:{item.ItemID} | nome:{item.Item.Name} | cst:{cofinsTaxes.Cst}");
                }
                imposto.Add(cofins);

                det.Add(imposto);
                infCFe.Add(det);
            }


            // total - Totais da Venda
            var total = new XElement("total");

            // Shipping is sent as a subtotal surcharge, and only when positive.
            if (request.invoice.Shipping > 0)
            {
                var frete = new XElement("DescAcrEntr");
                frete.Add(new XElement("vAcresSubtot", request.invoice.Shipping.FormatDecimalEN(15)));
                total.Add(frete);
            }

            // The invoice-level approximate tax is the sum of the federal, import, state and
            // municipal amounts.
            total.Add(new XElement("vCFeLei12741", (request.invoice.FederalTax + request.invoice.ImportTax + request.invoice.StateTax + request.invoice.MunicipalTax).FormatDecimalEN(15)));
            infCFe.Add(total);

            // pgto - Informações sobre o pagamento da venda
            XElement pgto = new XElement("pgto");

            // Payments of zero or less are dropped, and the rest are summed per type: two cash
            // payments of 10.00 and 5.50 become one MP of 15.50.
            foreach (var payment in request.invoice.Payments.Where(x => x.Value > 0).GroupBy(x => x.paymentType).Select(x => new { Type = x.Key, Value = x.Sum(y => y.Value) }))
            {
                var mp = new XElement("MP");
                // Types 6–9, 14–98 and above 99 are sent as "99". Any other type keeps its own
                // number left-padded to two digits, e.g. 3 becomes "03" and 12 stays "12".
                if (payment.Type > 5 && payment.Type < 10 || payment.Type > 13 && payment.Type < 99 || payment.Type > 99)
                {
                    mp.Add(new XElement("cMP", "99"));
                }
                else
                {
                    mp.Add(new XElement("cMP", payment.Type.ToString("d").PadLeft(2, '0')));
                }

                // Amounts are rounded half away from zero, so 2.345 becomes 2.35.
                mp.Add(new XElement("vMP", Math.Round(payment.Value, 2, MidpointRounding.AwayFromZero).FormatDecimalEN(13, 2)));

                pgto.Add(mp);
            }

            infCFe.Add(pgto);

            // infAdic - Informações adicionais do cupom fiscal eletrônico
            XElement infAdic = new XElement("infAdic");
            double sumCredit = 0;
            double aliq = 0;

            List<InvoiceItemTax> icmsCredit = new List<InvoiceItemTax>();

            // Gathers every ICMS row of every item, not just the first per item.
            request.invoice.Items.ForEach(x => icmsCredit.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.ICMS)));

            if (icmsCredit.Count > 0)
            {
                // The credit is the sum over all gathered rows, but the rate shown comes only from
                // the first row.
                sumCredit = icmsCredit.Sum(x => x.IcmsCred.GetValueOrDefault());
                aliq = icmsCredit.First().AliqCred.GetValueOrDefault();
            }

            // The free-text information is stripped of special characters before any notice is
            // appended.
            String additionalInformation = request.invoice.AdditionalInformation.RemoveSpecialCharacters(false, false, true, true);
            String simplesCreditInformation = "";

            // Every CRT other than 3 gets a Simples Nacional notice. The credit wording is used
            // when the summed credit is positive; otherwise the no-credit wording is used.
            if (request.invoice.CompanyCrt != 3)
            {
                if(sumCredit > 0)
                {
                    // Both numbers use the "#,##0.00" pattern under the current culture, so the
                    // separators follow that culture.
                    simplesCreditInformation = $"DOCUMENTO EMITIDO POR ME OU EPP OPTANTE PELO SIMPLES NACIONAL. PERMITE O APROVEITAMENTO DO CRÉDITO DE ICMS NO VALOR DE R$ {sumCredit.ToString("#,##0.00")} CORRESPONDENTE À ALÍQUOTA DE {aliq.ToString("#,##0.00")}% NOS TERMOS DO ART. 23 DA LC 123/2006.";
                }
                else
                {
                    simplesCreditInformation = "DOCUMENTO EMITIDO POR ME OU EPP OPTANTE PELO SIMPLES NACIONAL. NAO GERA DIREITO A CREDITO FISCAL DE ICMS, ISS E IPI.";
                }

                // The tax-total text is joined directly to the notice, with no separator.
                simplesCreditInformation += $"TOTAL DE TRIBUTOS APROXIMADOS {NumericTools.FormatDecimalEN(request.invoice.FederalTax + request.invoice.ImportTax + request.invoice.StateTax + request.invoice.MunicipalTax, 15, 2)} (conforme Lei Federal 12741/2012)";
            }

            // A space is always inserted, even when one side is empty.
            additionalInformation = additionalInformation + " " + simplesCreditInformation;

            // The text is capped at 4900 characters first, and a fixed attribution suffix is then
            // appended. The suffix is left out when SourceID is 57 or InstallID is 1129344.
            infAdic.Add(new XElement("infCpl", additionalInformation.FormatMaxLength(4900, true) + (request.invoice.Company.SourceID != 57 && request.invoice.Company.InstallID != 1129344 ? " (Emitido atraves do RalsaZo)" : "")));
            infCFe.Add(infAdic);

            cFe.Add(infCFe);
            doc.Add(cFe);
            // XDocument.ToString returns only the element tree, without the declaration. Every "|"
            // is removed before diacritics are stripped.
            return StringTools.RemoveDiacritics(doc.ToString().Replace("|", ""));
        }

        /// <summary>
        /// Builds the cancellation document, which carries only the coupon key and the ide block;
        /// emit, dest and total stay empty.
        /// </summary>
        public string GenerateCancelXml(RequestInvoice request)
        {
            XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
            XElement cFeCanc = new XElement("CFeCanc");

            // The key to cancel is "CFe" followed by the invoice's Danfe value.
            XElement infCFe = new XElement("infCFe", new XAttribute("chCanc", String.Concat("CFe", request.invoice.Danfe)));

            //identificação do AC.
            XElement ide = new XElement("ide");

            if (request.invoice.Environment == EnumEnvironment.Homologation)
            {
                // Homologation reads the software-house CNPJ from the request rather than from the
                // constructor property.
                ide.Add(new XElement("CNPJ", request.satSoftwareHouseCNPJ));
            }
            else
            {
                ide.Add(new XElement("CNPJ", "13998916000124"));
            }

            if (request.invoice.Environment == EnumEnvironment.Homologation)
            {
                ide.Add(new XElement("signAC", "SGR-SAT SISTEMA DE GESTAO E RETAGUARDA DO SAT"));
            }
            else
            {
                if (String.IsNullOrEmpty(request.satSignature))
                {
                    throw new FiscalValidationException("Assinatura do SAT não foi configurada corretamente.");
                }

                // The same 344-character rule as the send path decides whether the signature is
                // Base64-decoded.
                if (request.satSignature.Length > 344)
                {
                    ide.Add(new XElement("signAC", ParserTools.FromBase64(request.satSignature)));
                }
                else
                {
                    ide.Add(new XElement("signAC", request.satSignature));
                }
            }

            ide.Add(new XElement("numeroCaixa", NumericTools.FormatLength(request.satCashierNumber, 3)));
            infCFe.Add(ide);
            infCFe.Add(new XElement("emit"));

            XElement dest = new XElement("dest");
            infCFe.Add(dest);
            infCFe.Add(new XElement("total"));

            cFeCanc.Add(infCFe);
            doc.Add(cFeCanc);

            // Diacritics are removed here through TextTools, while the send path uses StringTools.
            return TextTools.RemoveDiacritics(doc.ToString().Replace("|", ""));
        }
    }
}
