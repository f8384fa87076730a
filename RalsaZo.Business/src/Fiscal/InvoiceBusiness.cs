/*
 * Business logic for fiscal invoices: loading them, normalizing their CPF/CNPJ fields, saving
 * control records, recalculating taxes and building an invoice from an order. Most methods create
 * a new InvoiceDataAccess bound to this instance's installAttributes and logger on every call and
 * delegate to it. GetWithXmls loads an invoice, runs AfterGetInvoice, passes every document field
 * through FixCnpjCpf and fills company data when needed. BuildInvoice loads the order, person,
 * company and tax and CFOP tables, validates the CFOP and looks for invoices already tied to the
 * order. It then picks the number and series and hands everything to BuildInvoiceAutonomus, saving
 * the result only in the UseExisting and Validation modes. RecalculateInvoiceTax filters the tax
 * matrix, runs CalcItemTax and saves the invoice.
 */
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.ZenvoVo;
using RalsaZo.Models.Person;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalsaZo.Extensions;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Common;
using RalsaZo.Models.Common;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Models.Tax;

namespace RalsaZo.Business.Fiscal {

    public partial class InvoiceBusiness {

        #region Get Methods
        /// <summary>
        /// Recupera os dados da nota fiscal a partir do Id Offline
        /// </summary>
        /// <param name="offlineID">Id offline da Nota Fiscal.
        /// No ERP usualmente montado pelo ID do usuario + ID do despositivo</param>
        /// <returns>Nota Fiscal recuperada</returns>
        public Invoice GetInvoiceByOfflineID(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, string offlineID) {
            // The lookup key is the model, the origin and the offline ID taken together; the same
            // offline ID under another model or origin is a different invoice.
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).GetInvoiceByOfflineID(invoiceModel, origin, offlineID);
        }

