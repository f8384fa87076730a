/*
 * Derives the fields of a SAT fiscal receipt from one Invoice held by the base class. Each derived
 * value is recomputed in a getter on every read. The capitalised properties build fiscal data:
 * issuer CNPJ and IE, the signature, the buyer and address, per-item tax groups, grouped payments
 * and legal notes. Most of these are cut to a maximum length, and several switch to configured or
 * fixed values when the invoice environment is Homologation. The lower-case properties format the
 * same invoice for a printed summary. Reading Products can rewrite stored item taxes, so later
 * reads see that change.
 */
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Utils;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    /// <summary>
    /// Only the constructor and Create touch the base class beyond the shared _invoice. Every other
    /// member reads _invoice lazily, so the invoice must be fully loaded before any property is
    /// read.
    /// </summary>
    public class AutonomousSAT : BaseAutonomous
    {
        /// <summary>
        /// Read only in Homologation, where CompanyCnpj returns it instead of the company's own
        /// CNPJ.
        /// </summary>
        public string IssuerCNPJ { get; set; }
        /// <summary>
        /// Read only in Homologation, where CompanyIe returns it instead of the company's IE.
        /// </summary>
        public string IssuerIE { get; set; }
        /// <summary>
        /// Read by SoftwareHouseCnpj only when the environment is Homologation.
        /// </summary>
        public string SoftwareHouseCNPJ { get; set; }
        /// <summary>
        /// Products parses this as a double with the invariant culture, so it must use a dot
        /// decimal such as "0.08". A null or non-numeric value throws, but only when an item
        /// reaches the CEST branch.
        /// </summary>
        public string LayoutVersion { get; set; }
        public string nameCert { get; set; }
        public string passwordCert { get; set; }
        public string userToken { get; set; }

        // Campos do SAT
        public long satCashierNumber { get; set; }
        /// <summary>
        /// Raw signature read by SatSignature, which may decode it from base64 depending on its
        /// length.
        /// </summary>
        public string satSignature { get; set; }
        public string satSerialNumber { get; set; }
        public string satActivationCode { get; set; }
        public string satBrand { get; set; }
        public string satIssuerCNPJ { get; set; }
        public string satIssuerIE { get; set; }
        public string satSoftwareHouseCNPJ { get; set; }
        public string satLayoutVersion { get; set; }

        /// <summary>
        /// Returns the configured SoftwareHouseCNPJ in Homologation and a fixed 14-digit literal in
        /// every other environment.
        /// </summary>
        public string SoftwareHouseCnpj
        {
            get
            {
                if (_invoice.Environment == EnumEnvironment.Homologation)
                    return this.SoftwareHouseCNPJ;

                return "11222333000181";
            }
        }

        /// <summary>
        /// In Homologation a fixed text is returned and the stored signature is never checked.
        /// Elsewhere an empty or null signature throws FiscalValidationException. A value longer
        /// than 344 characters goes through ParserTools.FromBase64, and a shorter one is returned
        /// as stored.
        /// </summary>
        public string SatSignature
        {
            get
            {
                if (_invoice.Environment == EnumEnvironment.Homologation)
                    return "SGR-SAT SISTEMA DE GESTAO E RETAGUARDA DO SAT";

                if (string.IsNullOrEmpty(satSignature))
                    throw new FiscalValidationException("Assinatura do SAT não foi configurada corretamente.");

                if (satSignature.Length > 344)
                    return ParserTools.FromBase64(satSignature, false);

                return satSignature;
            }
        }

        /// <summary>
        /// Passes the numeric cashier number to NumericTools.FormatLength with a width of 3.
        /// </summary>
        public string CashierNumber
        {
            get
            {
                return NumericTools.FormatLength(satCashierNumber, 3);
            }
        }

        /// <summary>
        /// Homologation returns IssuerCNPJ untouched. Otherwise the company CNPJ is cut to at most
        /// 14 characters with the false flag of FormatMaxLength.
        /// </summary>
        public string CompanyCnpj
        {
            get
            {
                if (_invoice.Environment == EnumEnvironment.Homologation)
                    return IssuerCNPJ;

                return StringTools.FormatMaxLength(_invoice.Company.Cnpj, 14, false);
            }
        }

        /// <summary>
        /// Homologation returns IssuerIE even when empty. Otherwise a missing company IE throws
        /// before the value is cut to 12 characters.
        /// </summary>
        public string CompanyIe
        {
            get
            {
                if (_invoice.Environment == EnumEnvironment.Homologation)
                    return IssuerIE;

                if (string.IsNullOrEmpty(_invoice.Company.Ie))
                    throw new FiscalValidationException("IE do emitente não informada.");

                return StringTools.FormatMaxLength(_invoice.Company.Ie, 12, false);
            }
        }
        /// <summary>
        /// PersonCpf and PersonCnpj each return null instead of an empty string when their document
        /// is absent, so both can be null for an anonymous buyer. PersonInvoice itself must not be
        /// null here.
        /// </summary>
        public string PersonCpf
        {
            get
            {
                if (!string.IsNullOrEmpty(_invoice.PersonInvoice.Cpf))
                    return StringTools.FormatMaxLength(_invoice.PersonInvoice.Cpf, 11, false);

                return null;
            }
        }

        public string PersonCnpj
        {
            get
            {
                if (!string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj))
                    return StringTools.FormatMaxLength(_invoice.PersonInvoice.Cnpj, 14, false);

                return null;
            }
        }

        /// <summary>
        /// Strips special characters first, passing "+&amp;" as the last argument of
        /// RemoveSpecialCharacters. It then cuts the result to 60 characters with the true flag.
        /// </summary>
        public string PersonName
        {
            get
            {
                return StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.PersonInvoice.OfficialName, false, true, false, false, "+&"), 60, true);
            }
        }

        /// <summary>
        /// All address getters read element 0 of PersonInvoiceAddressList, so the buyer needs at
        /// least one address or these throw. Any further addresses are ignored.
        /// </summary>
        public string AddressStreet
        {
            get
            {
                return StringTools.FormatMaxLength(_invoice.PersonInvoice.PersonInvoiceAddressList[0].Address, 60, true);
            }
        }

        /// <summary>
        /// An empty or null number becomes the literal "SN" rather than an empty field.
        /// </summary>
        public string AddressNumber
        {
            get
            {
                string number = _invoice.PersonInvoice.PersonInvoiceAddressList[0].Number;

                if (!string.IsNullOrEmpty(number))
                    return StringTools.FormatMaxLength(number, 60, true);
                else
                    return "SN";
            }
        }

        /// <summary>
        /// Returns null rather than an empty string when there is no complement.
        /// </summary>
        public string AddressComplement
        {
            get
            {
                string complement = _invoice.PersonInvoice.PersonInvoiceAddressList[0].Complement;

                if (!string.IsNullOrEmpty(complement))
                    return StringTools.FormatMaxLength(complement, 60, true);
                else
                    return null;
            }
        }

        public string AddressDistrict
        {
            get
            {
                return StringTools.FormatMaxLength(_invoice.PersonInvoice.PersonInvoiceAddressList[0].District, 60, true);
            }
        }

        public string AddressCity
        {
            get
            {
                return StringTools.FormatMaxLength(_invoice.PersonInvoice.PersonInvoiceAddressList[0].City, 60, true);
            }
        }

        /// <summary>
        /// Uppercases the state before cutting it to 2 characters, so "sp" becomes "SP". A null
        /// State throws here.
        /// </summary>
        public string AddressState
        {
            get
            {
                return StringTools.FormatMaxLength(_invoice.PersonInvoice.PersonInvoiceAddressList[0].State.ToUpper(), 2, true);
            }
        }

        /// <summary>
        /// Builds one ExpandoObject per invoice item, in item order, and returns a new list on
        /// every read. Any item that fails validation throws and no partial list is returned.
        /// </summary>
        public List<dynamic> Products
        {
            get
            {
                List<dynamic> products = new List<dynamic>();

                foreach (InvoiceItem item in _invoice.Items)
                {
                    dynamic product = new ExpandoObject();

                    // Prefers the barcode. An empty or null BarCode falls back to BalanceCode, and
                    // either value is cut to 60 characters.
                    product.Code = !string.IsNullOrEmpty(item.Item.BarCode) ? StringTools.FormatMaxLength(item.Item.BarCode, 60, true) : StringTools.FormatMaxLength(item.Item.BalanceCode, 60, true);
                    // Trims both before and after the 120-character cut, so a cut that ends on a
                    // space still leaves no trailing blank.
                    product.Description = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.Item.Name, false, true, true, false, "").Trim(), 120, false).Trim();

                    // Picks the width from the numeric value of the NCM code. "22030000" is
                    // 22030000 > 99, so the width is 8. "0" is 0 <= 99, so the width is 2. A
                    // non-numeric code throws in Convert.ToInt64.
                    if (Convert.ToInt64(item.NcmCode) > 99)
                        product.Ncm = NumericTools.FormatLength(Convert.ToInt64(item.NcmCode), 8);
                    else
                        product.Ncm = NumericTools.FormatLength(Convert.ToInt64(item.NcmCode), 2);

                    // The CEST or hasST branch is entered only when some ICMS entry has a CST in
                    // this set and the item has a CEST code. Items outside it get neither
                    // property.
                    int[] cstSubstituicao = new int[] { 201, 202, 203, 500, 900 };
                    if (item.InvoiceItemTaxList.Any(x => x.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.ICMS && cstSubstituicao.Contains(x.Cst.Value)) && !string.IsNullOrEmpty(item.CestCode))
                    {
                        // With LayoutVersion "0.08" and the current date past the fixed cut-off,
                        // the cleaned CEST is set. With "0.07", only a hasST flag is set instead.
                        // The two are mutually exclusive.
                        if (double.Parse(LayoutVersion, System.Globalization.CultureInfo.InvariantCulture) >= 0.08 && DateTime.Now >= new DateTime(2019, 1, 1))
                            product.Cest = StringTools.RemoveSpecialCharacters(item.CestCode, false, true, false, false, "");
                        else
                            product.hasST = true;
                    }

                    product.Cfop = StringTools.FormatMaxLength(item.TaxCfopCode, 4, false);
                    // Cleans the unit code, and if nothing is left it uses "UN". A code such as
                    // "KG" passes through, cut to 6 characters.
                    product.ItemUnit = !string.IsNullOrEmpty(StringTools.RemoveSpecialCharacters(item.ItemUnit.Code, false, true, false, false, "").Trim()) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.ItemUnit.Code, false, true, false, false, "").Trim(), 6, false) : "UN";
                    
                    // Quantity is formatted with 4 decimals and unit value with 3, both with width
                    // 15.
                    product.ItemQuantity = NumericTools.FormatDecimalEN(item.Amount, 15, 4);
                    product.UnitValue = NumericTools.FormatDecimalEN(item.Value, 15, 3);

                    // Discount is added only when positive, so templates must tolerate its
                    // absence.
                    if (item.Discount > 0)
                        product.Discount = NumericTools.FormatDecimalEN(item.Discount, 15, 2);

                    // Only the first entry of each tribute is used. Any further ICMS, PIS or
                    // COFINS entries on the item are ignored.
                    InvoiceItemTax icms = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.ICMS);
                    InvoiceItemTax pis = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.PIS);
                    InvoiceItemTax cofins = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.COFINS);

                    // For tip items when the company state code is 35, this writes CST 40 into the
                    // stored ICMS entry. It is the same object as icms, so the switch below sees
                    // 40. The CEST check above already ran with the earlier CST, and the invoice
                    // keeps the change after this getter returns.
                    if(item.IsTip == true && _invoice.CompanyFatAddress.StateIbgeCode == 35)
                    {
                        item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.ICMS).Cst = 40;
                    }

                    if (icms == null)
                        throw new FiscalValidationException($"Item não possui ICMS. id:{item.ItemID} | nome:{item.Item.Name}");

                    product.Icms = new ExpandoObject();
                    // Each CST group decides which ICMS fields exist. CSTs 0, 20 and 90 carry
                    // origin, a 2-digit CST and an aliquot (0 when Aliq is null). CSTs 40, 41, 50
                    // and 60 carry origin and a 2-digit CST only. CSTs 102, 300, 400 and 500 use a
                    // 3-digit CST. CST 900 is 3-digit plus an aliquot. A null or unlisted CST
                    // falls to default and throws.
                    switch(icms.Cst)
                    {
                        case 0:
                        case 20:
                        case 90:
                            product.Icms.Origin = item.CstDigit;
                            product.Icms.Cst = NumericTools.FormatLength(icms.Cst.Value, 2);
                            product.Icms.Aliquot = NumericTools.FormatDecimalEN(icms.Aliq.GetValueOrDefault(), 5, 2);
                            break;
                        case 40:
                        case 41:
                        case 50:
                        case 60:
                            product.Icms.Origin = item.CstDigit;
                            product.Icms.Cst = NumericTools.FormatLength(icms.Cst.Value, 2);
                            break;
                        case 102:
                        case 300:
                        case 400:
                        case 500:
                            product.Icms.Origin = item.CstDigit;
                            product.Icms.Cst = NumericTools.FormatLength(icms.Cst.Value, 3);
                            break;
                        case 900:
                            product.Icms.Origin = item.CstDigit;
                            product.Icms.Cst = NumericTools.FormatLength(icms.Cst.Value, 3);
                            product.Icms.Aliquot = NumericTools.FormatDecimalEN(icms.Aliq.GetValueOrDefault(), 5, 2);
                            break;
                        default:
                            throw new FiscalValidationException($"Item possui configuração de ICMS inválida. id:{item.ItemID} | nome:{item.Item.Name} | cst:{icms.Cst}");
                    }

                    if (pis == null)
                        throw new FiscalValidationException("Nota não possui PIS!");

                    product.Pis = new ExpandoObject();
                    // CSTs 1 and 2 send a base and Aliq divided by 100, so 1.65 becomes 0.0165
                    // with 4 decimals. CSTs 3 and 99 send a 4-decimal base and use Tax as the
                    // aliquot value. CSTs 4, 6-9 and 49 send only the code. Anything else,
                    // including a null CST, throws.
                    switch (pis.Cst)
                    {
                        case 1:
                        case 2:
                            product.Pis.Code = NumericTools.FormatLength(pis.Cst.Value, 2);
                            product.Pis.Base = NumericTools.FormatDecimalEN(pis.Bc.GetValueOrDefault(), 15, 2);
                            product.Pis.Aliquot = NumericTools.FormatDecimalEN(pis.Aliq.GetValueOrDefault() / 100, 5, 4);
                            break;
                        case 3:
                            product.Pis.Code = NumericTools.FormatLength(pis.Cst.Value, 2);
                            product.Pis.Base = NumericTools.FormatDecimalEN(pis.Bc.GetValueOrDefault(), 16, 4);
                            product.Pis.Aliquot = NumericTools.FormatDecimalEN(pis.Tax.GetValueOrDefault(), 15, 4);
                            break;
                        case 4:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            product.Pis.Code = NumericTools.FormatLength(pis.Cst.Value, 2);
                            break;
                        case 49:
                            product.Pis.Code = NumericTools.FormatLength(pis.Cst.Value, 2);
                            break;
                        case 99:
                            product.Pis.Code = NumericTools.FormatLength(pis.Cst.Value, 2);
                            product.Pis.Base = NumericTools.FormatDecimalEN(pis.Bc.GetValueOrDefault(), 16, 4);
                            product.Pis.Aliquot = NumericTools.FormatDecimalEN(pis.Tax.GetValueOrDefault(), 15, 4);
                            break;
                        default:
                            throw new FiscalValidationException($"Item possui configuração de PIS inválida. id:{item.ItemID} | nome:{item.Item.Name} | cst:{pis.Cst}");
                    }

                    if (cofins == null)
                        throw new FiscalValidationException("Nota fiscal não possui COFINS");

                    product.Cofins = new ExpandoObject();
                    // Follows the PIS cases, except that CST 3 takes its aliquot from Aliq rather
                    // than Tax and the widths differ slightly. For example, CST 1 with Aliq 7.6
                    // sends 0.076.
                    switch (cofins.Cst)
                    {
                        case 1:
                        case 2:
                            product.Cofins.Code = NumericTools.FormatLength(cofins.Cst.Value, 2);
                            product.Cofins.Base = NumericTools.FormatDecimalEN(cofins.Bc.GetValueOrDefault(), 15, 2);
                            product.Cofins.Aliquot = NumericTools.FormatDecimalEN(cofins.Aliq.GetValueOrDefault() / 100, 15, 4);
                            break;
                        case 3:
                            product.Cofins.Code = NumericTools.FormatLength(cofins.Cst.Value, 2);
                            product.Cofins.Base = NumericTools.FormatDecimalEN(cofins.Bc.GetValueOrDefault(), 15, 4);
                            product.Cofins.Aliquot = NumericTools.FormatDecimalEN(cofins.Aliq.GetValueOrDefault(), 15, 4);
                            break;
                        case 4:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            product.Cofins.Code = NumericTools.FormatLength(cofins.Cst.Value, 2);
                            break;
                        case 49:
                            product.Cofins.Code = NumericTools.FormatLength(cofins.Cst.Value, 2);
                            break;
                        case 99:
                            product.Cofins.Code = NumericTools.FormatLength(cofins.Cst.Value, 2);
                            product.Cofins.Base = NumericTools.FormatDecimalEN(cofins.Bc.GetValueOrDefault(), 16, 4);
                            product.Cofins.Aliquot = NumericTools.FormatDecimalEN(cofins.Tax.GetValueOrDefault(), 15, 4);
                            break;
                        default:
                            throw new FiscalValidationException($"Item possui configuração de COFINS inválida. id:{item.ItemID} | nome:{item.Item.Name} | cst:{cofins.Cst}");

                    }

                    products.Add(product);
                }

                return products;
            }
        }

        /// <summary>
        /// Sums the federal, import, state and municipal tax totals. AdditionalInformation repeats
        /// the same sum in its note.
        /// </summary>
        public string AproximateTaxValue
        {
            get
            {
                return NumericTools.FormatDecimalEN(_invoice.FederalTax + _invoice.ImportTax + _invoice.StateTax + _invoice.MunicipalTax, 15, 2);
            }
        }

        /// <summary>
        /// Drops payments of zero or less, which also removes change entries. The rest are grouped
        /// by paymentType and each group's values summed, so 10.00 and 5.50 by the same type become
        /// one entry of 15.50. The type is written as its numeric enum value padded to two digits,
        /// so 3 becomes "03". Sums are rounded half away from zero to 2 places.
        /// </summary>
        public List<dynamic> Payments
        {
            get
            {
                List<dynamic> payments = new List<dynamic>();

                foreach (var payment in _invoice.Payments
                    .Where(x => x.Value > 0)
                    .GroupBy(x => x.paymentType)
                    .Select(x => new
                    {
                        Type = x.Key,
                        Value = x.Sum(y => y.Value)
                    }))
                {
                    dynamic paymentFormated = new ExpandoObject();
                    paymentFormated.Type = payment.Type.ToString("d").PadLeft(2, '0');
                    paymentFormated.Value = NumericTools.FormatDecimalEN(Math.Round(payment.Value, 2, MidpointRounding.AwayFromZero), 13, 2);
                    payments.Add(paymentFormated);
                }
                return payments;
            }
        }

        /// <summary>
        /// Collects every ICMS entry across all items. Credit amounts are summed over all of them,
        /// but the credit aliquot comes from the first entry only. Credits of 1.20 and 0.80 give
        /// 2.00.
        /// </summary>
        public string AdditionalInformation
        {
            get
            {
                double totalIcmsCredit = 0;
                double aliqCreditIcms = 0;

                List<InvoiceItemTax> icmsCredit = new List<InvoiceItemTax>();
                _invoice.Items.ForEach(x => icmsCredit.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)Enumeration.Fiscal.EnumTaxTribute.ICMS)));

                if (icmsCredit.Count > 0)
                {
                    totalIcmsCredit = icmsCredit.Sum(x => x.IcmsCred.GetValueOrDefault());
                    aliqCreditIcms = icmsCredit.First().AliqCred.GetValueOrDefault();
                }
                // Strips special characters from the invoice's free text before the notes are
                // joined to it.
                string additionalInformatio = StringTools.RemoveSpecialCharacters(_invoice.AdditionalInformation, false, false, true, true, "");

                string lawNotes = "";

                // The notes are added only when CompanyCrt is not 3. The credit wording is chosen
                // when the summed credit is positive, and the no-credit wording otherwise. The
                // approximate-tax sentence is then appended to either one.
                if (_invoice.CompanyCrt != 3)
                {
                    if (totalIcmsCredit > 0)
                    {
                        // "#,##0.00" follows the current culture's separators, unlike the
                        // FormatDecimalEN value appended later.
                        lawNotes = $"DOCUMENTO EMITIDO POR ME OU EPP OPTANTE PELO SIMPLES NACIONAL. PERMITE O APROVEITAMENTO DO CRÉDITO DE ICMS NO VALOR DE R$ {totalIcmsCredit.ToString("#,##0.00")} CORRESPONDENTE À ALÍQUOTA DE {aliqCreditIcms.ToString("#,##0.00")}% NOS TERMOS DO ART. 23 DA LC 123/2006.";
                    }
                    else
                    {
                        lawNotes = "DOCUMENTO EMITIDO POR ME OU EPP OPTANTE PELO SIMPLES NACIONAL. NAO GERA DIREITO A CREDITO FISCAL DE ICMS, ISS E IPI.";
                    }

                    lawNotes += $"TOTAL DE TRIBUTOS APROXIMADOS {NumericTools.FormatDecimalEN(_invoice.FederalTax + _invoice.ImportTax + _invoice.StateTax + _invoice.MunicipalTax, 15, 2)} (conforme Lei Federal 12741/2012)";
                }

                // The 4900-character cut applies to the free text plus notes only. The trailing
                // suffix is appended after the cut, and is omitted when SourceID is 57 or
                // InstallID is 1129344.
                return 
                    StringTools.FormatMaxLength(additionalInformatio + " " + lawNotes, 4900, true)
                    + (_invoice.Company.SourceID != 57 && _invoice.Company.InstallID != 1129344 ? " (Emitido atraves do RalsaZo)" : "");
            }
        }

        public bool IsOwnIssuer => _invoice.IsOwnIssuer;
        /// <summary>
        /// The barcode and QR code are rendered from the invoice's Danfe and QRCode strings and
        /// returned as base64.
        /// </summary>
        public string barCode => StringTools.GetBase64Barcode(_invoice.Danfe);
        public string qrCode => StringTools.GetBase64QrCode(_invoice.QRCode);
        public string totalUnitItems => _invoice.Items.Count.ToString();
        public string totalQuantityItems => NumericTools.FormatDecimalEN(this._invoice.Items.Sum((InvoiceItem item) => item.Amount), 15, 2);
        /// <summary>
        /// Gross sum of unit value times quantity per item, before discounts. totalDiscountValue
        /// reports discounts separately.
        /// </summary>
        public string totalValueItems => NumericTools.FormatDecimalEN(this._invoice.Items.Sum((InvoiceItem item) => item.Value * item.Amount), 15, 2);
        public string totalDiscountValue => NumericTools.FormatDecimalEN(this._invoice.Items.Sum((InvoiceItem item) => item.Discount), 15, 2);
        /// <summary>
        /// Negative payments are treated as change. Values -2.50 and -1.00 give 3.50.
        /// </summary>
        public string totalExchangeValue => NumericTools.FormatDecimalEN(this._invoice.Payments.Where((InvoicePayment payment) => payment.Value < 0.0).Sum((InvoicePayment payment) => payment.Value * -1), 15, 2);
        public string totalShippingValue => NumericTools.FormatDecimalEN(_invoice.Shipping, 15, 2);
        public string totalOtherExpenses => NumericTools.FormatDecimalEN(_invoice.GeneralTaxes, 15, 2);
        public string totalValue => NumericTools.FormatDecimalEN(_invoice.Total, 15, 2);
        /// <summary>
        /// Appends municipal, state, federal and import amounts in that fixed order, each only when
        /// positive. The source always ends the text, so with no taxes only "Fonte: " plus
        /// IbptSource remains.
        /// </summary>
        public string totalTaxValue
        {
            get
            {
                System.Text.StringBuilder taxSb = new System.Text.StringBuilder();
                if (_invoice.MunicipalTax > 0)
                    taxSb.Append(NumericTools.FormatDecimalPtBr(_invoice.MunicipalTax, 15, 2) + " Municipal, ");
                if (_invoice.StateTax > 0)
                    taxSb.Append(NumericTools.FormatDecimalPtBr(_invoice.StateTax, 15, 2) + " Estadual, ");
                if (_invoice.FederalTax > 0)
                    taxSb.Append(NumericTools.FormatDecimalPtBr(_invoice.FederalTax, 15, 2) + " Federal, ");
                if (_invoice.ImportTax > 0)
                    taxSb.Append(NumericTools.FormatDecimalPtBr(_invoice.ImportTax, 15, 2) + " Importação, ");

                taxSb.Append("Fonte: " + _invoice.IbptSource);

                return taxSb.ToString();
            }
        }
        /// <summary>
        /// Keeps only the digits of Danfe and passes them to TextTools.InsertValueInterval with 4
        /// and a space. A null Danfe or a null result gives an empty string.
        /// </summary>
        public string danfe
        {
            get
            {
                string numbers = _invoice.Danfe == null ? null : StringTools.GetNumericCharacters(_invoice.Danfe);
                return numbers == null ? string.Empty : TextTools.InsertValueInterval(numbers, 4, ' ') ?? string.Empty;
            }
        }
        /// <summary>
        /// Date and time come from the same IssueDate, and both are empty when it is unset.
        /// </summary>
        public string issueDateDate => (!_invoice.IssueDate.HasValue) ? string.Empty : _invoice.IssueDate.Value.ToString("dd/MM/yyyy");
        public string issueDateTime => (!_invoice.IssueDate.HasValue) ? string.Empty : _invoice.IssueDate.Value.ToString("HH:mm:ss");
        public List<InvoicePayment> exchangePayments
        {
            get
            {
                // Copies, so flipping the sign below leaves the stored payments negative.
                List<InvoicePayment> exchangePayments = _invoice.Payments.Where(payment => payment.Value < 0.0).Select(JsonHelper.CloneObject).ToList();
                // When there are no negative payments, an empty list is returned and nothing is
                // cloned.
                if (exchangePayments == null || exchangePayments.Count() == 0)
                {
                    return new List<InvoicePayment>();
                }

                foreach (InvoicePayment payment in exchangePayments)
                {
                    // This negates Value on the copies, so change prints as a positive amount.
                    payment.Value *= -1.0;
                }

                return exchangePayments.ToList();
            }
        }
        /// <summary>
        /// Unlike Payments, this keeps the individual positive payments ungrouped and unformatted.
        /// Zero-valued payments appear in neither list.
        /// </summary>
        public List<InvoicePayment> payments
        {
            get
            {
                IEnumerable<InvoicePayment> exchangePayments = _invoice.Payments.Where((InvoicePayment payment) => payment.Value > 0.0);
                if (exchangePayments == null || exchangePayments.Count() == 0)
                {
                    return new List<InvoicePayment>();
                }

                return exchangePayments.ToList();
            }
        }
        public string additionalInformation => _invoice.AdditionalInformation ?? string.Empty;
        public string clientName => _invoice.PersonInvoice?.OfficialName;
        /// <summary>
        /// A CPF takes priority over a CNPJ. A missing buyer or missing documents give an empty
        /// string, not null.
        /// </summary>
        public string clientDocument
        {
            get
            {
                if (_invoice.PersonInvoice == null)
                {
                    return string.Empty;
                }

                if (!string.IsNullOrEmpty(_invoice.PersonInvoice.Cpf))
                {
                    return _invoice.PersonInvoice.Cpf;
                }

                if (!string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj))
                {
                    return _invoice.PersonInvoice.Cnpj;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Returns null when there is no delivery address. Otherwise it joins the parts with fixed
        /// separators and adds " - complement" only when the complement is non-empty.
        /// </summary>
        public string clientAddress
        {
            get
            {
                if (_invoice.DeliveryAddress == null)
                {
                    return null;
                }

                return _invoice.DeliveryAddress.Address + ", " + _invoice.DeliveryAddress.Number + (!string.IsNullOrEmpty(_invoice.DeliveryAddress.Complement) ? (" - " + _invoice.DeliveryAddress.Complement) : string.Empty) + " - " + _invoice.DeliveryAddress.District + " - " + _invoice.DeliveryAddress.City + ", " + _invoice.DeliveryAddress.State;
            }
        }
        /// <summary>
        /// Adds anonymous objects, not ExpandoObjects, so their members are read-only to consumers.
        /// Code prefers GTIN over InternalCode. Name prefers the linked Item's name and throws if
        /// both names are null. Unit falls back to "UN" when ItemUnit is null.
        /// </summary>
        public List<dynamic> items
        {
            get
            {
                List<dynamic> items = new List<dynamic>();
                foreach (InvoiceItem item in _invoice.Items)
                {
                    items.Add(new
                    {
                        Code = (!string.IsNullOrEmpty(item.GTIN)) ? item.GTIN : item.InternalCode,
                        Name = (item.Item?.Name ?? item.Name).ToUpper(),
                        Quantity = NumericTools.FormatDecimalEN(item.Amount, 15, 2),
                        Value = NumericTools.FormatDecimalEN(item.Value, 15, 2),
                        Unit = item.ItemUnit?.Code ?? "UN",
                        Total = NumericTools.FormatDecimalEN(item.Total, 15, 2)
                    });
                }

                return items;
            }
        }

        public AutonomousSAT(Invoice invoice, IConfiguration configuration) : base(invoice, configuration)
        {
        }

        /// <summary>
        /// Returns this same instance rather than a new one, so every caller shares one object over
        /// the same invoice.
        /// </summary>
        public override BaseAutonomous Create()
        {
            return this;
        }
    }
}
