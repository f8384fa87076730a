/*
 * Fills the identification, recipient and delivery properties of the autonomous NFe/NFCe builder
 * from the shared _invoice, cleaning text with RemoveSpecialCharacters and capping it with
 * FormatMaxLength. setIde works out model, dates, operation and print type, intermediary data,
 * emission mode and contingency values, asks for a new access key while the invoice is not issued,
 * and lists referenced keys. setRecipient decides whether a recipient block exists, picks CNPJ or
 * CPF, and chooses the ICMS contributor type. setDelivery decides whether delivery differs from
 * billing. setIde also rewrites _invoice.InputOutputDate in one case, and a private check flags
 * two state, CFOP and address combinations.
 */
namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    using RalsaZo.InvoiceIssuer.Exceptions;
    using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
    using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
    using RalsaZo.InvoiceIssuer.Utility.Tools;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class AutonomousNFe : BaseAutonomous
    {
        #region --Validations

        /// <summary>
        /// Returns true for either of two NFe cases keyed on the company billing state: a listed
        /// state with any item carrying a listed CFOP, or the second state whose billing state
        /// matches the company but whose delivery state differs.
        /// </summary>
        private bool interstateOperationException()
        {
            // State codes are kept lowercase because the company UF is lowercased before the
            // lookup.
            var banksPurchase = new string[] { "ba", "pe", "sp", "df" };
            var cfopList = new[] { "6904" };

            // First rule: NFe model, company UF in the list, and at least one item whose CFOP is
            // in cfopList.
            if (_invoice.InvoiceModel == EnumInvoiceModel.NFe &&
                !string.IsNullOrEmpty(_invoice.CompanyFatAddress.StateUF) &&
                banksPurchase.Contains(_invoice.CompanyFatAddress.StateUF.ToLower()) &&
                _invoice.Items.Where(x => !string.IsNullOrEmpty(x.TaxCfopCode) && cfopList.Contains(x.TaxCfopCode)).Count() > 0)
            {
                return true;
            }

            var cfopRioPurchase = new string[] { "rj" };
            // Second rule: the list check lowercases the company UF, but the equality tests
            // against billing and delivery state are exact. Company "RJ", billing "RJ", delivery
            // "SP" gives true; billing "rj" gives false.
            if (_invoice.InvoiceModel == EnumInvoiceModel.NFe &&
                !string.IsNullOrEmpty(_invoice.CompanyFatAddress.StateUF) &&
                cfopRioPurchase.Contains(_invoice.CompanyFatAddress.StateUF.ToLower()) &&
                !string.IsNullOrEmpty(_invoice.BillingAddress.State) &&
                !string.IsNullOrEmpty(_invoice.DeliveryAddress.State) &&
                _invoice.CompanyFatAddress.StateUF == _invoice.BillingAddress.State &&
                _invoice.CompanyFatAddress.StateUF != _invoice.DeliveryAddress.State)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region --Nodes

        /// <summary>
        /// Sets the ide values in order; later steps read values set earlier, such as
        /// IsDanfeSimplifiedType2 in the date and print-type logic.
        /// </summary>
        protected virtual void setIde()
        {
            // StateCode is an enum; its numeric value and its name fill the code and UF fields.
            this.StateUFCode = (int)this._invoice.StateCode;
            this.StateUF = this._invoice.StateCode.ToString();
            this.CityIbgeCodeFormatted = this._invoice.CityCode;

            this.setDestinationLocalID();

            // An empty string is used when no transaction nature or name exists; otherwise the
            // name is cleaned and cut to 60 characters.
            this.TransactionNatureName = this._invoice.TransactionNature != null && !string.IsNullOrEmpty(this._invoice.TransactionNature.Name) ? this._invoice.TransactionNature.Name.RemoveSpecialCharacters(false, true, false, true, "").FormatMaxLength(60, true) : string.Empty;

            this.Model = this._invoice.InvoiceModel.GetDescription();
            this.IsDanfeSimplifiedType2 = this._invoice.IsDanfeSimplifiedType2();

            // The issue timestamp is formatted with the company UF passed in, so the output
            // depends on that state.
            this.IssueDateFormatted = DateTimeTools.GetFormattedNow(this._invoice.CompanyFatAddress.StateUF, this._invoice.IssueDate.GetValueOrDefault());

            //FIX: HORARIO DE EMISSÃO
            this.IssueDateEvent = DateTimeTools.GetFormattedNow(this._invoice.CompanyFatAddress.StateUF, DateTimeTools.GetNowByTimeZone(this._invoice.CompanyFatAddress.StateUF, true));

            this.IssueDateReadable = this._invoice.IssueDate.GetValueOrDefault().ToString("dd/MM/yyyy");
            this.IssueHourReadable = this._invoice.IssueDate.GetValueOrDefault().ToString("HH:mm:ss");

            // Once the invoice has a protocol, the emission date and hour are blank; otherwise
            // they copy the issue date and hour.
            this.EmissionDateReadable = HasProtocol(this._invoice.Protocol) ? string.Empty : this.IssueDateReadable;
            this.EmissionHourReadable = HasProtocol(this._invoice.Protocol) ? string.Empty : this.IssueHourReadable;

            // When a date is given without its own hour and falls on the issue day, it takes the
            // full issue timestamp. Issue 14:30 and input/output at midnight of that day becomes
            // 14:30. This changes _invoice itself.
            if (_invoice.InputOutputDate.HasValue && !_invoice.UseInputOutputHour)
            {
                if (_invoice.InputOutputDate.GetValueOrDefault().Date == _invoice.IssueDate.GetValueOrDefault().Date)
                    _invoice.InputOutputDate = _invoice.IssueDate.GetValueOrDefault();
            }

            // The formatted date and HH:mm time are set only when UseInputOutputHour is on;
            // otherwise they keep whatever they held before.
            if (_invoice.UseInputOutputHour)
            {
                this.InputOutputDateFormatted = _invoice.InputOutputDate.HasValue && _invoice.InvoiceModel != EnumInvoiceModel.NFCe && !IsDanfeSimplifiedType2 ? DateTimeTools.GetFormattedNow(this._invoice.CompanyFatAddress.StateUF, _invoice.InputOutputDate.GetValueOrDefault()) : string.Empty;
                this.InputOutputTimeReadable = _invoice.InputOutputDate.HasValue && _invoice.InvoiceModel != EnumInvoiceModel.NFCe ? _invoice.InputOutputDate.Value.ToString("HH:mm") : string.Empty;
            }
            // The readable date is recomputed on every call and is blank for NFCe or when no date
            // exists.
            this.InputOutputDateReadable = _invoice.InputOutputDate.HasValue && _invoice.InvoiceModel != EnumInvoiceModel.NFCe ? _invoice.InputOutputDate.Value.ToString("dd/MM/yyyy") : string.Empty;

            // NFCe or OperationTypeID 2 gives 1; every other case gives 0.
            this.OperationType = _invoice.InvoiceModel == EnumInvoiceModel.NFCe || _invoice.OperationTypeID == 2 ? 1 : 0;

            // NFCe wins first, then simplified type 2, and only then the portrait or landscape
            // choice from PrintOrientationID.
            if (_invoice.InvoiceModel == EnumInvoiceModel.NFCe)
                this.PrintTypeID = (int)EnumInvoicePrintType.NFC;
            else if (IsDanfeSimplifiedType2)
                this.PrintTypeID = (int)EnumInvoicePrintType.DanfeSimplificadoType2AC;
            else
            {
                if (_invoice.PrintOrientationID == (int)EnumPrintOrientation.Retrato)
                    this.PrintTypeID = (int)EnumInvoicePrintType.DanfeRetrato;
                else
                    this.PrintTypeID = (int)EnumInvoicePrintType.DanfePaisagem;
            }

            // NFCe always uses "1"; other models take the invoice's own code.
            this.TargetIssueCode = _invoice.InvoiceModel == EnumInvoiceModel.NFCe ? "1" : _invoice.TargetIssueCode;
            this.IsConsumerFormatted = _invoice.IsConsumer == 1 ? (int)EnumInvoiceIsConsumer.Yes : (int)EnumInvoiceIsConsumer.No;
            // A missing presence code falls back to the century member.
            this.InvoiceConsumerPresenceCodeFormatted = _invoice.InvoiceConsumerPresenceCode.HasValue ? _invoice.InvoiceConsumerPresenceCode.Value : (int)EnumInvoiceConsumerPresenceCode.century;

            // Reset first, so a later call with another presence code clears the flag.
            this.inIntermediary = 0;
            // Intermediary data is filled only for NFe with presence code Telephone, eCommerce,
            // MobilePhone or Other. For Telephone on NFe, inIntermediary becomes 1 and a missing
            // IntermediaryCode becomes 0.
            if (new int[] { (int)EnumInvoiceConsumerPresenceCode.Telephone, (int)EnumInvoiceConsumerPresenceCode.eCommerce, (int)EnumInvoiceConsumerPresenceCode.MobilePhone, (int)EnumInvoiceConsumerPresenceCode.Other }.Contains(this.InvoiceConsumerPresenceCodeFormatted) &&
                this._invoice.InvoiceModel == EnumInvoiceModel.NFe)
            {
                this.inIntermediary = 1;

                this.IntermediaryCodeFormatted = this._invoice.IntermediaryCode.GetValueOrDefault();
                this.IntermediaryCNPJFormatted = this._invoice.IntermediaryCNPJ;
                this.IntermediaryIdentificationFormatted = this._invoice.IntermediaryIdentification;
            }

            // Only NFCe and simplified type 2 can enter contingency; a ContingencyDate switches
            // the emission mode to ContingencyNFCe.
            if (this._invoice.InvoiceModel == EnumInvoiceModel.NFCe || IsDanfeSimplifiedType2)
            {
                this.EmissionTypeID = _invoice.ContingencyDate.HasValue ? (int)EnumInvoiceEmissionMode.ContingencyNFCe : (int)EnumInvoiceEmissionMode.Normal;

                // The key is generated after EmissionTypeID is set, and only while the invoice is
                // not yet issued.
                if (!_invoice.Issued)
                    this.generateNewInvoiceKey();

                if (_invoice.ContingencyDate.HasValue)
                {
                    this.IsContingency = true;
                    // The contingency time is written with its UTC offset, from the zzz specifier.
                    this.ContingencyDateFormatted = _invoice.ContingencyDate.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
                    this.ContingencyReasonFormatted = string.Format("Justificativa da entrada em contingencia: {0}", _invoice.ContingencyReason.RemoveSpecialCharacters(false, true, false, true, ""));
                }
                else
                {
                    this.IsContingency = false;
                    this.ContingencyDateFormatted = string.Empty;
                    this.ContingencyReasonFormatted = string.Empty;
                }
            }
            else
            {
                // Other models always use Normal and never set IsContingency here.
                this.EmissionTypeID = (int)EnumInvoiceEmissionMode.Normal;

                if (!_invoice.Issued)
                    this.generateNewInvoiceKey();

                this.ContingencyDateFormatted = string.Empty;
                this.ContingencyReasonFormatted = string.Empty;
            }

            //IMPORTANTE: o campo 'cDV' NÃO deve ser informado pois seu valor já está contido na chave de acesso
            this.DigitID = !string.IsNullOrEmpty(_invoice.Danfe) ? Convert.ToInt32(_invoice.Danfe.Substring(_invoice.Danfe.Length - 1, 1)) : 0;

            // Each referenced key becomes an anonymous object with a refNFe property, ready for
            // serialisation as a list.
            var returnAccessKeysList = new List<object>();
            this.refNFe = string.Empty;
            if (!string.IsNullOrEmpty(_invoice.ReturnAccessKey))
            {
                // Keys are separated by ';'. "K1;K2" on NFe yields two entries. On NFCe only "K1"
                // goes into refNFe.
                var returnAccessKeys = _invoice.ReturnAccessKey.Split(';');
                if (_invoice.InvoiceModel == EnumInvoiceModel.NFCe)
                {
                    this.refNFe = returnAccessKeys[0];
                    // This early return leaves IssuerApplicationVersion unchanged for an NFCe that
                    // carries a return key.
                    return;
                }
                else
                {
                    foreach (string returnAccessKey in returnAccessKeys)
                    {
                        var returnAccessKeyObj = new { refNFe = returnAccessKey };
                        returnAccessKeysList.Add(returnAccessKeyObj);
                    }
                    this.ReturnAccessKeysFormatted = returnAccessKeysList;
                }
            }

            try
            {
                // A null configuration compares null with "93", so the default version is chosen.
                if ((this.configuration != null ? ConfigurationTools.GetString(this.configuration, "SERVER_SOURCE", null, false) : null) == "93")
                {
                    this.IssuerApplicationVersion = "EmissorBrabedor1.00";
                }
                else
                {
                    this.IssuerApplicationVersion = "1.00";
                }   
            }
            catch
            {
                // Any exception while reading the configuration also falls back to "1.00".
                this.IssuerApplicationVersion = "1.00";
            }
        }

        /// <summary>
        /// Fills the dest values from PersonInvoice and BillingAddress and picks the ICMS
        /// contributor type.
        /// </summary>
        protected virtual void setRecipient()
        {
            // NFCe has a recipient only if the person exists and has a CNPJ or CPF after cleaning;
            // NFe always counts as having one.
            if (this._invoice.InvoiceModel == EnumInvoiceModel.NFCe && (this._invoice.PersonInvoice == null || (string.IsNullOrEmpty(this._invoice.PersonInvoice.Cnpj.CleanDocument()) && string.IsNullOrEmpty(this._invoice.PersonInvoice.Cpf.CleanDocument()))))
                this.IsRecipient = false;
            else
                this.IsRecipient = true;

            // Nothing else is written without a person and a billing address, so earlier recipient
            // values stay as they were.
            if (!this.IsRecipient || this._invoice.PersonInvoice == null || this._invoice.BillingAddress == null)
                return;

            // A CNPJ is preferred and left-padded to 14 digits; otherwise a CPF is padded to 11;
            // otherwise the result is empty. Cpf "1234567890" with no CNPJ becomes "01234567890".
            var cnpjCpf = string.IsNullOrEmpty(this._invoice.PersonInvoice.Cnpj) && string.IsNullOrEmpty(this._invoice.PersonInvoice.Cnpj.CleanDocument()) ? (string.IsNullOrEmpty(this._invoice.PersonInvoice.Cpf) && string.IsNullOrEmpty(this._invoice.PersonInvoice.Cpf.CleanDocument()) ? string.Empty : this._invoice.PersonInvoice.Cpf.PadLeft(11, '0')) : this._invoice.PersonInvoice.Cnpj.PadLeft(14, '0');

            if (!string.IsNullOrEmpty(cnpjCpf.CleanDocument()))
            {
                // A value that is neither a valid CNPJ nor a valid CPF leaves both recipient
                // document fields untouched.
                if (cnpjCpf.IsCnpj())
                {
                    this.RecipientCnpjCpf = cnpjCpf.RemoveSpecialCharacters().FormatMaxLength(14, true);
                    this.RecipientCnpjCpfFormatted = this.RecipientCnpjCpf.FormatCnpj();
                }
                else if (cnpjCpf.IsCpf())
                {
                    this.RecipientCnpjCpf = cnpjCpf.RemoveSpecialCharacters().FormatMaxLength(11, true);
                    this.RecipientCnpjCpfFormatted = this.RecipientCnpjCpf.FormatCpf();
                }
            }

            // For foreign recipients the padded document moves to RecipientExterior, and the
            // Brazilian document fields are cleared.
            if (this._invoice.IsExterior)
            {
                this.RecipientExterior = cnpjCpf;
                this.RecipientCnpjCpf = "";
                this.RecipientCnpjCpfFormatted = "";
            }

            //Sandbox, não alterar.
            this.RecipientName = this.EnvironmentID == (int)EnumInvoiceIdEnvironment.Production ? (!string.IsNullOrEmpty(this._invoice.PersonInvoice.OfficialName) ? this._invoice.PersonInvoice.OfficialName.RemoveSpecialCharacters(acceptCharacters: "+&").FormatMaxLength(60, true) : string.Empty) : "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            // Address text fields are cleaned and cut to 60 characters, with empty strings when
            // the source is empty.
            this.RecipientStreetAddress = !string.IsNullOrEmpty(this._invoice.BillingAddress.Address) ? this._invoice.BillingAddress.Address.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            this.RecipientNumberAddress = !string.IsNullOrEmpty(this._invoice.BillingAddress.Number) ? this._invoice.BillingAddress.Number.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            this.RecipientComplementAddress = !string.IsNullOrEmpty(this._invoice.BillingAddress.Complement) ? this._invoice.BillingAddress.Complement.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            this.RecipientQuarter = !string.IsNullOrEmpty(this._invoice.BillingAddress.District) ? this._invoice.BillingAddress.District.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            this.RecipientCityIbgeCode = this._invoice.BillingAddress.CityIbgeCode.FormatLength(7).RemoveSpecialCharacters();
            this.RecipientCity = !string.IsNullOrEmpty(this._invoice.BillingAddress.City) ? this._invoice.BillingAddress.City.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            // The UF is uppercased and kept to 2 characters.
            this.RecipientStateUF = !string.IsNullOrEmpty(this._invoice.BillingAddress.State) ? this._invoice.BillingAddress.State.RemoveSpecialCharacters().ToUpper().FormatMaxLength(2, true) : string.Empty;
            // Zip "1310-100" is cleaned to "1310100", capped at 8 and padded to "01310100".
            this.RecipientZipCode = !string.IsNullOrEmpty(this._invoice.BillingAddress.Zipcode) ? this._invoice.BillingAddress.Zipcode.RemoveSpecialCharacters().FormatMaxLength(8).PadLeft(8, '0') : string.Empty;
            // A country code of zero or less falls back to "1058".
            this.RecipientCountryBacenCode = this._invoice.BillingAddress.CountryBacenCode > 0 ? this._invoice.BillingAddress.CountryBacenCode.FormatLength(4).RemoveSpecialCharacters(false, true, false, true, "") : "1058";
            // With no country name, a foreign recipient gets an empty string and a domestic one
            // gets "Brasil".
            this.RecipientCountry = !string.IsNullOrEmpty(this._invoice.BillingAddress.Country) ? this._invoice.BillingAddress.Country.RemoveSpecialCharacters().FormatMaxLength(60, true) : this._invoice.IsExterior ? string.Empty : "Brasil";

            // The length test uses the raw phone, punctuation included; the stored value is
            // cleaned and capped at 14.
            if (!string.IsNullOrEmpty(this._invoice.PersonInvoice.Phone) && this._invoice.PersonInvoice.Phone.Length > 5)
            {
                this.RecipientPhone = this._invoice.PersonInvoice.Phone.RemoveSpecialCharacters().FormatMaxLength(14);
            }

            // SUFRAMA is never sent for NFCe.
            this.Suframa = this._invoice.PersonInvoice.Suframa.HasValue && this._invoice.InvoiceModel != EnumInvoiceModel.NFCe ? this._invoice.PersonInvoice.Suframa.ToString() : string.Empty;

            #region --icms contribuinte

            // A missing contributor type is treated as 3, the non-taxpayer individual case.
            switch (this._invoice.IcmsContributorTypeID.GetValueOrDefault(3))
            {
                case (int)EnumInvoiceRecipientIcmsType.Taxpayer:
                    {
                        // Yields the first IPI tax of each item, or null when an item has none.
                        var itemsIpiTaxes = _invoice.Items.Select(x => x.InvoiceItemTaxList.FirstOrDefault(c => c.TaxTributeID == (int)EnumTaxTribute.IPI));

                        // An NFe taxpayer in another state flagged as consumer is checked for IPI
                        // CST 60 or 500 on any item.
                        if (this._invoice.InvoiceModel == EnumInvoiceModel.NFe && this._invoice.IcmsContributorTypeID == (int)EnumInvoiceRecipientIcmsType.Taxpayer &&
                            this._invoice.CompanyFatAddress.StateUF.ToLower() != this._invoice.BillingAddress.State.ToLower() &&
                            this._invoice.IsConsumer == (int)EnumInvoiceIsConsumer.Yes)
                        {
                            //verifico tributacao de ipi
                            if (this._invoice.IcmsContributorTypeID == (int)EnumInvoiceRecipientIcmsType.Taxpayer && itemsIpiTaxes.ToList().Where(x => x != null && (x.Cst == 60 || x.Cst == 500)).Count() > 0)
                            {
                                // On a match the recipient is downgraded to non-taxpayer
                                // individual with its IE still formatted, and break leaves the
                                // switch.
                                this.RecipientIcmsType = (int)EnumInvoiceRecipientIcmsType.NonTaxpayerIndividual;
                                this.RecipientIcms = !this._invoice.IsExterior && !string.IsNullOrEmpty(this._invoice.BillingAddress.State) && !string.IsNullOrEmpty(this._invoice.PersonInvoice.Ie) && this._invoice.InvoiceModel == EnumInvoiceModel.NFe ? ValidationTools.FormatIe(this._invoice.BillingAddress.State, this._invoice.PersonInvoice.Ie, false) : string.Empty;
                                break;
                            }
                        }

                        // Without that match, the recipient stays a taxpayer; the IE is formatted
                        // for the billing state unless the recipient is foreign or the state or IE
                        // is missing.
                        this.RecipientIcmsType = (int)EnumInvoiceRecipientIcmsType.Taxpayer;
                        if (!this._invoice.IsExterior && !string.IsNullOrEmpty(this._invoice.BillingAddress.State) && !string.IsNullOrEmpty(this._invoice.PersonInvoice.Ie))
                        {
                            this.RecipientIcms = ValidationTools.FormatIe(this._invoice.BillingAddress.State, this._invoice.PersonInvoice.Ie, false);
                        }
                        else
                            this.RecipientIcms = string.Empty;
                    }
                    break;
                case (int)EnumInvoiceRecipientIcmsType.TaxpayerExempt:
                    // Exempt taxpayers never send an IE.
                    this.RecipientIcmsType = (int)EnumInvoiceRecipientIcmsType.TaxpayerExempt;
                    this.RecipientIcms = string.Empty;
                    break;
                case 3:
                    this.RecipientIcmsType = (int)EnumInvoiceRecipientIcmsType.NonTaxpayerIndividual;
                    // Non-taxpayers send a formatted IE only for a domestic NFe with billing state
                    // and IE present.
                    this.RecipientIcms = !this._invoice.IsExterior && !string.IsNullOrEmpty(this._invoice.BillingAddress.State) && !string.IsNullOrEmpty(this._invoice.PersonInvoice.Ie) && this._invoice.InvoiceModel == EnumInvoiceModel.NFe ? ValidationTools.FormatIe(this._invoice.BillingAddress.State, this._invoice.PersonInvoice.Ie, false) : string.Empty;
                    break;
                default:
                    // Any other contributor type stops the build with a fiscal validation error.
                    throw new FiscalValidationException("Tipo icms informado inválido");
            }
            #endregion

            this.RecipientEmail = this._invoice.PersonInvoice.Email ?? string.Empty;
        }

        /// <summary>
        /// Fills the entrega values; IsDelivery decides whether the delivery block differs from
        /// billing.
        /// </summary>
        protected virtual void setDelivery()
        {
            // Without both addresses nothing is written, and IsDelivery keeps its previous value.
            if (this._invoice.BillingAddress == null || this._invoice.DeliveryAddress == null)
                return;

            // The document is cleaned and kept to 14 characters when it is a CNPJ; anything else
            // is kept to 11.
            if (!string.IsNullOrEmpty(this._invoice.DeliveryCnpjCpf.CleanDocument()))
            {
                if (this._invoice.DeliveryCnpjCpf.IsCnpj())
                {
                    this.DeliveryCnpjCpfFormatted = this._invoice.DeliveryCnpjCpf.RemoveSpecialCharacters().FormatMaxLength(14, true);
                }
                else
                    this.DeliveryCnpjCpfFormatted = this._invoice.DeliveryCnpjCpf.RemoveSpecialCharacters().FormatMaxLength(11, true);
            }

            // FIX: Tag entrega depende da existencia de cnpj
            if (this._invoice.PersonInvoice.Cnpj.CleanDocument() == null && this._invoice.PersonInvoice.Cpf.CleanDocument() == null || ((string.Equals(_invoice.BillingAddress.Address, _invoice.DeliveryAddress.Address ?? _invoice.BillingAddress.Address,
                        StringComparison.CurrentCultureIgnoreCase) &&
                     string.Equals(_invoice.BillingAddress.Number, _invoice.DeliveryAddress.Number ?? _invoice.BillingAddress.Number,
                         StringComparison.CurrentCultureIgnoreCase) &&
                     string.Equals(_invoice.BillingAddress.Complement, _invoice.DeliveryAddress.Complement ?? _invoice.BillingAddress.Complement,
                         StringComparison.CurrentCultureIgnoreCase)) || string.IsNullOrEmpty(this.DeliveryCnpjCpfFormatted)))
                this.IsDelivery = false;
            else
                this.IsDelivery = true;

            // Delivery fields are filled even when IsDelivery is false. IsDelivery is false when
            // both person documents clean to null, when street, number and complement match
            // billing ignoring case, or when no delivery document exists. A null delivery part
            // falls back to the billing value, so it counts as a match.
            this.DeliveryStreetAddress = !string.IsNullOrEmpty(this._invoice.DeliveryAddress.Address) ? this._invoice.DeliveryAddress.Address.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            this.DeliveryNumberAddress = !string.IsNullOrEmpty(this._invoice.DeliveryAddress.Number) ? this._invoice.DeliveryAddress.Number.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            this.DeliveryComplementAddress = !string.IsNullOrEmpty(this._invoice.DeliveryAddress.Complement) ? this._invoice.DeliveryAddress.Complement.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            this.DeliveryQuarter = !string.IsNullOrEmpty(this._invoice.DeliveryAddress.District) ? this._invoice.DeliveryAddress.District.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            this.DeliveryCityIbgeCode = this._invoice.DeliveryAddress.CityIbgeCode.FormatLength(7).RemoveSpecialCharacters();
            this.DeliveryCity = !string.IsNullOrEmpty(this._invoice.DeliveryAddress.City) ? this._invoice.DeliveryAddress.City.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
            // The UF is uppercased and kept to 2 characters, as in the recipient block.
            this.DeliveryStateUF = !string.IsNullOrEmpty(this._invoice.DeliveryAddress.State) ? this._invoice.DeliveryAddress.State.RemoveSpecialCharacters().ToUpper().FormatMaxLength(2, true) : string.Empty;
            // The official name is copied as is, without the cleaning or length cap the address
            // fields get.
            this.DeliveryName = !string.IsNullOrEmpty(this._invoice.PersonInvoice.OfficialName) ? this._invoice.PersonInvoice.OfficialName : string.Empty;
            this.DeliveryZipcode = !string.IsNullOrEmpty(this._invoice.DeliveryAddress.Zipcode) ? this._invoice.DeliveryAddress.Zipcode.RemoveSpecialCharacters().FormatMaxLength(8).PadLeft(8, '0') : string.Empty;
            // A phone is kept only when it has 10 or 11 characters after cleaning and is not "0";
            // "(11) 98765-4321" cleans to 11 digits and is kept.
            this.DeliveryPhone = !string.IsNullOrEmpty(this._invoice.PersonInvoice.Phone) && (this._invoice.PersonInvoice.Phone != "0") &&
                                 (this._invoice.PersonInvoice.Phone.RemoveSpecialCharacters().Length == 10 || this._invoice.PersonInvoice.Phone.RemoveSpecialCharacters().Length == 11) ?
                                this._invoice.PersonInvoice.Phone.RemoveSpecialCharacters().FormatMaxLength(14) :
                                string.Empty;
            this.DeliveryEmail = !string.IsNullOrEmpty(this._invoice.PersonInvoice.Email) ? this._invoice.PersonInvoice.Email : string.Empty;
            // The IE is copied unformatted, unlike the recipient IE, which goes through
            // ValidationTools.FormatIe.
            this.DeliveryIe = !string.IsNullOrEmpty(this._invoice.PersonInvoice.Ie) ? this._invoice.PersonInvoice.Ie : string.Empty;
        }
        #endregion
    }
}
