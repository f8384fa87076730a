/*
 * Saves a point-of-sale coupon received through sync and then builds the records that hang off it.
 * SaveCoupon returns early when the coupon's offline ID is already stored. Otherwise it resolves
 * the client, seller, operator and item references, falling back, dropping or creating them as
 * needed, and saves the coupon. It then creates a courtesy payable, one receivable per credit
 * installment, TEF transactions, PBM authorizations, the seller commission and the stock movement.
 * The helpers share the partial class's installAttributes, logger and the ...WithCache list
 * methods. The order matters: the coupon must be saved first, because its CouponID is the origin
 * key for every record created afterwards.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Person;
using RalsaZo.Business.Pos;
using RalsaZo.Business.Sale;
using RalsaZo.Business.Security;
using RalsaZo.Business.Stock;
using RalsaZo.Library.Security;
using RalsaZo.Library.TEF;
using RalsaZo.Models;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Report;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Security;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Sync;
using RalsaZo.Models.TEF;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Models.Person;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Library;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Stock;
using RalsaZo.Utils;
using Item = RalsaZo.Models.Sync.Item;
using Client = RalsaZo.Models.Sync.Client;
using User = RalsaZo.Models.Sync.User;
using TEFData = RalsaZo.Library.TEF.Models.TEFData;
using Coupon = RalsaZo.Models.Pos.Coupon;
using CouponItem = RalsaZo.Models.Pos.CouponItem;
using ClientAddress = RalsaZo.Models.Sync.ClientAddress;
using CouponPayment = RalsaZo.Models.Pos.CouponPayment;
using CouponSummary = RalsaZo.Models.Pos.CouponSummary;
using PBMAuth = RalsaZo.Models.Pos.PBMAuth;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        /// <summary>
        /// When no invoice is passed in, one is rebuilt from the operation's InvoiceJson and tagged
        /// with the coupon as its origin type and couponID as its origin key. When an invoice is
        /// passed in, its own OriginID is used unchanged. Either way, the stock movement for that
        /// origin gets the invoice number, series and issue date; if there is no invoice and no
        /// InvoiceJson, nothing happens.
        /// </summary>
        private void UpdateStockMovement(int couponID, Invoice invoice, Operation operation)
        {
            if (invoice == null && operation != null && !string.IsNullOrEmpty(operation.InvoiceJson))
            {
                invoice = JsonHelper.Deserialize<Invoice>(operation.InvoiceJson);
                invoice.OriginKey = couponID;
                invoice.OriginID = (int)StockMovementOriginTypeEnum.Coupon;
            }

            if (invoice != null)
            {
                StockMovementBusiness stockMovBus = new StockMovementBusiness(installAttributes, logger);
                stockMovBus.UpdateInvoice(invoice.OriginID, couponID, invoice.InvoiceNumber.Value, invoice.InvoiceSerie, invoice.IssueDate.Value);
            }
        }

        /// <summary>
        /// Copies each value read from the parsed TEF data onto a new TEFTransaction. The provider
        /// is matched by enum name: the provider's ToString() is parsed into TEFTypeEnum, and a
        /// name with no matching member becomes Unconfigured.
        /// </summary>
        private TEFTransaction GetTEFTransactionFromTEFData(TEFData tef, string jsonData)
        {
            return new TEFTransaction()
            {
                TEFProvider = Enum.TryParse(tef.GetTEFProvider().ToString(), out Models.Financial.TEFTypeEnum tefType) ? tefType : Models.Financial.TEFTypeEnum.Unconfigured,
                JsonData = jsonData,
                Provider = tef.GetProvider(),
                NSU = tef.GetNSU(),
                NSUHost = tef.GetNSUHost(),
                TotalValue = tef.GetValue(),
                TransactionDate = tef.GetTransactionDateTime(),
                MerchantID = tef.GetMerchantID(),
                AuthCode = tef.GetAuthCode(),
                CardBrand = tef.GetCardBrand(),
                CardType = tef.GetCardType(),
                FinancingType = tef.GetFinancingType(),
                TerminalID = tef.GetTerminalID(),
                ProductName = tef.GetProductName()
            };
        }

        /// <summary>
        /// Returns the saved coupon with its CouponID set. If the offline ID already exists, it
        /// returns the incoming coupon with the stored ID and creates no side records, so a resent
        /// sync does not duplicate anything. It throws InvalidOperationException when the operator
        /// cannot be resolved, the save fails, no management account is found for a courtesy, a
        /// receivable fails, or a commission fails. TEF, PBM-parse and PBM-insert failures are only
        /// logged.
        /// </summary>
        private Coupon SaveCoupon(Coupon coupon, IPdvInvoice posData, Operation operation, Client syncClient, List<User> userList = null)
        {
            PosCouponDataAccess dac = new PosCouponDataAccess(installAttributes, logger);

            if (!string.IsNullOrEmpty(coupon.OfflineID))
            {
                // A result of 0 means no coupon with this offline ID is stored yet, so processing
                // continues with a full save.
                int couponID = dac.GetIDByOfflineID(coupon.OfflineID);
                if (couponID != 0)
                {
                    coupon.CouponID = couponID;
                    return coupon;
                }
            }

            // A null client is replaced by an empty one so SaveSyncClient still runs. If
            // SaveSyncClient returns null, the coupon's ClientID and Client stay as they arrived.
            if (syncClient == null)
            {
                syncClient = new Client();
            }

            List<ClientAddress> syncClientAddressList = new List<ClientAddress>();
            if (syncClient.Address != null)
            {
                syncClientAddressList.Add(syncClient.Address);
            }
            RalsaZo.Models.Person.Client client = SaveSyncClient(syncClient, syncClientAddressList);
            if (client != null)
            {
                coupon.ClientID = client.ClientID;
                coupon.Client = client;
            }

            // A seller ID of 0 is treated as no seller. An ID that fails the validity check is
            // logged and cleared, so the sale is still saved.
            if (coupon.SellerID.HasValue)
            {
                if (coupon.SellerID == 0)
                {
                    coupon.SellerID = null;
                }
                else if (!CheckSellerIdCouponIsValid(coupon.SellerID.Value))
                {
                    logger.WriteError(null, "Vendedor não encontrado na tabela de usuários, então foi IGNORADO na hora de gravar o vendedor no Cupom", string.Format("id_person={0}", coupon.SellerID.Value), MethodBase.GetCurrentMethod());
                    coupon.SellerID = null;
                }
            }

            // The operator is looked up first in the supplied userList, then in
            // ListUsersWithCache. If neither has it, the user whose ID parses to 1 becomes the
            // fallback, and only when that user is also missing does the method throw.
            User user = null;
            if (userList != null)
            {
                user = userList.FirstOrDefault(a => a.OperatorID == coupon.OperatorID);
            }

            if (user == null)
                user = ListUsersWithCache().FirstOrDefault(a => a.OperatorID == coupon.OperatorID);

            if (user == null)
            {
                // long.Parse runs on each user's ID until a match is found, so a non-numeric ID
                // earlier in the list throws FormatException here.
                user = ListUsersWithCache().FirstOrDefault(a => long.Parse(a.ID) == 1);
                if (user != null)
                {
                    logger.WriteError(null, "Operador referenciado no Cupom não encontrado, então foi alterado para User ID=1 para poder sincronizar sem problemas", string.Format("OperatorID={0} -- CouponID={1}", coupon.OperatorID, coupon.CouponID), MethodBase.GetCurrentMethod());
                    coupon.OperatorID = 1;
                }
                else
                {
                    throw new InvalidOperationException(string.Format("OperatorID={0} referenciado no Cupom ID={1} não encontrado e não tem um usuário ID=1 para utilizar como padrão", coupon.OperatorID, coupon.CouponID));
                }
            }
            else
            {
                // Writes the matched user's OperatorID back onto the coupon; a user without an
                // OperatorID leaves the coupon's OperatorID null.
                coupon.OperatorID = user.OperatorID != null ? user.OperatorID.Value : null;
            }

            // Item IDs are repaired before the save so the coupon only references items the
            // validity check accepts. A repair may register a new catalog item.
            foreach (CouponItem item in coupon.Items)
            {
                if (!CheckItemIdCouponIsValid(item.ItemID))
                {
                    item.ItemID = RepairItemIdCoupon(item);
                }
            }

            try
            {
                // Save returns the coupon the rest of the method uses; later steps read its
                // CouponID, Payments and Items from that returned object.
                coupon = new PosCouponBusiness(installAttributes, logger).Save(coupon);
            }
            catch (Exception e)
            {
                // The whole coupon is serialized into the log so a failed save can be inspected,
                // and the error is rethrown wrapped, which stops the sync of this coupon before
                // any side record is created.
                logger.WriteError(e, string.Format("Erro ao salvar cupom -- {0}", e.Message), JsonHelper.Serialize(coupon, false, false, false), MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(string.Format("Erro ao salvar cupom -- {0}", e.Message), e);
            }

            FinancialEventBusiness finBus = new FinancialEventBusiness(installAttributes, logger);
            TEFTransactionBusiness tefBus = new TEFTransactionBusiness(installAttributes, logger);


            //Cria registro do contas a pagar referente a uma cortesia dada
            if (coupon.HasCourtesy && !coupon.IsCanceled && coupon.Payments.Count > 0)
            {
                var courtesyValue = coupon.Discount;
                // The management account is chosen by name; see GetConsumptionManagementAccount. A
                // null result stops the method here, after the coupon itself has already been
                // saved.
                FinancialManagementAccount managementAccount = GetConsumptionManagementAccount();
                if (managementAccount == null)
                {
                    throw new InvalidOperationException(string.Format("Registro de contas gerenciais não encontrado -- id_omega={0}", installAttributes.ClientId));
                }

                FinancialEvent finEvent = new FinancialEvent();
                finEvent.ManagementAccountID = managementAccount.ManagementAccountID;
                finEvent.ManagementAccount = managementAccount;
                finEvent.OriginID = (int)RalsaZo.Models.Financial.FinancialOriginsEnum.PDV;
                finEvent.OriginKey = (int)coupon.CouponID;
                finEvent.Description = "Cortesia do cupom de venda nº" + coupon.CouponID;
                finEvent.IsCredit = false;
                finEvent.DefaultPaymentTypeID = (int)PaymentTypesEnum.Dinheiro;
                // The cost of the courtesy is the discount's share of the subtotal applied to the
                // total cost, rounded to two places. Example: Discount 20, Subtotal 100 and
                // TotalCost 60 give 20 / 100 * 60 = 12.00.
                finEvent.Value = (double)Math.Round(coupon.Discount / coupon.Subtotal * coupon.TotalCost, 2);
                // The balance is zero and a single entry event amortizes the full value, so the
                // payable is recorded as already settled in cash rather than left open.
                finEvent.Balance = 0;
                finEvent.Date = coupon.IssueDate;
                finEvent.IssueDate = coupon.IssueDate;
                finEvent.EntryEvents = new List<FinancialEntryEvent>();

                FinancialEntry entry = new FinancialEntry();
                entry.Date = finEvent.Date;
                entry.Value = finEvent.Value;
                entry.PaymentTypeID = (int)PaymentTypesEnum.Dinheiro;
                entry.IsCredit = false;
                entry.Type = FinancialEntryTypesEnum.Cash;
                entry.Observation = "Cortesia do cupom de venda nº " + coupon.CouponID;
                // Takes the account flagged IsDefault, otherwise the first one listed. With no
                // accounts, the entry is saved without an AccountID.
                entry.Account = new FinancialAccountBusiness(installAttributes, logger).List().OrderBy(x => x.IsDefault ? 0 : 1).FirstOrDefault();
                if (entry.Account != null)
                    entry.AccountID = entry.Account.AccountID;

                FinancialEntryEvent entryEvent = new FinancialEntryEvent();
                entryEvent.Entry = entry;
                entryEvent.Event = finEvent;
                entryEvent.Value = finEvent.Value;
                entryEvent.Amortized = finEvent.Value;
                entryEvent.Balance = 0;
                entryEvent.Discount = 0;
                entryEvent.Interest = 0;
                entryEvent.Single = true;
                entryEvent.TotalValue = finEvent.Value;
                finEvent.EntryEvents.Add(entryEvent);

                finBus.SavePayable(finEvent);
            }

            // Totals the non-credit cash paid on the coupon. This amount is later taken off the
            // first installment of credit payments whose type is cash.
            decimal cashChangeRemainder = coupon.Payments.Where(pgto => pgto.IsCredit != 1 && pgto.PaymentTypeID == (int)PaymentTypesEnum.Dinheiro).Sum(a => a.PaymentValue);

            //Cria registro do contas a receber referente a parcela do pagamento realizado na venda
            foreach (CouponPayment pgto in coupon.Payments.Where(x => x.IsCredit == 1).ToList())
            {
                for (int i = 0; i < pgto.Installments.Count; i++)
                {
                    try
                    {
                        CouponInstallment parc = pgto.Installments[i];

                        FinancialEvent finEvent = new FinancialEvent();
                        finEvent.ManagementAccountID = 51;
                        finEvent.OriginID = (int)RalsaZo.Models.Financial.FinancialOriginsEnum.PDV;
                        finEvent.OriginKey = (int)coupon.CouponID;
                        // OriginKey together with OriginInstallment ties each receivable to one
                        // installment of this coupon.
                        finEvent.OriginInstallment = parc.Number;
                        finEvent.Description = string.Format("Cupom de Venda: [{2}] - PDV: {0} [{1}]", posData.Name, pgto.PaymentType.Name, coupon.CouponID.ToString());
                        finEvent.IsCredit = pgto.IsCredit == 1;
                        finEvent.DefaultPaymentTypeID = pgto.PaymentTypeID;
                        finEvent.POSInstallment = pgto.CouponPaymentID;
                        // Only the first installment absorbs the cash remainder, and the remainder
                        // carries over between payments. Example: remainder 30 and first
                        // installment 50 give a value of 20, and the remainder becomes -20. A
                        // remainder of 70 against 50 gives 0 and leaves 20 for the next credit
                        // cash payment.
                        if (i == 0 && pgto.PaymentTypeID == (int)PaymentTypesEnum.Dinheiro && cashChangeRemainder > 0)
                        {
                            finEvent.Value = (double)(cashChangeRemainder > parc.Value ? 0 : parc.Value - cashChangeRemainder);
                            cashChangeRemainder -= parc.Value;
                        }
                        else
                        {
                            finEvent.Value = (double)parc.Value;
                        }
                        finEvent.Date = parc.ExpireDate;
                        finEvent.IssueDate = coupon.IssueDate;
                        finEvent.Observation = string.Format("{0} - [PARCELA {1}/{2}]", pgto.PaymentType.Name, (i + 1).ToString(), pgto.Installments.Count);
                        // Balance equals Value and there are no entry events, so the receivable is
                        // saved as fully open.
                        finEvent.Balance = finEvent.Value;
                        finEvent.EntryEvents = new List<FinancialEntryEvent>();

                        finBus.SaveReceivable(finEvent);
                    }
                    catch (Exception e)
                    {
                        logger.WriteError(e, string.Format("Erro ao salvar o FinEvent do pagamento do cupom -- {0}", e.Message), JsonHelper.Serialize(coupon, false, false, false), MethodBase.GetCurrentMethod());
                        // The exception propagates, so the TEF, PBM, commission and stock steps do
                        // not run for this coupon.
                        throw new InvalidOperationException(string.Format("Erro ao salvar o FinEvent do pagamento do cupom -- {0}", e.Message), e);
                    }
                }

                // TEF failures are logged and swallowed, so a bad TEF payload never blocks the
                // coupon sync.
                if (!string.IsNullOrEmpty(pgto.TEFData))
                {
                    try
                    {
                        TEFProvider tefProvider = TEFProvider.InstanceByJsonData(pgto.TEFData);
                        if (tefProvider != null)
                        {
                            pgto.TEFTransaction = GetTEFTransactionFromTEFData(tefProvider.ParseJsonData(pgto.TEFData), pgto.TEFData);
                            if (pgto.TEFTransaction != null)
                            {
                                // The amount passed with the transaction is the sum of the non-tip
                                // item amounts, not the payment value.
                                tefBus.Insert(pgto.TEFTransaction, coupon.Items.Where(x => !x.IsTip).Sum(x => x.Amount), Models.TEF.OrderOriginEnum.Coupon, (int)coupon.CouponID);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.WriteError(e, string.Format("Erro ao salvar transação TEF -- {0}", e.Message), JsonHelper.Serialize(pgto, false, false, false), MethodBase.GetCurrentMethod());
                    }
                }
            }

            // PBM authorizations are saved for canceled coupons too. SavePBMAuth dereferences the
            // operation, so it must not be null at this point.
            SavePBMAuth(operation, coupon);

            //Só calcula comissão de cupons que NÃO estão cancelados
            if (!coupon.IsCanceled)
            {
                // When this person attribute's value parses as true, the per-coupon seller
                // commission is skipped; the stock movement below still runs.
                PersonAttribute configPersonVendedorValorTotalItensServico = new PersonAttributeDataAccess(installAttributes, logger).Get(1, (int)PersonAttributeEnum.VendedorValorTotalItensServico);
                bool posComissaoValorTotalCupom = false;

                if (configPersonVendedorValorTotalItensServico != null)
                {
                    posComissaoValorTotalCupom = configPersonVendedorValorTotalItensServico != null ? Parser.ToBool(configPersonVendedorValorTotalItensServico.Value) : false;
                }

                if(coupon.SellerID != null && coupon.SellerID != 0 && !posComissaoValorTotalCupom) {
                    SaveCouponSellerComission(coupon, posData);
                }

                // Only coupons that are not canceled move stock out.
                new StockMovementBusiness(installAttributes, logger).PosCouponStockMovement(coupon, posData, operation, StockMovementTypeEnum.Saida);
            }

            return coupon;
        }


        /// <summary>
        /// Finds a replacement ID for an item the validity check rejected, trying three sources in
        /// order. First, the sync item list, matching its barcode against the coupon item's
        /// ECFCode, trimmed and ignoring case. Next, the catalog item with the coupon item's
        /// barcode. Last, a newly registered item. Any failure after the first attempt is rethrown
        /// with a message asking for manual registration under that barcode.
        /// </summary>
        private int RepairItemIdCoupon(CouponItem item)
        {
            //Tentar com o codigo de barras do section
            Item erpItem = ListItemsWithCache().FirstOrDefault(a => a.Barcode.Trim().Equals(item.ECFCode.Trim(), StringComparison.CurrentCultureIgnoreCase));
            if (erpItem != null)
            {
                logger.WriteError(null, "O item não está mais cadastrado no ERP, no entanto foi possível encontrar outro item com o mesmo código de barras", string.Format("ItemID={0}, Nome={1}, Código de barras={2}, ItemBdID={3}", item.ItemID, item.Item.Name, item.Item.BarCode, erpItem.ItemID), MethodBase.GetCurrentMethod());
                return erpItem.ItemID;
            }

            try
            {
                //Obter o proprio item do Repositorio do PDV
                Models.Catalog.Item pdvItem = new ItemBusiness(installAttributes, logger).GetByBarcode(item.Item.BarCode);

                // The new item is built from the coupon line: its cost and sale value, and the
                // barcode, name, NCM, CEST and tip flag of the embedded item. It is active but
                // kept out of balance, stock and e-commerce.
                if (pdvItem == null)
                {
                    Models.Catalog.Item newItem = new Models.Catalog.Item();
                    newItem.ItemID = 0;
                    newItem.ItemTypeID = 1;
                    newItem.BarCode = item.Item.BarCode;
                    newItem.Name = item.Item.Name;
                    newItem.Cost = item.Cost;
                    newItem.SaleValue = item.Value;
                    newItem.Description = string.Format("Cadastro automático sincronização PDV ({0})", installAttributes.GetNow().ToString("dd/MM/yyyy"));
                    newItem.ItemUnitID = 1; // UNIDADE DE VENDA
                    // IsService follows the coupon line's IsTip, while IsTip below is copied from
                    // the embedded item.
                    newItem.IsService = item.IsTip ? true : false;
                    newItem.IsActive = true;
                    newItem.InBalance = false;
                    newItem.InStock = false;
                    newItem.InEcommerce = false;
                    newItem.NcmID = item.Item.NcmID;
                    newItem.CestID = item.Item.CestID;
                    newItem.IsTip = item.Item.IsTip;
                    item.ItemID = new ItemBusiness(installAttributes, logger).Save(newItem).ItemID;
                }
                else
                {
                    // Replaces the embedded item with the catalog record, so the log line below
                    // reports the catalog name and barcode.
                    item.Item = pdvItem;
                    item.ItemID = item.Item.ItemID;
                }

                // A non-positive ID counts as a failed registration. The throw is caught just
                // below and rewrapped with the manual-registration message.
                if (item.ItemID <= 0)
                {
                    throw new InvalidOperationException(string.Format("Proc cadastro de item retornou ID={0}", item.ItemID));
                }

                logger.WriteError(null, "O item não estava mais cadastrado no ERP, para poder prosseguir com a gravação um novo item foi cadastrado com o código de barras", string.Format("ItemID={0}, Nome={1}, Códig de barras={2}, ErpItemID={3}", item.ItemID, item.Item.Name, item.Item.BarCode, item.ItemID), MethodBase.GetCurrentMethod());


                //Força atualização do cache de items
                erpItem = ListItemsWithCache(true).FirstOrDefault(a => a.ItemID == item.ItemID);

                return item.ItemID;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(string.Format("O item {0} ({1}) não está mais cadastrado no ERP. E ocorreu um erro ao tentar cadastrar automaticamente um novo item. Entre no ERP e cadastre esse item manualmente com o código de Barras: {2}", item.ItemID, item.Item.Name, item.Item.BarCode), e);
            }
        }

        /// <summary>
        /// Throws when no management accounts are returned at all. Otherwise it prefers the account
        /// named "Comerciais", then "Contabilidade", and returns null when neither name exists;
        /// SaveCoupon turns that null into an exception.
        /// </summary>
        private Models.Financial.FinancialManagementAccount GetConsumptionManagementAccount()
        {
            List<Models.Financial.FinancialManagementAccount> managementAccounts = ListManagementAccountWithCache();
            if (managementAccounts == null || managementAccounts.Count < 1)
            {
                throw new InvalidOperationException(string.Format("Registro de contas gerenciais não encontrado -- id_omega={0}", installAttributes.ClientId));
            }

            Models.Financial.FinancialManagementAccount managementAccount = managementAccounts.FirstOrDefault(x => x.Name == "Comerciais");
            if (managementAccount == null)
            {
                managementAccount = managementAccounts.FirstOrDefault(x => x.Name == "Contabilidade");
            }

            return managementAccount;
        }

        /// <summary>
        /// Looks up the seller by comparing the string form of SellerID. Nothing is saved when the
        /// seller is not found or the commission percentage is not positive. The commission is
        /// coupon.Total * CommissionPerc / 100; for example, a total of 200 at 5% gives 10.
        /// </summary>
        private void SaveCouponSellerComission(Coupon coupon, IPdvInvoice posData)
        {
            Seller seller = ListSellersWithCache().FirstOrDefault(x => x.ID == coupon.SellerID.ToString());
            if (seller == null)
            {
                return;
            }

            if (seller.CommissionPerc > 0)
            {
                SellerCommission comission = new SellerCommission();
                try
                {
                    comission.EmployeeID = coupon.SellerID.Value;
                    comission.CouponID = (int)coupon.CouponID;
                    comission.SaleOrderID = null;
                    comission.IssueDate = coupon.IssueDate;
                    comission.CommissionType = 0;
                    comission.SaleValue = coupon.Total;
                    comission.Commission = (decimal)seller.CommissionPerc;
                    comission.CommissionValue = coupon.Total * (decimal)(seller.CommissionPerc / 100d);
                    comission.SellerCommissionClosingID = null;
                    comission.Observation = string.Format("PDV: {0}, Cupom: {1}", posData.Name, coupon.CouponID); ;

                    comission.CouponID = (int)coupon.CouponID;
                    comission.CouponSummary = new CouponSummary();
                    comission.CouponSummary.CouponID = (int)coupon.CouponID;

                    new SellerCommissionBusiness(installAttributes, logger).Save(comission);
                }
                catch (Exception e)
                {
                    logger.WriteError(e, string.Format("Erro ao salvar a Comissão do Vendedor -- {0}", e.Message), JsonHelper.Serialize(comission, false, false, false), MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException(string.Format("Erro ao salvar a Comissão do Vendedor -- {0}", e.Message), e);
                }
            }
        }

        /// <summary>
        /// Forwards the coupon ID to the data-access method, which updates the coupon's contingency
        /// status.
        /// </summary>
        public void UpdateContingencyStatus(int couponID)
        {
            PosCouponDataAccess dac = new PosCouponDataAccess(installAttributes, logger);
            dac.UpdateContingencyStatus(couponID);
        }

        /// <summary>
        /// Works in two passes over the operation. The first parses and inserts each authorization
        /// and stores the returned PBMAuthBdID on it; a parse failure skips that authorization and
        /// an insert failure is only logged. The second links coupon items to inserted
        /// authorizations. It relies on the first pass, because a PBMAuthBdID of 0 (for example,
        /// when the insert failed) makes the link step skip that item.
        /// </summary>
        private void SavePBMAuth(Operation operation, Coupon coupon)
        {
            if (operation.PBMAuthList == null || operation.PBMAuthList.Count == 0)
            {
                return;
            }

            PBMAuthBusiness pbmBus = new PBMAuthBusiness(installAttributes, logger);

            //Salva o registro da autorização pbm
            foreach (PBMAuth pbmAuth in operation.PBMAuthList)
            {
                try
                {
                    pbmBus.ParsePbmAuthData(pbmAuth);
                }
                catch (Exception e2)
                {
                    logger.WriteError(e2, "Erro no parse do PBMAuthData -- " + e2.Message, "OperationID=" + operation.ID + ", PbmAuth=" + JsonHelper.Serialize(pbmAuth, false, false, false));
                    continue;
                }

                try
                {
                    pbmAuth.CouponID = coupon.CouponID;
                    pbmAuth.PBMAuthBdID = pbmBus.Insert(pbmAuth);
                }
                catch (Exception e)
                {
                    logger.WriteError(e, "Erro ao inserir PBMAuth -- " + e.Message, "OperationID=" + operation.ID + ", PbmAuth=" + JsonHelper.Serialize(pbmAuth, false, false, false));
                }
            }

            //Salva o registro de ligacao entre o item e a autorizacao do pbm
            foreach (var operationItem in operation.OperationItemList)
            {
                // Only items with a non-zero PBM type and an authorization ID are linked.
                if (operationItem.PBMType != null && operationItem.PBMType != 0 && !string.IsNullOrEmpty(operationItem.PBMAuthID))
                {
                    // An authorization matches on the same PBM type and the same authorization ID,
                    // ignoring case.
                    var pbmAuth = operation.PBMAuthList.FirstOrDefault(a => (int)a.PBMType == operationItem.PBMType.Value && a.PBMAuthID.Equals(operationItem.PBMAuthID, StringComparison.CurrentCultureIgnoreCase));
                    if (pbmAuth == null)
                    {
                        logger.WriteError(null, "PBMAuthID não encontrado na lista PBMAuthList", string.Format("OperationID={0}, OperationItemID={1}, PBMType={2}, PBMAuthID={3}", operation.ID, operationItem.ID, operationItem.PBMType.Value, operationItem.PBMAuthID));
                        continue;
                    }

                    // The coupon item is found by its OfflineID, which holds the operation item's
                    // ID; CouponItemID is then taken from the saved coupon.
                    CouponItem couponItem = coupon.Items.Where(a => a.OfflineID == operationItem.ID).FirstOrDefault();
                    if (couponItem == null)
                    {
                        logger.WriteError(null, "Erro ao obter o CouponItem do OperationItem para gravar o registro CouponItemPBMAuth", string.Format("CouponID={0}, OperationItemID={1}, PBMType={2}, PBMAuthID={3}", coupon.CouponID, operationItem.ID, operationItem.PBMType.Value, operationItem.PBMAuthID));
                        continue;
                    }

                    if (pbmAuth.PBMAuthBdID == 0)
                    {
                        logger.WriteError(null, "PBMAuth não tem PBMAuthBdID preenchido, não deve ter sido inserido no bd", string.Format("OperationID={0}, OperationItemID={1}, PBMType={2}, PBMAuthID={3}", operation.ID, operationItem.ID, operationItem.PBMType.Value, operationItem.PBMAuthID));
                        continue;
                    }

                    try
                    {

                        CouponItemPBMAuth couponItemPBMAuth = new CouponItemPBMAuth()
                        {
                            InstallID = installAttributes.ClientId,
                            PBMAuthBdID = pbmAuth.PBMAuthBdID,
                            CouponItemID = couponItem.CouponItemID
                        };

                        pbmBus.InsertCouponItemPBMAuth(couponItemPBMAuth);
                    }
                    catch (Exception e)
                    {
                        // Link failures are logged per item, so the remaining items are still
                        // processed.
                        logger.WriteError(e, "Erro ao inserir associação entre CouponItem e PBMAuth -- " + e.Message, string.Format("CouponID={0}, OperationItemID={1}, PBMType={2}, PBMAuthID={3}", coupon.CouponID, operationItem.ID, operationItem.PBMType.Value, operationItem.PBMAuthID), MethodBase.GetCurrentMethod());
                    }

                }
            }
        }

        /// <summary>
        /// Passes the barcode to the sync data access and returns the sync items it finds, with
        /// their NCM data.
        /// </summary>
        public IList<Item> GetRalsazoProductWithNCM(string barcode)
        {
            SyncDataAccess syncDac = new SyncDataAccess(installAttributes, logger);
            return syncDac.GetSyncItemWithNCMFromRalsaZoroduct(barcode);
        }


    }
}