        public Invoice GetInvoiceByOriginKey(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, Int64 originKey) {
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).GetInvoiceByOriginKey(invoiceModel, origin, originKey);
        }

        /// <summary>
        /// Same key as GetInvoiceByOfflineID, but only the numeric invoice ID comes back, without
        /// loading the whole invoice.
        /// </summary>
        public int GetInvoiceIDByOfflineID(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, string offlineID) {
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).GetInvoiceIDByOfflineID(invoiceModel, origin, offlineID);
        }

        /// <summary>
        /// Every argument, including the nullable inHomologation flag that defaults to false, goes
        /// unchanged to the data access call, and its int result is returned as is.
        /// </summary>
        public int CheckExistInvoiceIssuedByInvoiceNumber(int invoiceID, string companyCNPJ, int invoiceModel, string invoiceSerie, Int64 invoiceNumber, string danfe, bool? inHomologation = false) {
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).CheckExistInvoiceIssuedByInvoiceNumber(invoiceID, companyCNPJ, invoiceModel, invoiceSerie, invoiceNumber, danfe, inHomologation);
        }

        /// <summary>
        /// Returns the raw invoice for a model, origin and order, without the AfterGetInvoice call
        /// or the document normalization that GetWithXmls applies.
        /// </summary>
        public Invoice GetFromModelOriginOrder(InvoiceModelEnum invoiceModel, InvoiceOriginEnum invoiceOrigin, int orderId) {
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).GetFromModelOriginOrder(invoiceModel, invoiceOrigin, orderId);
        }

        /// <summary>
        /// A null result from the data access layer passes straight through, and none of the steps
        /// below run.
        /// </summary>
        public RalsaZo.Models.Fiscal.Invoice GetWithXmls(InvoiceModelEnum invoiceModel, InvoiceOriginEnum invoiceOrigin, int orderID) {
            RalsaZo.Models.Fiscal.Invoice invoice = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).GetFromModelOriginOrder(invoiceModel, invoiceOrigin, orderID);
            if (invoice != null) {
                // AfterGetInvoice runs before the fixes below, so any document values it sets are
                // normalized too.
                this.AfterGetInvoice(invoice);

                if (invoice.InvoiceCarrier != null) {
                    // FixCnpjCpf throws InvalidOperationException when the digits are neither a
                    // valid CPF nor a valid CNPJ, so one bad stored document makes the whole load
                    // fail.
                    invoice.InvoiceCarrier.CnpjCpf = this.FixCnpjCpf(invoice.InvoiceCarrier.CnpjCpf);
                }

                if (invoice.Company != null) {
                    invoice.Company.Cnpj = this.FixCnpjCpf(invoice.Company.Cnpj);
                    // The company's SourceID is replaced with the current installation's SourceId,
                    // whatever was stored.
                    invoice.Company.SourceID = this.installAttributes.SourceId;
                }

                if (invoice.PersonInvoice != null) {
                    invoice.PersonInvoice.Cnpj = this.FixCnpjCpf(invoice.PersonInvoice.Cnpj);
                    invoice.PersonInvoice.Cpf = this.FixCnpjCpf(invoice.PersonInvoice.Cpf);
                }

                // No null guard is needed here because FixCnpjCpf turns null or empty input into
                // String.Empty.
                invoice.DeliveryCnpjCpf = FixCnpjCpf(invoice.DeliveryCnpjCpf);
                invoice.RemoveCnpjCpf = FixCnpjCpf(invoice.RemoveCnpjCpf);

                // A TaxRegimeID of 0 is treated as missing, and the company data is filled from a
                // freshly loaded full company record.
                if (invoice.TaxRegimeID == 0) {
                    Company company = new RalsaZo.DataAccess.Person.CompanyDataAccess(this.installAttributes, this.logger).GetFull();
                    this.FillCompanyData(invoice, company);
                }

                // An invoice that is not issued comes back with InvoiceNumber 0, whatever number
                // was stored.
                if (!invoice.Issued) {
                    invoice.InvoiceNumber = 0;
                }
            }
            return invoice;
        }

        /// <summary>
        /// This overload loads by invoice ID and runs only AfterGetInvoice: no CPF/CNPJ
        /// normalization, no company fill and no number reset.
        /// </summary>
        public RalsaZo.Models.Fiscal.Invoice GetWithXmls(int invoiceID) {
            RalsaZo.Models.Fiscal.Invoice invoice = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).Get(invoiceID);
            if (invoice != null) {
                this.AfterGetInvoice(invoice);
            }
            return invoice;
        }

        /// <summary>
        /// BeforeSaveInvoiceControl runs on both paths; an InvoiceControlID of 0 marks a record
        /// that has not been stored yet.
        /// </summary>
        public void SaveInvoiceControl(InvoiceControl invoiceControl) {
            this.BeforeSaveInvoiceControl(invoiceControl);
            if (invoiceControl.InvoiceControlID == 0) {
                this.InvoiceControlInsert(invoiceControl);
            } else {
                this.InvoiceControlUpdate(invoiceControl);
            }
        }

        public void InvoiceControlInsert(InvoiceControl invoiceControl) {
            // The ID returned by the insert is written back to the object, so a later
            // SaveInvoiceControl with the same object takes the update path.
            invoiceControl.InvoiceControlID = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).InvoiceControlInsert(
                    invoiceControl.InvoiceID,
                    invoiceControl.IssueDate,
                    invoiceControl.SendStatusID,
                    invoiceControl.SendStatusName,
                    invoiceControl.Receipt,
                    invoiceControl.LastResponse,
                    invoiceControl.LastResponseCode,
                    invoiceControl.Xml,
                    invoiceControl.XmlUrl,
                    invoiceControl.ApplicationID,
                    invoiceControl.UseDesktop,
                    invoiceControl.CertificateValidity,
                    invoiceControl.CertificateIssuer,
                    invoiceControl.CertificateType,
                    invoiceControl.CertificateSubject
            );
        }

        public void InvoiceControlUpdate(InvoiceControl invoiceControl) {
            // The value returned by the update also replaces InvoiceControlID, so the object keeps
            // whatever ID the data access layer reports.
            invoiceControl.InvoiceControlID = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).InvoiceControlUpdate(
                invoiceControl.InvoiceControlID,
                invoiceControl.InvoiceID,
                invoiceControl.IssueDate,
                invoiceControl.SendStatusID,
                invoiceControl.SendStatusName,
                invoiceControl.Receipt,
                invoiceControl.LastResponse,
                invoiceControl.LastResponseCode,
                invoiceControl.Xml,
                invoiceControl.XmlUrl,
                invoiceControl.ApplicationID,
                invoiceControl.UseDesktop,
                invoiceControl.CertificateValidity,
                invoiceControl.CertificateIssuer,
                invoiceControl.CertificateType,
                invoiceControl.CertificateSubject
            );
        }

        /// <summary>
        /// Insert only: BeforeSaveInvoiceManifestControl runs first, then the new ID is stored on
        /// the object; there is no update path.
        /// </summary>
        public void InvoiceManifestControlInsert(InvoiceManifestControl invoiceManifestControl) {
            this.BeforeSaveInvoiceManifestControl(invoiceManifestControl);
            invoiceManifestControl.InvoiceManifestControlID = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).InvoiceManifestControlInsert(invoiceManifestControl);
        }

        public InvoiceValidationStatus InvoiceValidationStatusGet(int invoiceID) {
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).InvoiceValidationStatusGet(invoiceID);
        }

        /// <summary>
        /// These three lookups differ only in the source record they key on: a sale order, a coupon
        /// or another invoice.
        /// </summary>
        public OrderValidationStatus OrderValidationStatusGetFromSaleOrder(int saleOrderID) {
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).OrderValidationStatusGetFromSaleOrder(saleOrderID);
        }

        public OrderValidationStatus OrderValidationStatusGetFromCoupon(int couponID) {
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).OrderValidationStatusGetFromCoupon(couponID);
        }

        public OrderValidationStatus OrderValidationStatusGetFromOtherInvoice(int otherInvoiceID) {
            return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).OrderValidationStatusGetFromOtherInvoice(otherInvoiceID);
        }

        /// <summary>
        /// The whole invoice object is passed along with the new origin key and origin ID.
        /// </summary>
        public void UpdateInvoiceOriginKey(RalsaZo.Models.Fiscal.Invoice Invoice, Int64 originKey, int originID) {
            new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).UpdateInvoiceOriginKey(Invoice, originKey, originID);
        }
        #endregion Get Methods

        #region Update Methods
        /// <summary>
        /// The DANFE value is written through without any check at this layer.
        /// </summary>
        public void UpdateInvoiceDanfe(int invoiceID, string invoiceDanfe) {
            new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).UpdateInvoiceDanfe(invoiceID, invoiceDanfe);

        }

        /// <summary>
        /// The number is an int here, while BuildInvoice and the Invoice model carry it as Int64.
        /// </summary>
        public void UpdateInvoiceNumber(int invoiceID, int invoiceNumber, string invoiceSerie) {
            new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).UpdateInvoiceNumber(invoiceID, invoiceNumber, invoiceSerie);
        }
        #endregion Update Methods

        #region Auxiliary

        /// <summary>
        /// Normalizes a CPF or CNPJ to its digits with leading zeros. Input of up to 11 digits is
        /// tried as a CPF first, and anything else, or anything that fails the CPF check, is tried
        /// as a 14-digit CNPJ. Null or empty input gives String.Empty, and a value that fails both
        /// checks throws.
        /// </summary>
        public string FixCnpjCpf(string cnpjCpf) {
            if (String.IsNullOrEmpty(cnpjCpf)) {
                return String.Empty;
            }

            // The digits go through an Int64 and ToString, which drops leading zeros: a CPF stored
            // as "01234567890" comes back as "1234567890", and the padding below restores the
            // zeros.
            var strCnpj = CleanCnpjCpf(Parser.ToInt64(Text.GetNumericCharacters(cnpjCpf)).ToString());
            // CleanCnpjCpf turns all-zero results into an empty string, which is returned here
            // instead of being validated.
            if (String.IsNullOrEmpty(strCnpj)) {
                return strCnpj;
            }

            // A 10-digit result is padded to 11 and checked as a CPF. If that check fails, it
            // falls through and is padded to 14 for the CNPJ check. A result longer than 14 digits
            // is not shortened by PadLeft, so IsCnpj decides on it as is.
            if (strCnpj.Length <= 11) {
                strCnpj = strCnpj.PadLeft(11, '0');
                if (Validation.IsCpf(strCnpj)) {
                    return strCnpj;
                }
            }

            //cpf completa com 0 a esquerda preenchendo para validar cnpj completo
            strCnpj = strCnpj.PadLeft(14, '0');
            if (!Validation.IsCnpj(strCnpj)) {
                // The message quotes the caller's original input, not the normalized digits.
                throw new System.InvalidOperationException(String.Format("CPF ou CNPJ {0} inválido", cnpjCpf));
            }

            return strCnpj;
        }

        /// <summary>
        /// Returns String.Empty for eleven zeros, fourteen zeros or a single "0", and otherwise
        /// returns the input unchanged.
        /// </summary>
        public string CleanCnpjCpf(string cnpjCpf) {
            if (cnpjCpf == String.Empty.PadLeft(11, '0') ||
                cnpjCpf == String.Empty.PadLeft(14, '0') ||
                cnpjCpf == "0") {
                return String.Empty;
            }
            return cnpjCpf;
        }

        #endregion Auxiliary

        /// <summary>
        /// Atualiza o calculo
        /// </summary>
        public void RecalculateInvoiceTax(Invoice invoice) {
            // NFS-e invoices are skipped entirely: nothing is recalculated or saved.
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe) {
                return;
            }

            IList<ITaxCalcInvoice> taxMatrix = CastITaxCalculationInvoice(new DataAccess.Tax.TaxCalcDataAccess(this.installAttributes, this.logger).List());
            RalsaZo.Models.Location.AddressCode addressCodeClient = null;
            // The client's address code is looked up only when both city and state are filled, and
            // otherwise stays null.
            if (!String.IsNullOrEmpty(invoice.BillingAddress.City) && !String.IsNullOrEmpty(invoice.BillingAddress.State)) {
                addressCodeClient = new RalsaZo.DataAccess.Location.LocationDataAccess(this.installAttributes, this.logger).AddressCodeGet(invoice.BillingAddress.City, invoice.BillingAddress.State, invoice.BillingAddress.Country);
            }

            // For every model except NFC-e, only rules with no state or with the client's state
            // are kept.
            if (invoice.InvoiceModel != (int)InvoiceModelEnum.NFCe) {
                taxMatrix = taxMatrix.Where(a => a.StateID == null || a.StateID == addressCodeClient._id_state).ToList();
            }

            // A rule is kept if it has no start date, or has started and has no end date, or has
            // an end date of now or later. With now at the 10th, a rule starting on the 1st with
            // no end stays, and one that ended on the 5th is dropped.
            taxMatrix = taxMatrix.Where(a => (a.StartDate == null || (a.StartDate.Value <= this.installAttributes.GetNow() && a.EndDate == null) || (a.EndDate.HasValue && a.EndDate.Value >= this.installAttributes.GetNow()))).ToList();

            // The ToList calls are needed because the removals change taxMatrix; removing items
            // while iterating the Where over the same list would throw.
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe) {
                // NFCe NÃO pode ter tributação de IPI, PIS e COFINS - seleciona (compatibilidade/integridade) mas remove da lista
                taxMatrix.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS && Parser.ToInt32(x.TaxCstCode) != 102 && Parser.ToInt32(x.TaxCstCode) != 103 && Parser.ToInt32(x.TaxCstCode) != 300 && Parser.ToInt32(x.TaxCstCode) != 500).ToList().ForEach(x => taxMatrix.Remove(x));
                // ICMS rules whose CST parses to anything other than 102, 103, 300 or 500 were
                // dropped by the line above; this line drops every PIS, COFINS and IPI rule.
                taxMatrix.Where(x => x.TaxTributeID == (int)EnumTaxTribute.COFINS || x.TaxTributeID == (int)EnumTaxTribute.PIS || x.TaxTributeID == (int)EnumTaxTribute.IPI).ToList().ForEach(x => taxMatrix.Remove(x));
            }

            // The invoice returned by CalcItemTax replaces the local reference and is then saved.
            invoice = new InvoiceIssuerBusiness(this.installAttributes, this.logger).CalcItemTax(invoice);
            this.SaveInvoice(invoice);
        }

        /// <summary>
        /// The optional arguments, such as the contingency, intermediary, return access key and
        /// shipping type values and skipCalc, are passed unchanged to BuildInvoiceAutonomus.
        /// </summary>
        public Invoice BuildInvoice(InvoiceGenerationModeEnum generationMode, InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, int orderID, int emissionCode, string additionalInformation = null, DateTime? contingencyDateTime = null, string contingencyReason = null, int? consumerPresenceCode = null, int? IntermediaryCode = null, string IntermediaryCNPJ = null, string IntermediaryIdentification = null, bool skipCalc = false, string returnAccessKey = null, int? shippingTypeID = null, int? emissionCodeNFeService = null) {
            // The order is resolved by origin, so the same orderID means different records for
            // sales, coupons, fiscal orders or other invoices.
            RalsaZo.Models.ZenvoVo.Order order = new RalsaZo.DataAccess.Fiscal.InvoiceIssuerDataAccess(this.installAttributes, this.logger).GetInvoiceOrder(origin, orderID);
            PersonInvoice personInvoice = null;
            if (order.PersonID.HasValue) {
                personInvoice = new RalsaZo.DataAccess.Person.PersonInvoiceDataAccess(this.installAttributes, this.logger).GetForInvoice(order.PersonID.Value);
            }

            // A missing ICMS contributor type defaults to NotContributor before the check below.
            if (personInvoice != null) {
                if (!personInvoice.IcmsContributorTypeID.HasValue) {
                    personInvoice.IcmsContributorTypeID = (int)IcmsContributorType.NotContributor;
                }
            }

            // This runs after the default above, so TaxPayerIndividual can still set a person to
            // Contributor.
            if (personInvoice != null) {
                if (this.TaxPayerIndividual(personInvoice)) {
                    personInvoice.IcmsContributorTypeID = (int)IcmsContributorType.Contributor;
                }
            }

            Company company = new RalsaZo.DataAccess.Person.CompanyDataAccess(this.installAttributes, this.logger).GetFull();
            RalsaZo.DataAccess.Tax.TaxCalcDataAccess taxCalcDataAccess = new RalsaZo.DataAccess.Tax.TaxCalcDataAccess(this.installAttributes, this.logger);
            IList<ITaxCalcInvoice> taxMatrix = CastITaxCalculationInvoice(taxCalcDataAccess.List());

            StringBuilder ncmIds = new StringBuilder();
            // Builds a comma list with a trailing comma: items with NCM IDs 5 and 8 give "5,8,",
            // and no items give an empty string.
            order.Items.ForEach(x => ncmIds.AppendFormat("{0},", x.NcmID));
            // IBPT rates are looked up by the state name of the company's billing address, not the
            // client's.
            IList<ITaxIBPTInvoice> ibptTaxes = CastITaxIBPTInvoice(taxCalcDataAccess.SearchIbptTax(company.BillingAddress.StateName, ncmIds.ToString()));
            RalsaZo.DataAccess.Tax.TransactionNatureDataAccess transactionNatureDataAccess = new RalsaZo.DataAccess.Tax.TransactionNatureDataAccess(this.installAttributes, this.logger);
            IList<ITransactionNatureInvoice> transactionNatures = CastITransactionNatureInvoice(transactionNatureDataAccess.List());
            var transactionNatureTaxCFOPs = CastITransactionNatureTaxCfopInvoice(transactionNatureDataAccess.TransactionNatureCfopList());
            var transactionNatureTaxCfopItems = CastITransactionNatureTaxCfopItemInvoice(transactionNatureDataAccess.GetCfopItemList());

            //Validação CFOP
            if (invoiceModel != InvoiceModelEnum.NFSe) {
                // NFS-e skips both checks. Otherwise an emissionCode of 0 or less throws "não
                // informado", and a positive code that matches no TransactionNatureTaxCfopID
                // throws "não encontrado".
                if (emissionCode <= 0) {
                    throw new System.InvalidOperationException(String.Format("CFOP não informado (id_transaction_nature_tax_cfop={0})", emissionCode));
                }

                if (transactionNatureTaxCFOPs.FirstOrDefault(a => a.TransactionNatureTaxCfopID == emissionCode) == null) {
                    throw new System.InvalidOperationException(String.Format("CFOP não encontrado (id_transaction_nature_tax_cfop={0})", emissionCode));
                }
            }

            //Consultando se já existe alguma nota de pedidos/cupons e invoices (mesmo modelo)
            List<OrderInvoiceKeysOnly> orderInvoices = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).OrderInvoiceKeysOnlyList(origin, order.OrderID, invoiceModel);
            Invoice invoice = null;

            // An existing invoice blocks or short-circuits the build only if its status is
            // Autorized, Cancelled or Inutilized, its transaction nature matches that of the
            // emission CFOP, and it has the same model.
            if (orderInvoices != null && orderInvoices.Count > 0) {
                RalsaZo.Models.Fiscal.ITransactionNatureTaxCfopInvoice transactionNatureTaxCFOP = transactionNatureTaxCFOPs.FirstOrDefault(a => a.TransactionNatureTaxCfopID == emissionCode);

                if (orderInvoices.Exists(a => (a.SendStatusID == (int)InvoiceSendStatusEnum.Autorized || a.SendStatusID == (int)InvoiceSendStatusEnum.Cancelled || a.SendStatusID == (int)InvoiceSendStatusEnum.Inutilized) && transactionNatureTaxCFOP != null && a.TransactionNatureID == transactionNatureTaxCFOP.TransactionNatureID && a.InvoiceModel == (int)invoiceModel)) {
                    // In any other generation mode, the blocking check above is ignored and the
                    // build goes on.
                    if (generationMode == InvoiceGenerationModeEnum.UseExisting || generationMode == InvoiceGenerationModeEnum.Validation) {
                        // Each case reads the first entry in the list, whichever entry matched the
                        // Exists test. Fiscal and Sales return that invoice only when it is
                        // Autorized or Cancelled and throw otherwise. Coupon returns it in any
                        // status. OtherInvoice and any other origin always throw.
                        switch (origin) {
                            case InvoiceOriginEnum.Fiscal:
                                RalsaZo.Models.Fiscal.Invoice invoiceExisting = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).Get(orderInvoices.First().InvoiceID);
                                if (invoiceExisting.SendStatusID == (int)InvoiceSendStatusEnum.Autorized || invoiceExisting.SendStatusID == (int)InvoiceSendStatusEnum.Cancelled) {
                                    return invoiceExisting;
                                }
                                throw new System.InvalidOperationException(String.Format("Já existe uma Nota Enviada/Cancelada para a O.S. ID: {0}, não pode ser gerada outra", order.OrderID));
                            case InvoiceOriginEnum.Sales:
                                RalsaZo.Models.Fiscal.Invoice existingSalesInvoice = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).Get(orderInvoices.First().InvoiceID);
                                if (existingSalesInvoice.SendStatusID == (int)InvoiceSendStatusEnum.Autorized || existingSalesInvoice.SendStatusID == (int)InvoiceSendStatusEnum.Cancelled) {
                                    return existingSalesInvoice;
                                }
                                throw new System.InvalidOperationException(String.Format("Já existe uma Nota Enviada/Cancelada para o Pedido ID: {0}, não pode ser gerada outra", order.OrderID));
                            case InvoiceOriginEnum.Coupon:
                                var existingInvoiceID = orderInvoices.First().InvoiceID;
                                return new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).Get(existingInvoiceID);
                            case InvoiceOriginEnum.OtherInvoice:
                                throw new System.InvalidOperationException(String.Format("Já existe uma Nota Enviada/Cancelada para o Invoice ID: {0}, não pode ser gerada outra", order.OrderID));
                            default:
                                throw new System.InvalidOperationException(String.Format("Já existe uma Nota Enviada/Cancelada para o Pedido/Cupom/Invoice ID: {0}, não pode ser gerada outra", order.OrderID));
                        }
                    }
                }

                // Any entry with the same model makes the build reuse the first listed invoice
                // instead of starting from nothing; a failed reload throws.
                if (orderInvoices.Exists(a => a.InvoiceModel == (int)invoiceModel)) {
                    Int32 invoiceID = orderInvoices.First().InvoiceID;
                    invoice = new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(this.installAttributes, this.logger).Get(invoiceID);
                    if (invoice == null) {
                        throw new System.InvalidOperationException(String.Format("Não foi possível obter a Invoice id={0} pelo método de listagem, embora tenha sido identificado que existe uma invoice com esse ID associado a este Pedido/Cupom/OtherInvoice.", invoiceID));
                    }
                    // Each document is normalized as in GetWithXmls, and FixCnpjCpf throws for a
                    // stored value that fails both the CPF and the CNPJ check.
                    invoice.InvoiceCarrier.CnpjCpf = this.FixCnpjCpf(invoice.InvoiceCarrier.CnpjCpf);
                    invoice.Company.Cnpj = this.FixCnpjCpf(invoice.Company.Cnpj);
                    invoice.PersonInvoice.Cnpj = this.FixCnpjCpf(invoice.PersonInvoice.Cnpj);
                    invoice.PersonInvoice.Cpf = this.FixCnpjCpf(invoice.PersonInvoice.Cpf);
                    invoice.DeliveryCnpjCpf = this.FixCnpjCpf(invoice.DeliveryCnpjCpf);
                    invoice.RemoveCnpjCpf = this.FixCnpjCpf(invoice.RemoveCnpjCpf);
                }
            }

            // These defaults of number 1 and series 1 remain only for CF-e invoices with no issued
            // invoice to reuse.
            Int64 invoiceNumber = 1;
            Int32 invoiceSerie = 1;
            string invoiceSerieNfse = null;
            bool isNfse = false;
            //Se a invoice que veio (gerada nas tabelas) for válida (já tenha sido gerado o número, aí depois da validação será preenchido o ID novamente)
            if (invoice != null && invoice.Issued && invoice.InvoiceNumber.GetValueOrDefault() != 0) {
                invoiceNumber = invoice.InvoiceNumber.GetValueOrDefault();
                invoiceSerie = Parser.ToInt32(invoice.InvoiceSerie);
            } else if (invoiceModel != InvoiceModelEnum.CFe) {
                //Se a invoice que veio (gerada nas tabelas) for inválida (ou só atualização da validação), ou apenas geração
                var nextInvoiceNumber = this.GenerateInvoiceNumber(generationMode == InvoiceGenerationModeEnum.UseExisting, (int)invoiceModel, false, order.InHomologation);
                invoiceNumber = nextInvoiceNumber.InvoiceNumberToUse;
                invoiceSerie = nextInvoiceNumber.InvoiceSerie;
                invoiceSerieNfse = nextInvoiceNumber.InvoiceSerieNfse;
                isNfse = nextInvoiceNumber.InvoiceType == "NFS-e";

                // A reused invoice that was not validly issued takes the newly generated number
                // and series.
                if (invoice != null) {
                    invoice.InvoiceNumber = invoiceNumber;
                    invoice.InvoiceSerie = invoiceSerie.ToString();
                }
            }

            if (company.RuralProducer && (!String.IsNullOrEmpty(company.CPF))) {
                // For a rural producer with a CPF, series 920 to 969 inclusive puts the CPF in the
                // CNPJ field: series 920 qualifies, 970 does not. Only the in-memory company
                // object changes.
                if (invoiceSerie >= 920 && invoiceSerie <= 969) {
                    company.CNPJ = company.CPF;
                }
            }

            List<RalsaZo.Models.Configuration.FiscalInvoiceDownloadAllowed> invoiceDownloadAllowed = new Configuration.FiscalBusiness(installAttributes, this.logger).GetInvoiceDownloadAllowed();
            // The download-allowed list is kept only for NF-e and NFC-e; other models pass null to
            // the cast.
            if (invoiceModel != InvoiceModelEnum.NFe && invoiceModel != InvoiceModelEnum.NFCe) {
                invoiceDownloadAllowed = null;
            }
            Invoice result = this.BuildInvoiceAutonomus(generationMode, invoiceModel, origin, order, invoiceNumber, isNfse ? invoiceSerieNfse : invoiceSerie.ToString(), personInvoice, company, taxMatrix, transactionNatureTaxCFOPs, transactionNatures, transactionNatureTaxCfopItems, ibptTaxes, emissionCode, emissionCodeNFeService, additionalInformation, contingencyDateTime, contingencyReason, invoice, consumerPresenceCode, IntermediaryCode, IntermediaryCNPJ, IntermediaryIdentification, shippingTypeID, skipCalc, returnAccessKey, this.CastIFiscalInvoiceDownloadAllowedInvoice(invoiceDownloadAllowed));
            // Only UseExisting and Validation save the built invoice; in other modes the caller
            // receives an unsaved invoice.
            if (generationMode == InvoiceGenerationModeEnum.UseExisting || generationMode == InvoiceGenerationModeEnum.Validation) {
                this.SaveInvoice(result);
            }
            return result;
        }

    }

}
