/*
 * Turns synchronized offline POS operations into server records. It builds coupon payments and
 * their installments from payment transactions, refreshes item costs, and reconciles the invoice
 * JSON carried by an operation with stored invoices and their send, inquire and cancel status. It
 * also saves POS operations with their payment details, plus financial-close entries when the
 * operation is a close. All methods share installAttributes, logger and the cached item, item-unit
 * and user lists. Invoice item units and IDs are resolved before an invoice is saved. A POS
 * operation is first looked up by its offline ID, so syncing the same operation again returns the
 * stored ID and saves nothing.
 */
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Pos;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Sync;
using RalsaZo.Utils;
using RalsaZo.Utils.ZenvoVoHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using PaymentType = RalsaZo.Models.Sync.PaymentType;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        /// <summary>
        /// Método para preencher os pagamentos do cupom utilizando os dados da transação de pagamento (Transaction)
        /// </summary>
        /// <param name="coupon">Objeto do cupom</param>
        /// <param name="listTransactions">Dados da transação de pagamento</param>
        private void FillCouponPaymentsUsingOperationTransactions(ref Coupon coupon, List<Transaction> listTransactions)
        {
            // A null list leaves coupon.Payments untouched, while an empty list replaces it with
            // an empty payment list.
            if (listTransactions == null)
                return;

            // Payments are rebuilt from scratch on every call, so any payments already on the
            // coupon are discarded.
            coupon.Payments = new List<CouponPayment>();

            foreach (var trans in listTransactions)
            {
                // A canceled transaction yields no payment and no installments.
                if (trans.IsCanceled)
                    continue;

                PaymentType paymentType = trans.PaymentType;

                if (paymentType == null)
                    throw new InvalidOperationException(string.Format("PaymentType do objeto Transaction ID={0} não preenchido", trans.ID));

                PaymentCondition paymentCondition = trans.PaymentCondition;

                // When the transaction carries no condition, one is looked up by payment type ID;
                // if that lookup also fails, the next check throws.
                if (paymentCondition == null)
                    paymentCondition = GetPaymentCondition(paymentType.ID);

                if (paymentCondition == null)
                    throw new InvalidOperationException(string.Format("PaymentCondition do objeto Transaction ID={0} inválido", trans.ID));

                CouponPayment payment = new CouponPayment();

                payment.CouponPaymentID = 0;
                payment.CouponID = 0;
                payment.DatePayment = coupon.IssueDate;
                payment.Description = paymentType.Name;
                // GetValue returns a double, which is converted to decimal for storage.
                payment.PaymentValue = (decimal)trans.GetValue();
                payment.InstallmentCount = paymentCondition.NuInstallments;
                // int.Parse throws when the payment type ID is not numeric; the same applies to
                // the condition ID below.
                payment.PaymentTypeID = int.Parse(paymentType.ID);
                payment.PaymentType = new RalsaZo.Models.Financial.PaymentType()
                {
                    PaymentTypeID = Convert.ToInt32(trans.PaymentType.ID),
                    Name = trans.PaymentType.Name,
                    EcfAlias = trans.PaymentType.ECFAlias
                };
                payment.PaymentConditionID = int.Parse(paymentCondition.ID);
                // IsCredit is stored as -1 for a debit transaction and 1 otherwise.
                payment.IsCredit = trans.IsDebit ? -1 : 1;
                payment.OfflineID = trans.ID.ToString();
                payment.TEFData = trans.TEFData;
                payment.Installments = new List<CouponInstallment>();
                payment.TransactionCpfCnpj = trans.TransactionCpfCnpj;
                payment.PaymentExternalCode = trans.PaymentExternalCode;

                // The rounding is the cent difference between the rounded installments and the
                // real total. For 100.00 in 3 installments: 100/3 rounds to 33.33, times 3 is
                // 99.99, and minus 100 gives -0.01.
                double rounding = Math.Round(Math.Round(trans.GetValue() / paymentCondition.NuInstallments, 2) * paymentCondition.NuInstallments - trans.GetValue(), 2);
                // With zero installments the division yields infinity, but the loop below never
                // runs, so the payment gets no installments.
                double installmentSum = Math.Round(trans.GetValue() / paymentCondition.NuInstallments, 2);
                // The first due date is the issue date plus DaysFirstInterval, and each later one
                // adds DaysInterval. With 30 and 30, the dates are issue +30, +60 and +90 days.
                DateTime dateInterval = coupon.IssueDate.AddDays(paymentCondition.DaysFirstInterval);

                for (int i = 1; i <= payment.InstallmentCount; i++)
                {
                    CouponInstallment installment = new CouponInstallment();

                    installment.CouponInstallmentID = 0;
                    installment.CouponPaymentID = 0;
                    installment.ExpireDate = dateInterval;
                    // Every installment carries the full payment value here, not just its own
                    // share.
                    installment.TotalPaymentValue = payment.PaymentValue;
                    installment.Description = string.Format("PARCELA {0}/{1}", i, payment.InstallmentCount);
                    installment.Number = i;
                    // UpdateDate comes from the installation clock with the time part stripped.
                    installment.UpdateDate = installAttributes.GetNow().Date;
                    installment.OfflineID = payment.OfflineID;

                    // The first installment absorbs the rounding difference. In the 100.00 example
                    // it becomes 33.33 - (-0.01) = 33.34, the others are 33.33, and the sum is
                    // exactly 100.00.
                    if (i == 1)
                        installment.Value = (decimal)(installmentSum - rounding);
                    else
                        installment.Value = (decimal)installmentSum;

                    payment.Installments.Add(installment);
                    dateInterval = dateInterval.AddDays(paymentCondition.DaysInterval);
                }

                coupon.Payments.Add(payment);
            }
        }

        /// <summary>
        /// Atualiza o custo dos itens do cupom
        /// </summary>
        /// <param name="coupon">Cupom a ser atualizado</param>
        private void UpdateCouponItemsCost(ref Coupon coupon)
        {
            // Costs come from the cached item list, searched linearly for each coupon item. Items
            // with no match keep their current cost.
            var listItems = ListItemsWithCache();

            foreach (var item in coupon.Items)
            {
                var compatibleItem = listItems.FirstOrDefault(x => x.ItemID == item.ItemID);

                if (compatibleItem != null)
                    item.Cost = (decimal)compatibleItem.CostValue;
            }

        }

        /// <summary>
        /// Verifica se a invoice já existe (inserida em operações anteriores), se já existir, não salva novamente
        /// </summary>
        /// <param name="operation">Operação que está sendo sincronizada</param>
        /// <param name="coupon">Cupom</param>
        private void CheckCouponInvoice(RalsaZo.Models.Sync.Operation operation, Coupon coupon)
        {
            // An operation without invoice JSON has nothing to reconcile.
            if (string.IsNullOrEmpty(operation.InvoiceJson))
                return;

            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            var invoiceIssuerBusiness = new InvoiceIssuerBusiness(installAttributes, logger);
            var idExistInvoice = 0;
            Invoice invoiceOperation = null;
            try
            {
                // A JSON that cannot be deserialized is logged and rethrown wrapped, which stops
                // the sync of this operation.
                invoiceOperation = JsonHelper.Deserialize<Invoice>(operation.InvoiceJson);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro ao deserializar o json da Invoice gerada em modo offline -- " + ex.Message, "OperationID=" + operation.ID + ", Invoice=" + JsonHelper.Serialize(invoiceOperation), MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Erro ao deserializar o json da Invoice gerada em modo offline -- OperationID=" + operation.ID + " -- " + ex.Message, ex);
            }
            try
            {
                // The lookup is tried by operation ID first, then by coupon ID when it returns 0.
                // A result of -1 takes the "already stored" branch below; any other value later
                // becomes the InvoiceID when the offline invoice has none.
                idExistInvoice = invoiceBusiness.ExistAnyInvoice((InvoiceModelEnum)invoiceOperation.InvoiceModel, InvoiceOriginEnum.Coupon, operation.ID);

                if (idExistInvoice == 0)
                    idExistInvoice = invoiceBusiness.ExistAnyInvoice((InvoiceModelEnum)invoiceOperation.InvoiceModel, InvoiceOriginEnum.Coupon, (int)coupon.CouponID);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro ao verificar se a nota já existe, para não salvar novamente -- " + ex.Message, "OperationID=" + operation.ID + ", Coupon=" + JsonHelper.Serialize(operation), MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Erro ao verificar se a nota já existe, para não salvar novamente -- OperationID=" + operation.ID + " -- " + ex.Message, ex);
            }

            // The stored invoice is searched by offline ID, then by origin key. If neither search
            // finds it, the method returns without any change.
            if (idExistInvoice == -1) // Já existe, não salva novamente
            {
                var invoiceDb = invoiceBusiness.GetInvoiceByOfflineID((InvoiceModelEnum)invoiceOperation.InvoiceModel, InvoiceOriginEnum.Coupon, operation.ID);

                if (invoiceDb is null)
                    invoiceDb = invoiceBusiness.GetInvoiceByOriginKey((InvoiceModelEnum)invoiceOperation.InvoiceModel, InvoiceOriginEnum.Coupon, coupon.CouponID);

                if (invoiceDb is null)
                    return;

                // A cancellation is only propagated when the offline invoice is canceled and the
                // stored one is not. The save reuses the stored InvoiceID, so it updates that
                // record instead of adding a new one.
                if (invoiceOperation.Canceled)
                {
                    invoiceOperation.OriginKey = (int)coupon.CouponID;

                    if (!invoiceDb.Canceled && invoiceOperation.Canceled)
                    {
                        invoiceOperation.InvoiceID = invoiceDb.InvoiceID;
                        invoiceBusiness.SaveInvoice(invoiceOperation);
                        if (invoiceOperation.InvoiceControl == null)
                            invoiceOperation.InvoiceControl = new List<InvoiceControl>();
                        // The control entries are re-pointed to the stored invoice before
                        // filtering, so the InvoiceID test matches them all. Selection then rests
                        // on the status: Cancelado, or ErroValidacao with "cancelamento" in
                        // LastResponse.
                        invoiceOperation.InvoiceControl.ForEach(x => x.InvoiceID = invoiceOperation.InvoiceID);

                        List<InvoiceControl> invoiceControl = invoiceOperation.InvoiceControl.FindAll(x =>
                            x.InvoiceID == invoiceOperation.InvoiceID &&
                            (x.SendStatusID == (int)ResponseStatusEnum.Cancelado ||
                             (x.SendStatusID == (int)ResponseStatusEnum.ErroValidacao && x.LastResponse.Contains("cancelamento"))));

                        // With no cancel-related control entry, a successful cancel status is
                        // synthesized, using CancelXmlUrl as the received XML when it is present.
                        if (invoiceControl.Count == 0)
                        {
                            var cancelResponse = new CancelResponse
                            {
                                SentXml = null,
                                SentXmlUrl = null,
                                ReceivedXml = !string.IsNullOrWhiteSpace(invoiceOperation.CancelXmlUrl) ? invoiceOperation.CancelXmlUrl : null,
                                Success = true,
                                Message = "CF-e cancelado com sucesso!"
                            };
                            invoiceIssuerBusiness.SaveCancelStatus(invoiceOperation.InvoiceID, cancelResponse.CancelResponseToResponseInvoiceIssuer());
                        }
                        else
                        {
                            // Otherwise, the cancel-related entries are saved as they came from
                            // the offline device.
                            invoiceControl.ForEach(x => invoiceBusiness.SaveInvoiceControl(x));
                        }
                    }
                }

                // The origin key is set to the coupon ID just above whenever the invoice is
                // canceled. So this backfill of the stored invoice and its items only runs for a
                // non-canceled offline invoice that lacks an origin key.
                if (invoiceOperation.OriginKey == 0 && coupon.CouponID != 0)
                {
                    FillOriginKeyInInvoiceItem(invoiceDb, coupon);
                    invoiceBusiness.UpdateInvoiceOriginKey(invoiceDb, coupon.CouponID, (int)InvoiceOriginEnum.Coupon);
                }

                return;
            }

            // Units and item IDs are resolved before any save or origin-key update, so the stored
            // items point at server records.
            UpdateInvoiceItemUnits(invoiceOperation);
            UpdateInvoiceItemIds(invoiceOperation, coupon);

            if (invoiceOperation.OriginKey == 0 && coupon.CouponID != 0)
            {
                // Only an invoice that already has an ID gets its origin key updated in place. A
                // new invoice receives the key through the assignments below before it is saved.
                if (invoiceOperation.InvoiceID > 0)
                {
                    FillOriginKeyInInvoiceItem(invoiceOperation, coupon);
                    invoiceBusiness.UpdateInvoiceOriginKey(invoiceOperation, coupon.CouponID, (int)InvoiceOriginEnum.Coupon);
                }
            }

            invoiceOperation.OriginKey = (int)coupon.CouponID;
            invoiceOperation.OriginID = (int)InvoiceOriginEnum.Coupon;

            // The offline ID falls back to the operation ID, which is the same key
            // GetInvoiceByOfflineID uses above on a later sync.
            if (string.IsNullOrEmpty(invoiceOperation.OfflineID))
                invoiceOperation.OfflineID = operation.ID;

            // Only an invoice without an ID is saved. It takes idExistInvoice as its ID, which is
            // 0 when neither lookup found anything.
            if (invoiceOperation.InvoiceID == 0)
            {
                invoiceOperation.InvoiceID = idExistInvoice;
                invoiceBusiness.SaveInvoice(invoiceOperation);

                // With no control history, a successful send and inquire are recorded once any of
                // Issued, Protocol, Canceled or CancelProtocol shows that the invoice was issued.
                // A cancel status is added as well when it was canceled.
                if (invoiceOperation.InvoiceControl == null || invoiceOperation.InvoiceControl.Count == 0)
                {
                    if (invoiceOperation.Issued || !string.IsNullOrEmpty(invoiceOperation.Protocol) || invoiceOperation.Canceled || !string.IsNullOrEmpty(invoiceOperation.CancelProtocol))
                    {
                        var sendResponse = new SendResponse
                        {
                            SentXml = invoiceOperation.Xml,
                            SentXmlUrl = invoiceOperation.XmlUrl,
                            ReceivedXml = null,
                            Success = true
                        };
                        var inquireResponse = new InquireResponse
                        {
                            SentXml = null,
                            SentXmlUrl = null,
                            ReceivedXml = null,
                            Success = true,
                            Message = "CF-e emitido com sucesso!",
                            Code = 0
                        };

                        invoiceIssuerBusiness.SaveSendStatus(invoiceOperation, sendResponse.SendResponseToResponseInvoiceIsser(), ApplicationEnum.Pos);
                        invoiceIssuerBusiness.SaveInquireStatus(invoiceOperation, invoiceOperation.QRCode, inquireResponse.InquireResponseToResponseInvoiceIssuer(), ApplicationEnum.Pos);

                        if (invoiceOperation.Canceled || !string.IsNullOrEmpty(invoiceOperation.CancelProtocol))
                        {
                            var cancelResponse = new CancelResponse
                            {
                                SentXml = null,
                                SentXmlUrl = null,
                                ReceivedXml = !string.IsNullOrWhiteSpace(invoiceOperation.CancelXmlUrl) ? invoiceOperation.CancelXmlUrl : null,
                                Success = true,
                                Message = "CF-e cancelado com sucesso!"
                            };
                            invoiceIssuerBusiness.SaveCancelStatus(invoiceOperation.InvoiceID, cancelResponse.CancelResponseToResponseInvoiceIssuer());
                        }
                    }
                }
                else
                {
                    // Existing control entries are re-pointed to the saved InvoiceID before each
                    // one is stored.
                    invoiceOperation.InvoiceControl.ForEach(x => x.InvoiceID = invoiceOperation.InvoiceID);
                    invoiceOperation.InvoiceControl.ForEach(x => invoiceBusiness.SaveInvoiceControl(x));
                }
            }

            // An invoice issued in contingency and not yet authorized stops here, so it is neither
            // cancelled nor sent to partners.
            if (invoiceOperation.ContingencyDate.HasValue && !invoiceOperation.Issued)
                return;

            // A canceled coupon without a cancel XML URL has its cancellation completed against
            // the stored consumer invoice, when one is found. Failures are only logged, so the
            // partner send still runs.
            if (coupon.IsCanceled && string.IsNullOrWhiteSpace(invoiceOperation.CancelXmlUrl))
            {
                try
                {
                    var invoiceRetorno = invoiceBusiness.GetWithXmls(RalsaZo.Models.Fiscal.InvoiceModelEnum.ConsumerInvoice, RalsaZo.Models.Fiscal.InvoiceOriginEnum.Coupon, (int)coupon.CouponID);

                    invoiceOperation.InvoiceID = invoiceRetorno?.InvoiceID ?? invoiceOperation.InvoiceID;
                    invoiceIssuerBusiness.CompleteNFCeCancellation(invoiceOperation);
                }
                catch (Exception ex)
                {
                    logger.WriteError(ex, "Erro ao cancelar a NFCe -- " + ex.Message, "OperationID=" + operation.ID + ", Invoice=" + JsonHelper.Serialize(invoiceOperation), MethodBase.GetCurrentMethod());
                }
            }

            // This is reached only by invoices that were not already stored and are not pending
            // contingency.
            invoiceIssuerBusiness.SendInvoiceToPartners(invoiceOperation.InvoiceID);
        }

        /// <summary>
        /// Preenche o OriginKey de cada invoice item com o ID do coupon item
        /// </summary>
        /// <param name="invoice">Nota para recolher os campos</param>
        /// <param name="coupon">Cupom com os IDs</param>
        private void FillOriginKeyInInvoiceItem(Invoice invoice, Coupon coupon)
        {
            //assume que a lista de items sempre ocorrerá em sequencia na mesma posição
            for (int i = 0; i < coupon.Items.Count; i++)
            {
                // Items are paired by index, so invoice.Items needs at least as many entries as
                // coupon.Items. Otherwise the List indexer throws. Coupon items without an ID
                // leave the invoice item's key unchanged.
                if (coupon.Items[i].CouponItemID > 0)
                    invoice.Items[i].OriginKey = coupon.Items[i].CouponItemID;
            }
        }

        /// <summary>
        /// Deserializes the given invoice JSON and resolves its units and item IDs. When the
        /// invoice is not stored yet, it ties the invoice to the coupon and records it as an
        /// offline contingency invoice. When the coupon is canceled and the operation carries a
        /// cancel XML, it then completes the cancellation. Storage errors are rethrown, while
        /// cancellation errors are only logged.
        /// </summary>
        private void DoCheckCouponInvoice(RalsaZo.Models.Sync.Operation operation, string invoiceJson, Coupon coupon, bool invoiceExists)
        {
            Invoice invoiceOperation = null;

            try
            {
                invoiceOperation = JsonHelper.Deserialize<Invoice>(invoiceJson);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro ao deserializar o json da Invoice gerada em modo offline -- " + ex.Message, "OperationID=" + operation.ID + ", Invoice=" + JsonHelper.Serialize(invoiceOperation), MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Erro ao deserializar o json da Invoice gerada em modo offline -- OperationID=" + operation.ID + " -- " + ex.Message, ex);
            }

            UpdateInvoiceItemUnits(invoiceOperation);
            UpdateInvoiceItemIds(invoiceOperation, coupon);

            if (!invoiceExists)
            {
                try
                {
                    // The XML is URL-decoded before it is stored.
                    invoiceOperation.Xml = HttpUtility.UrlDecode(invoiceOperation.Xml);
                    invoiceOperation.OriginID = (int)RalsaZo.Models.Fiscal.InvoiceOriginEnum.Coupon;
                    invoiceOperation.OriginKey = (int)coupon.CouponID;

                    var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
                    invoiceBusiness.CompleteNFCeContigencyCouponOffline(invoiceOperation);
                }
                catch (Exception ex)
                {
                    logger.WriteError(ex, "Erro ao gravar a NFCe gerada offline -- " + ex.Message, "OperationID=" + operation.ID + ", Invoice=" + JsonHelper.Serialize(invoiceOperation), MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException("Erro ao gravar a NFCe gerada offline -- OperationID=" + operation.ID + " -- " + ex.Message, ex);
                }
            }

            if (coupon.IsCanceled && !string.IsNullOrWhiteSpace(operation.CancelXml))
            {
                try
                {
                    // For an invoice that is already stored, the stored ID found by coupon is used
                    // when available; otherwise the ID from the JSON is kept.
                    if (invoiceExists)
                    {
                        var invoiceDb = new InvoiceBusiness(installAttributes, logger).GetWithXmls(RalsaZo.Models.Fiscal.InvoiceModelEnum.ConsumerInvoice, RalsaZo.Models.Fiscal.InvoiceOriginEnum.Coupon, (int)coupon.CouponID);
                        invoiceOperation.InvoiceID = invoiceDb?.InvoiceID ?? invoiceOperation.InvoiceID;
                    }

                    // The cancel XML from the operation replaces whatever the invoice JSON
                    // carried.
                    invoiceOperation.CancelXml = operation.CancelXml;

                    new InvoiceIssuerBusiness(installAttributes, logger).CompleteNFCeCancellation(invoiceOperation);
                }
                catch (Exception ex)
                {
                    logger.WriteError(ex, "Erro ao cancelar a NFCe -- " + ex.Message, "OperationID=" + operation.ID + ", Invoice=" + JsonHelper.Serialize(invoiceOperation), MethodBase.GetCurrentMethod());
                }
            }
        }

        private void UpdateInvoiceItemUnits(Invoice invoice)
        {
            // Only items with ItemUnitID 0 are resolved. The match is by unit code, taken from
            // Item.ItemUnit when present and from the item's own ItemUnit otherwise.
            var itemUnits = ListItemUnitsWithCache();

            foreach (var item in invoice.Items.Where(x => x.ItemUnitID == 0))
            {
                // Both references get the match, which is null when no unit has that code.
                // ItemUnitID is then left at 0, and the code on both references is lost.
                item.ItemUnit = item.Item.ItemUnit = itemUnits.FirstOrDefault(x => x.Code == (item.Item.ItemUnit?.Code ?? item.ItemUnit.Code));

                if (item.ItemUnit != null)
                    item.ItemUnitID = item.ItemUnit.ItemUnitID;
            }
        }

        private PosOperation SavePosOperation(
            IPdvInvoice posData, 
            RalsaZo.Models.Sync.Operation operation, 
            int? couponID = null, 
            string relatedCoupons = null, 
            string relatedOperations = null, 
            List<RalsaZo.Models.Sync.Operation> syncOperations = null)
        {
            // A supplied couponID overrides the operation's CouponID; this mutates the caller's
            // operation.
            if (couponID != null)
                operation.CouponID = couponID;

            var posOperation = new PosOperation();
            var operationBusiness = new PosOperationBusiness(installAttributes, logger);

            if (!string.IsNullOrEmpty(operation.ID))
            {
                var posOperationID = operationBusiness.PosOperationGetByOfflineID(operation.ID);

                // For an operation that is already stored, the returned object carries only
                // PosOperationID, with no details. Nothing is saved again.
                if (posOperationID != null && posOperationID != 0)
                {
                    posOperation.PosOperationID = (int)posOperationID;
                    return posOperation;
                }
            }

            var saveCover = operation.OperationTypeID == (long)SyncOperationTypeEnum.CloseFinancialClose;
            posOperation.PosOperationTypeID = GetOperationTypePdvID((int)operation.OperationTypeID);

            // An operation type with no mapping returns null and saves nothing.
            if (posOperation.PosOperationTypeID == 0)
                return null;

            // Every user ID is parsed as long during the search, so a non-numeric ID met before
            // the match throws.
            var user = ListUsersWithCache().FirstOrDefault(a => long.Parse(a.ID) == operation.UserID);

            if (user == null)
            {
                user = ListUsersWithCache().FirstOrDefault(a => long.Parse(a.ID) == 1);

                if (user != null)
                {
                    logger.WriteError(null, "Usuário referenciado no Operation não encontrado, então foi alterado para User ID=1 para poder sincronizar sem problemas", "UserID=" + operation.UserID + ", OperationID=" + operation.ID, MethodBase.GetCurrentMethod());
                    // The caller's operation is redirected to user 1. OperatorID is overwritten
                    // again below from the user record.
                    operation.UserID = 1;
                    operation.OperatorID = 1;
                }
                else
                {
                    throw new InvalidOperationException($"UserID={operation.UserID} referenciado no Operation OperationID={operation.ID} não encontrado e não tem um usuário ID=1 para utilizar como padrão");
                }
            }

            var authorizationUserID = long.Parse(user.ID);

            // Usuário que fez a operação é diferente do usuário que aprovou a operação
            if (operation.UserID != operation.ApprovalUserID)
            {
                var approvalUser = ListUsersWithCache().FirstOrDefault(a => long.Parse(a.ID) == operation.ApprovalUserID);
                // When the approver differs from the user and cannot be found, user 1 is recorded
                // as the authorizer. When they are the same, the operation's user is the
                // authorizer.
                authorizationUserID = approvalUser == null ? 1 : long.Parse(approvalUser.ID);
            }

            // Operador do pdv é o colaborador referente ao usuário do pdv
            operation.OperatorID = user.OperatorID ?? 0;
            posOperation.PosID = posData.PdvID;
            posOperation.OperatorID = user.OperatorID ?? 0;
            posOperation.PosOperationDate = operation.Date;
            // OperationSource holds the coupon ID, or 0 when there is none.
            posOperation.OperationSource = couponID ?? 0;
            posOperation.AuthorizationUserID = (int)authorizationUserID;
            posOperation.OfflineID = operation.ID;
            posOperation.PosOperationDetails = new List<PosOperationDetail>();

            if (operation.TransactionList != null)
            {
                foreach (var transaction in operation.TransactionList)
                {
                    // The transaction is filled from the database before the cancel check, so
                    // canceled transactions are filled too.
                    FillTransactionUsingDatabase(transaction);

                    if (transaction.IsCanceled)
                        continue;

                    var operationDetail = new PosOperationDetail();

                    // For a new operation this ID is still 0 here; the detail is linked through
                    // the Save call below.
                    operationDetail.PosOperationID = posOperation.PosOperationID;
                    operationDetail.PosPaymentTypeID = int.Parse(transaction.PaymentType.ID);
                    operationDetail.PosOperationValue = transaction.GetValue();
                    operationDetail.IsCredit = !transaction.IsDebit;
                    // The manual value is kept only for close and partners operations, with a
                    // missing ConfirmValue stored as 0.
                    if (operation.OperationTypeID == (int)SyncOperationTypeEnum.CloseFinancialClose || operation.OperationTypeID == (int)SyncOperationTypeEnum.PartnersOperation)
                        operationDetail.PosOperationManualValue = !transaction.ConfirmValue.HasValue ? 0 : (double)transaction.ConfirmValue.Value;

                    operationDetail.ImediateValue = 0;
                    operationDetail.FutureValue = 0;

                    posOperation.PosOperationDetails.Add(operationDetail);
                }
            }

            posOperation = operationBusiness.Save(posOperation);

            // Only a financial close goes on to record related coupons, related operations and
            // financial-close entries.
            if (!saveCover)
                return posOperation;

            var posOperationDa = new PosOperationDataAccess(installAttributes, logger);

            // Both strings are stored as given, including null.
            posOperationDa.UpdateRelatedCoupons(posOperation.PosOperationID, relatedCoupons);
            posOperationDa.UpdateRelatedOperations(posOperation.PosOperationID, relatedOperations);

            if (relatedCoupons != null && syncOperations != null)
            {
                // relatedCoupons is a comma-separated list of coupon IDs. Empty entries are
                // skipped, and Convert.ToInt32 throws on a non-numeric entry.
                foreach (var CouponId in relatedCoupons.Split(',').ToList())
                {
                    if (!string.IsNullOrEmpty(CouponId))
                    {
                        var relatedOperation = syncOperations.Where(x => x.CouponID == Convert.ToInt32(CouponId)).FirstOrDefault();
                        var coupon = ConvertOperationToCoupon(relatedOperation, posData);
                        if (coupon.PartnerID.HasValue)
                            if (coupon.PartnerID.Value != PartnersEnum.Notvalid)
                            {
                                coupon.Seller = new Models.Person.Employee();
                            }
                    }
                }
            }

            // The financial-close entries reference the ID of the close operation just saved.
            SavePdvFinancialClose(posData, operation, posOperation.PosOperationID);
            
            return posOperation;
        }

        /// <summary>
        /// Maps a sync operation type to a POS operation type. Unknown types give 0, which
        /// SavePosOperation treats as nothing to save.
        /// </summary>
        private int GetOperationTypePdvID(int operationTypeID)
        {
            switch (operationTypeID)
            {
                case (int)SyncOperationTypeEnum.OpenFinancialClose:
                    return (int)PdvOperationTypeEnum.Open;
                case (int)SyncOperationTypeEnum.Cover:
                    return (int)PdvOperationTypeEnum.Financial;
                case (int)SyncOperationTypeEnum.CloseFinancialClose:
                    return (int)PdvOperationTypeEnum.Close;
                case (int)SyncOperationTypeEnum.Bleeding:
                    return (int)PdvOperationTypeEnum.Bleeding;
                case (int)SyncOperationTypeEnum.Supply:
                    return (int)PdvOperationTypeEnum.Supply;
                case (int)SyncOperationTypeEnum.Tef:
                    return (int)PdvOperationTypeEnum.Tef;
                case (int)SyncOperationTypeEnum.PartnersOperation:
                    return (int)PdvOperationTypeEnum.Partners;
                default:
                    return 0;
            }
        }

        private void SavePdvFinancialClose(IPdvInvoice posData, RalsaZo.Models.Sync.Operation closeOperation, int posOperationID)
        {
            // Saves one financial-close row per transaction of the close operation whose
            // PaymentTypeID is not 2. Canceled transactions are not skipped here.
            var syncDA = new SyncDataAccess(installAttributes, logger);

            Transaction transaction = null;

            try
            {
                if (closeOperation.TransactionList != null)
                {
                    foreach (var trans in closeOperation.TransactionList)
                    {
                        if (trans.PaymentTypeID != 2)
                        {
                            // The transaction being saved is kept so that the error message can
                            // name its parameters.
                            transaction = trans;
                            // A missing ConfirmValue falls back to the transaction value.
                            syncDA.FinancialCloseSyncSave(posData.PdvID, closeOperation.Date, posOperationID, (int)trans.PaymentTypeID, trans.GetValue(), (trans.ConfirmValue.HasValue ? trans.ConfirmValue.Value : trans.GetValue()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The wrapped exception reports the parameters of the transaction whose save
                // failed. Entries saved before it are not removed here.
                throw new InvalidOperationException(String.Format("Não foi possível fazer os lançamentos financeiros do fechamento do PDV -- SP: FinancialCloseSyncSave (@PosId={1}, @CloseDate={2}, @PdvOperationId={3}, @PaymentTypeId={4}, @TransactionValue={5}, @ConfirmValue={6}) -- Exception: {0}", ex.Message, posData.PdvID, closeOperation.Date, posOperationID, transaction.PaymentTypeID, transaction.GetValue(), (transaction.ConfirmValue.HasValue ? transaction.ConfirmValue.Value : transaction.GetValue())), ex);
            }
        }
    }
}
