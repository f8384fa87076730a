/*
 * Turns a point-of-sale sync operation into a Coupon and saves it, and applies company data from
 * the sync to the stored company configuration. SaveOperationCoupon checks the operation, calls
 * ConvertOperationToCoupon, then SaveCoupon and CheckCouponInvoice, and wraps conversion and save
 * failures in InvalidOperationException. ConvertOperationToCoupon copies header fields and repairs
 * item and operation discounts, amounts and totals on the operation object itself. It then derives
 * coupon totals and paid or returned values, and finally fills items and payments. The repairs run
 * before the totals and item fill, so those steps read the corrected values. SaveSyncCompany works
 * on its own: it copies non-blank sync fields over the stored configuration, writes it back, and
 * also writes CFe settings when any CFe credential was sent.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Sync;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Transactions;
using Item = RalsaZo.Models.Sync.Item;
using OperationItem = RalsaZo.Models.Sync.OperationItem;
using Transaction = RalsaZo.Models.Sync.Transaction;
using Company = RalsaZo.Models.Person.Company;
using ClientAddress = RalsaZo.Models.Person.ClientAddress;
using Deliveryman = RalsaZo.Models.Pos.Deliveryman;
using DeliveryType = RalsaZo.Models.Pos.DeliveryType;
using User = RalsaZo.Models.Sync.User;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        /// <summary>
        /// The configuration is loaded first and only non-blank text fields overwrite it, so fields
        /// that are null, empty or whitespace keep their stored values. The returned Company holds
        /// only what the sync supplied. Any failure is logged and rethrown as
        /// InvalidOperationException wrapping the original exception.
        /// </summary>
        private Company SaveSyncCompany(RalsaZo.Models.Sync.Company syncCompany)
        {
            Stopwatch stopwacth;
            var company = new Company();

            try
            {
                stopwacth = Stopwatch.StartNew();

                var businessDataAccess = new RalsaZo.DataAccess.Configuration.CompanyConfigurationDataAccess(installAttributes, logger);
                var companyConfig = businessDataAccess.Get();

                if(!string.IsNullOrWhiteSpace(syncCompany.CNPJ))
                {
                    company.CNPJ = syncCompany.CNPJ;
                    companyConfig.Cnpj = syncCompany.CNPJ;
                }

                if (!string.IsNullOrWhiteSpace(syncCompany.AlternativeName))
                {
                    company.AlternativeName = syncCompany.AlternativeName;
                    companyConfig.AlternativeName = syncCompany.AlternativeName;
                }

                if (!string.IsNullOrWhiteSpace(syncCompany.Name))
                {
                    company.Name = syncCompany.Name;
                    companyConfig.OfficialName = syncCompany.Name;
                }

                if (!string.IsNullOrWhiteSpace(syncCompany.IE))
                {
                    company.IE = syncCompany.IE;
                    companyConfig.Ie = syncCompany.IE;
                }

                if (!string.IsNullOrWhiteSpace(syncCompany.IM))
                {
                    company.IM = syncCompany.IM;
                    companyConfig.Im = syncCompany.IM;
                }

                if (!string.IsNullOrWhiteSpace(syncCompany.Phone))
                {
                    company.Phone = syncCompany.Phone;
                    companyConfig.Phone = syncCompany.Phone;
                }

                if (!string.IsNullOrWhiteSpace(syncCompany.Email))
                {
                    company.Email = syncCompany.Email;
                    companyConfig.Email = syncCompany.Email;
                }

                // These four values are copied even when they hold their default, and only onto
                // the returned Company, never onto companyConfig.
                company.UseNfce = syncCompany.UseNfce;
                company.UseCfe = syncCompany.UseCfe;
                company.CfeModel = syncCompany.CfeModel;
                company.CrtNumber = syncCompany.CrtNumber;

                if (!string.IsNullOrWhiteSpace(syncCompany.CfeBrand))
                {
                    company.CfeBrand = syncCompany.CfeBrand;
                }
                if (!string.IsNullOrWhiteSpace(syncCompany.CfeActivationCode))
                {
                    company.CfeActivationCode = syncCompany.CfeActivationCode;
                }
                if (!string.IsNullOrWhiteSpace(syncCompany.CfeSerialNumber))
                {
                    company.CfeSerialNumber = syncCompany.CfeSerialNumber;
                }
                if (!string.IsNullOrWhiteSpace(syncCompany.CfeSignature))
                {
                    company.CfeSignature = syncCompany.CfeSignature;
                }

                // The configuration is written before the CFe block, so if the CFe write throws,
                // the configuration update has already been issued.
                var dataAccess = new SyncDataAccess(installAttributes, logger);
                dataAccess.UpdateSyncCompanyConfiguration(companyConfig);

                // CFe settings are written only when the sync sent at least one of these four
                // fields non-blank. Fields it did not send stay at whatever a new Company holds.
                if (!string.IsNullOrWhiteSpace(company.CfeSignature) 
                    || !string.IsNullOrWhiteSpace(company.CfeSerialNumber) 
                    || !string.IsNullOrWhiteSpace(company.CfeActivationCode) 
                    || !string.IsNullOrWhiteSpace(company.CfeBrand))
                {
                    var fiscalCfe = new FiscalCfe();

                    fiscalCfe.CrtID = company.CrtNumber;
                    fiscalCfe.CfeActivationCode = company.CfeActivationCode;
                    // The default CFOP ID and an empty observation are written on every such
                    // update, replacing any stored values.
                    fiscalCfe.CfeDefaultCfopID = 286;
                    fiscalCfe.CfeDefaultObservation = "";
                    fiscalCfe.CfeSerialNumber = company.CfeSerialNumber;
                    fiscalCfe.CfeSignature = company.CfeSignature;
                    fiscalCfe.CfeBrand = company.CfeBrand;
                    // Both the emission flag and the use flag come from UseCfe.
                    fiscalCfe.HasCfeEmission = company.UseCfe == 1;
                    fiscalCfe.UseCfe = company.UseCfe == 1;

                    dataAccess.UpdateSyncCompanyCfe(fiscalCfe);
                }

                stopwacth.Stop();
                logger.WriteMessage($"PdvBusiness.SaveCompanyPDV -- Atualiza empresa", $"company: {JsonHelper.Serialize(company)} -- pdvClient: {JsonHelper.Serialize(syncCompany)}", MethodBase.GetCurrentMethod(), elapsedTime: stopwacth.ElapsedMilliseconds);

            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro ao atualizar empresa do ERP com informações alteradas no PDV", $"company: {JsonHelper.Serialize(company)}; syncCompany: {JsonHelper.Serialize(syncCompany)}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Erro ao atualizar empresa do ERP com informações alteradas no PDV -- {ex.Message}", ex);
            }

            return company;
        }


        /// <summary>
        /// Validation runs in a fixed order: an operation type other than 5 throws, then an invalid
        /// date throws, then an operation with no items returns null without converting or saving
        /// anything.
        /// </summary>
        private Coupon SaveOperationCoupon(RalsaZo.Models.Sync.Operation operation, IPdvInvoice posData, RalsaZo.Models.Sync.Client clientPDV, List<User> userList = null)
        {
            if (operation.OperationTypeID != 5)
            {
                throw new InvalidOperationException($"Operation ID={operation.ID} não é uma operação de venda, não é possível gerar um cupom com ela");
            }

            // Rejects an unset date and any date whose year is before 2015.
            if(operation.Date == DateTime.MinValue || operation.Date.Year < 2015)
            {
                throw new InvalidOperationException($"Operation ID={operation.ID} não tem uma data válida -- Data: {operation.Date.ToString()}");
            }

            //Se for uma operação sem itens, significa que ela é uma operação de abertura de consumação ou mesa comanda, então não tem que gerar cupom para essa operação
            if (operation.OperationItemList == null || operation.OperationItemList.Count == 0)
            {
                return null;
            }

            // Declared outside the try so the catch can serialize it; when conversion fails it is
            // still null, so the log records a null coupon.
            Coupon coupon = null;

            try
            {
                coupon = ConvertOperationToCoupon(operation, posData);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Erro ao converter a Operação do PDV para Cupom -- {ex.Message}", $"OperationID={operation.ID}, Coupon={JsonHelper.Serialize(coupon)}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Erro ao converter a Operação do PDV para Cupom -- OperationID={operation.ID} -- {ex.Message}", ex);
            }


            coupon.PosID = posData.PdvID;

            try
            {
                // SaveCoupon's result replaces the local coupon, so CheckCouponInvoice receives
                // the saved object rather than the converted one.
                coupon = SaveCoupon(coupon, posData, operation, clientPDV, userList);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Erro ao salvar Cupom -- {ex.Message}", $"OperationID={operation.ID}, Coupon={JsonHelper.Serialize(coupon)}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Erro ao salvar Cupom -- OperationID={operation.ID} -- {ex.Message}", ex);
            }


            // This call is outside any try, so its exceptions reach the caller without the
            // wrapping used above.
            CheckCouponInvoice(operation, coupon);

            return coupon;
        }

        /// <summary>
        /// Does no persistence. It mutates the operation and its items: item Amount, TotalValue,
        /// DiscountValue and DiscountPercent, and the operation's TotalValue, SubtotalValue and
        /// DiscountValue, so callers see the repaired values afterwards.
        /// </summary>
        public Coupon ConvertOperationToCoupon(RalsaZo.Models.Sync.Operation operation, IPdvInvoice posData, IAddressInvoice companyBillingAddress = null)
        {
            // A null CouponID becomes 0; any other value is converted to int.
            var coupon = new Coupon()
            {
                CouponID = operation.CouponID == null ? 0 : Convert.ToInt32(operation.CouponID),
                OfflineID = operation.ID,
                IssueDate = operation.Date,
                FinancialOrigin = FinancialOriginsEnum.PDV,
                PdvID = posData.PdvID
            };

            coupon.PosID = coupon.PdvID;

            coupon.OperatorID = (int?)(operation.OperatorID);

            // SellerID is set only when positive; zero or negative leaves the coupon's default.
            if (operation.SellerID > 0)
            {
                coupon.SellerID = operation.SellerID;
            }

            if (operation.DeliveryStartDate.HasValue)
            {
                coupon.DeliveryStartDate = operation.DeliveryStartDate;
            }

            if (operation.DeliveryEndDate.HasValue)
            {
                coupon.DeliveryEndDate = operation.DeliveryEndDate;
            }

            if (operation.DeliveryPersonName != null)
            {
                coupon.DeliveryPersonName = operation.DeliveryPersonName;
            }

            coupon.IsDelivery = operation.IsDelivery;

            coupon.IsTakeOut = operation.IsTakeOut;

            coupon.IsScheduled = operation.IsScheduled;

            if (operation.ScheduledDateTime.HasValue)
            {
                coupon.ScheduledDateTime = operation.ScheduledDateTime;
            }

            if (operation.DeliveryPartnerID.HasValue)
            {
                coupon.DeliveryPartnerID = operation.DeliveryPartnerID;
            }

            // Cancel date and user are copied only for cancelled operations, so a non-cancelled
            // coupon keeps its defaults even when the operation carries them.
            coupon.IsCanceled = operation.Status == OperationStatus.Cancelado ? true : false;

            if (coupon.IsCanceled)
            {
                coupon.CancelDate = operation.CancelDate;
                coupon.CancelUserID = operation.CancelUserID;
            }

            // The client object always exists with an Undefined entity type, so the fidelity
            // assignment below needs no null check. Client data is copied only when name, CPF,
            // CNPJ or email is non-empty; a phone alone does not count.
            coupon.Client = new RalsaZo.Models.Person.Client();
            coupon.Client.PersonEntityType = PersonEntityTypesEnum.Undefined;

            coupon.ClientIdCode = operation.ClientIdCode;

            if (operation.Client != null)
            {
                if (!string.IsNullOrEmpty(operation.Client.Name) || !string.IsNullOrEmpty(operation.Client.CPF) || !string.IsNullOrEmpty(operation.Client.CNPJ) || !string.IsNullOrEmpty(operation.Client.Email))
                {
                    coupon.ClientID = operation.Client.ClientID;
                    coupon.Client.ClientID = operation.Client.ClientID;
                    coupon.Client.Name = operation.Client.Name;
                    coupon.Client.OfficialName = operation.Client.Name;
                    coupon.Client.Cpf = operation.Client.CPF;
                    coupon.Client.Cnpj = operation.Client.CNPJ;
                    coupon.Client.Email = operation.Client.Email;
                    // PersonType is cast straight to the enum with no range check.
                    coupon.Client.PersonEntityType = (PersonEntityTypesEnum)operation.Client.PersonType;
                    coupon.Client.Phone = operation.Client.Phone;
                }
            }

            if (operation.ClientAddress != null)
            {
                var deliveryAddress = new ClientAddress() 
                {
                    ClientAddressID = operation.ClientAddress.ClientAddressID,
                    Address = operation.ClientAddress.Address,
                    Number = operation.ClientAddress.Number,
                    Complement = operation.ClientAddress.Complement,
                    District = operation.ClientAddress.Quarter,
                    Zipcode = operation.ClientAddress.ZipCode,
                    City = operation.ClientAddress.CityName,
                    State = operation.ClientAddress.StateName,
                    Country = operation.ClientAddress.CountryName
                };

                coupon.DeliveryAddress = deliveryAddress;
            }

            // The client's own fidelity account wins and the operation-level one is the fallback.
            // When operation.Client is null, the operation-level account is not used at all.
            if (operation.Client != null)
            {
                if (operation.Client.FidelityAccount != null || operation.FidelityAccount != null)
                {
                    coupon.Client.FidelityAccount = operation.Client.FidelityAccount == null ? operation.FidelityAccount : operation.Client.FidelityAccount;
                }
            }

            // Gross value of the non-cancelled items, computed from the raw fields before the
            // amount repair below. Sum over double? skips nulls, so an item with a null Amount
            // adds nothing here even after the loop fills its Amount in.
            double? totalValue = operation.OperationItemList.Where(x => !x.IsCanceled).ToList().Sum(a => a.SaleValue * a.Amount);

            coupon.TotalCost = 0;

            // For each non-cancelled item the loop adds cost, then repairs the discount, then
            // repairs the amount, in that order. Cancelled items are left untouched.
            foreach (var item in operation.OperationItemList)
            {
                if (!item.IsCanceled)
                {
                    coupon.TotalCost += (decimal)(item.GetCostValue());
                }

                //Trata os itens que estavam com desconto, para tentar arrumar o problema do decimal
                //Alguns não estavam recebendo o desconto no total do item
                if (!item.IsCanceled)
                {
                    // Repairs a percentage discount whose value was left at zero. If sale exceeds
                    // unit and total equals unit times amount, the value is set to the gap. For
                    // example, sale 10.00, unit 9.00, amount 2 and total 18.00 give 20.00 − 18.00
                    // = 2.00. If sale equals unit and the total shows no reduction, the percentage
                    // is zeroed. Any other case is left as it is.
                    if (item.DiscountPercent > 0 && item.DiscountValue == 0)
                    {
                        if (Math.Round(item.GetSaleValue(), 2) > Math.Round(item.GetUnitValue(), 2) && Math.Round(item.GetTotalValue(), 2) == (Math.Round(item.GetUnitValue() * item.GetAmount(), 2)))
                        {
                            item.DiscountValue = Math.Round((Math.Round(item.GetSaleValue() * item.GetAmount(), 2) - Math.Round(item.GetTotalValue(), 2)), 2);
                            logger.WriteError(null, $"O item da operação tem um desconto em percentual, no entanto esse desconto percentual não estava somando no campo de valor do desconto do item como deveria", $"ItemID={item.ID}, OperationID={operation.ID}, Desconto percentual={item.DiscountPercent}% -- request={JsonHelper.Serialize(operation)}", MethodBase.GetCurrentMethod());
                        }
                        else if (Math.Round(item.GetSaleValue(), 2) == Math.Round(item.GetUnitValue(), 2) && (Math.Round(item.GetTotalValue(), 2)) == (Math.Round(item.GetUnitValue() * item.GetAmount(), 2)))
                        {
                            item.DiscountPercent = 0;
                            logger.WriteError(null, $"O item da operação tinha um desconto percentual, no entanto esse desconto aparentemente estava errado e foi alterado para Zero", $"ItemID={item.ID}, OperationID={operation.ID} -- request={JsonHelper.Serialize(operation)}", MethodBase.GetCurrentMethod());
                        }
                    }
                }

                if (!item.IsCanceled)
                {
                    // A null or zero Amount is rebuilt as SaleValue / UnitValue, with nulls read
                    // as 0, and TotalValue is set to SaleValue. For example, sale 15 and unit 5
                    // give Amount 3 and TotalValue 15.
                    if ((item.Amount == null || item.Amount == 0))
                    {
                        item.Amount = item.SaleValue.GetValueOrDefault() / item.UnitValue.GetValueOrDefault();

                        item.TotalValue = item.SaleValue;

                        logger.WriteMessage($"O campo Amount estava com valor null e foi ajustado para a SaleValue/UnitValue", $"OperationItemID={item.ID}, valor calculado={item.SaleValue / item.UnitValue}, operation={JsonHelper.Serialize(operation)}");
                    }
                }

            }

            // Item-level discount: for each non-cancelled item, sale times amount is rounded away
            // from zero to cents and the item total is subtracted. The sum is then rounded to even
            // cents. For example, sale 3.335 and amount 1 round to 3.34, and a total of 3.30
            // leaves 0.04. It uses the same per-item formula as CouponItem.Discount.
            var generatedDiscount = (double)System.Math.Round((operation.OperationItemList.Where(x => !x.IsCanceled).ToList().Sum(a => (System.Math.Round((decimal)a.GetSaleValue() * (decimal)a.GetAmount(), 2, MidpointRounding.AwayFromZero) - (decimal)a.GetTotalValue()))), 2, MidpointRounding.ToEven);

            // A zero operation total is rebuilt as gross minus the item-level discount; for
            // example, 50 − 5 gives 45. A zero subtotal then takes that rebuilt total.
            if (operation.TotalValue == 0)
            {
                operation.TotalValue = totalValue - generatedDiscount;

                //Se isso estava null antes, o cálculo estava dando errado lá embaixo para preencher subtotal e total 
                if (operation.SubtotalValue == 0)
                    operation.SubtotalValue = operation.GetTotalValue();

                logger.WriteError(null, $"A operação estava com valor Total ZERO então o valor total foi atualizado para o valor calculado", $"OperationID={operation.ID}, valor calculado={operation.TotalValue}, operation={JsonHelper.Serialize(operation)}");
            }

            //Correção caso a operação tenha desconto percentual e o campo de desconto value está zerado
            if (operation.DiscountPercent > 0 && operation.DiscountValue == 0)
            {
                // Computed on the total as it stands now, which may be the one just rebuilt. For
                // example, a total of 200 with 10% gives 20.00.
                operation.DiscountValue = Math.Round((operation.GetTotalValue() * (operation.DiscountPercent / 100)), 2);
                logger.WriteError(null, $"A operação {operation.ID} tem um desconto em percentual de {operation.DiscountPercent}% no total, no entanto esse desconto percentual não estava somado no campo de valor de desconto da venda como deveria, campo do total do desconto da venda foi atualizado para: {operation.DiscountPercent}", JsonHelper.Serialize(operation));
            }

            var totalDiscountValue = System.Math.Round(operation.DiscountValue, 2);

            // The coupon discount combines the item-level discount with the operation-level
            // discount. Subtotal and Total come from the operation's getters and are not
            // recomputed from items.
            var totalDiscount = Math.Round((generatedDiscount + totalDiscountValue), 2);

            coupon.Subtotal = (decimal)operation.GetSubtotalValue();
            coupon.Discount = (decimal)totalDiscount;
            coupon.Total = (decimal)operation.GetTotalValue();
            coupon.TotalTip = 0;

            // Optional totals are copied only when present. TotalTip falls back to the 0 set
            // above, while TotalRescue and TotalDeliveryFee keep the coupon's defaults.
            if (operation.TotalRescue.HasValue)
                coupon.TotalRescue = operation.TotalRescue.Value;
            if (operation.TotalTip!=null)
               coupon.TotalTip = (decimal)operation.TotalTip.Value;
            if (operation.TotalDeliveryFee != null)
               coupon.TotalDeliveryFee=(decimal)operation.TotalDeliveryFee.Value;

            coupon.PaidValue = 0;
            coupon.ReturnValue = 0;

            // Cancelled transactions are ignored. A transaction counts as paid only when IsDebit
            // is false; every other value goes to ReturnValue. For example, a 100 credit and a 20
            // debit give PaidValue 100 and ReturnValue 20.
            if (operation.TransactionList != null)
            {
                foreach (var transaction in operation.TransactionList)
                {
                    if (!transaction.IsCanceled)
                    {
                        if (transaction.IsDebit == false)
                            coupon.PaidValue += (decimal)transaction.GetValue();
                        else
                            coupon.ReturnValue += (decimal)transaction.GetValue();
                    }
                }
            }

            coupon.IsCanceled = operation.Status == OperationStatus.Cancelado ? true : false;

            coupon.IsContigency = false;

            // Both lists must exist before the fill methods run, since item filling adds to
            // coupon.Items directly.
            coupon.Items = new List<CouponItem>();
            coupon.Payments = new List<CouponPayment>();

            coupon.COO = operation.COO;

            coupon.HasCourtesy = operation.HasCourtesy;

            coupon.PartnerID = operation.PartnerID;
            coupon.PartnerClientCpfCnpj = operation.PartnerClientCpfCnpj;
            coupon.PartnerDataResponseJson = operation.PartnerDataResponseJson;

            // The ERP id comes from DeliverymanID, and the offline id comes from the operation
            // deliveryman's ID.
            if (operation.Deliveryman != null)
            {
                var deliveryman = new Deliveryman();
                deliveryman.DeliverymanID = operation.Deliveryman.DeliverymanID;
                deliveryman.Name = operation.Deliveryman.Name;
                deliveryman.IsActive = operation.Deliveryman.IsActive;
                deliveryman.OfflineID = operation.Deliveryman.ID;

                coupon.Deliveryman = deliveryman;
            }

            if (operation.DeliveryType != null)
            {
                var deliveryType = new DeliveryType();

                deliveryType.DeliveryTypeID = operation.DeliveryType.DeliveryTypeID;
                deliveryType.IsActive = operation.DeliveryType.IsActive;
                deliveryType.Name = operation.DeliveryType.Name;
                deliveryType.Cnpj = operation.DeliveryType.Cnpj;

                coupon.DeliveryType = deliveryType;
            }

            if (operation.DeliverySequence != null)
                coupon.DeliverySequence = operation.DeliverySequence.Value;

            // Events stays null when the operation has no event list or an empty one, because the
            // list is created only on the first event. A null event name gets a fixed fallback
            // text.
            if (operation.OperationEventList != null)
            {
                foreach (var opEvent in operation.OperationEventList)
                {
                    var couponEvent = new RalsaZo.Models.Pos.CouponEvent();

                    couponEvent.ApprovalUserID = opEvent.UserID;
                    couponEvent.BarTabNumberFrom = opEvent.BarTabNumberFrom;
                    couponEvent.Date = opEvent.Date;
                    couponEvent.ReasonTypeID = opEvent.ReasonTypeID;
                    couponEvent.ReasonName = opEvent.Name == null ? "Motivo não informado" : opEvent.Name;
                    couponEvent.ConsumptionID = opEvent.ConsumptionID;

                    if (coupon.Events == null)
                    {
                        coupon.Events = new List<RalsaZo.Models.Pos.CouponEvent>();
                    }

                    coupon.Events.Add(couponEvent);

                }

            }

            // Only the ID, address line and state name are copied into the billing address.
            if (companyBillingAddress != null)
            {
                coupon.BillingAddress = new ClientAddress();
                coupon.BillingAddress.AddressID = companyBillingAddress.AddressID;
                coupon.BillingAddress.Address = companyBillingAddress.Address;
                coupon.BillingAddress.State = companyBillingAddress.StateName;
            }

            // Items are built after all repairs above, so they see the corrected amounts, totals
            // and discounts. Payments are filled last.
            FillCouponItemsUsingOperationItemList(ref coupon, operation.OperationItemList);

            FillCouponPaymentsUsingOperationTransactions(ref coupon, operation.TransactionList);

            return coupon;
        }

        /// <summary>
        /// preenche os itens de cupom a partir dos dados da lista de operation items
        /// </summary>
        /// <param name="coupon"></param>
        /// <param name="listOperationItem"></param>
        private void FillCouponItemsUsingOperationItemList(ref Coupon coupon, List<OperationItem> listOperationItem)
        {
            // ECFNumber is 1-based and counts every item, including cancelled ones, so the third
            // item gets 3 even when the second is cancelled.
            int ecfNumber = 0;

            foreach (var item in listOperationItem)
            {
                ecfNumber++;

                var couponItem = new CouponItem();

                couponItem.CouponItemID = 0;
                couponItem.CouponID = 0;
                // ItemUnitID starts at 1. It is overwritten from item.Item.ItemUnitID when a
                // catalog item is attached, and again from item.ItemUnitID when Fragmentation is
                // non-null; the last assignment wins.
                couponItem.ItemUnitID = 1;
                couponItem.Amount = (decimal)item.GetAmount();
                couponItem.Value = (decimal)item.GetSaleValue();
                couponItem.Cost = (decimal)item.GetCostValue();
                // Gross is rounded away from zero to cents, the item total is subtracted, and the
                // result is rounded to even cents. It goes negative when the total exceeds the
                // gross.
                couponItem.Discount = System.Math.Round((System.Math.Round((decimal)item.GetSaleValue() * (decimal)item.GetAmount(), 2, MidpointRounding.AwayFromZero) - (decimal)item.GetTotalValue()), 2, MidpointRounding.ToEven);
                couponItem.DiscountPercentage = (decimal)item.DiscountPercent;
                couponItem.Total = (decimal)item.GetTotalValue();
                couponItem.ItemID = (int)item.ItemID;
                // ItemGridID is set only for a positive GridID.
                if (item.GridID > 0)
                    couponItem.ItemGridID = (int)item.GridID;

                couponItem.Item = new RalsaZo.Models.Catalog.Item()
                {
                    ItemID = couponItem.ItemID,
                    ItemGridID = couponItem.ItemGridID,
                    BarCode = item.Barcode,
                    Name = item.Name,
                    NcmID = item.TaxNcmCodeID,                    
                    CestID = item.CestID,
                    InStock = item.MovesStock,
                    MovesStock = item.MovesStock
                };

                // The Cest object is built only when both the ID and the code are present; CestID
                // is already copied on the item either way.
                if(item.CestID != null && !string.IsNullOrEmpty(item.CestCode))
                {
                    couponItem.Item.Cest = new RalsaZo.Models.Tax.Cest()
                    {
                        CestID = item.CestID ?? 0,
                        CestCode = item.CestCode
                    };
                }

                if (item.Item!=null){

                   // A null TaxNcmCodeID also differs from 0 in C#, so it enters this block and
                   // gives NcmID 0 through the null-coalescing operator.
                   if (item.Item.TaxNcmCodeID !=0){

                        couponItem.Item.Ncm=new RalsaZo.Models.Tax.Ncm();
                        couponItem.Item.Ncm.NcmID = item.Item.TaxNcmCodeID ?? 0;
                        couponItem.Item.Ncm.Name = item.Item.TaxNcmCode;
                        couponItem.Item.CstID = item.Item.CstId;
                        couponItem.Item.Ncm.NcmCode = item.Item.TaxNcmCodeNumber;
                        // Only the exact text "0.00000" or an empty string takes this shortcut;
                        // other zero spellings go through the parse and also give 0.
                        if(item.Item.TaxNcmCodeTotalTax == "0.00000" || string.IsNullOrEmpty(item.Item.TaxNcmCodeTotalTax))
                        {
                            couponItem.Item.Ncm.TaxValue = 0.0m;
                        }
                        else
                        {
                            // An unparseable tax text leaves TaxValue at 0, because TryParse
                            // outputs 0 on failure. Parsing uses the invariant culture.
                            _ = decimal.TryParse(item.Item.TaxNcmCodeTotalTax, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal tax);
                            couponItem.Item.Ncm.TaxValue = tax;
                        }
                        couponItem.Item.Ncm.Exception = item.Item.TaxNcmCodeException ?? 0;

                    }
                   // These two values apply whenever a catalog item is attached, whether or not
                   // the NCM block ran.
                   couponItem.Item.InMoveStockComposite = item.Item.InMoveStockComposite;
                   couponItem.ItemUnitID = Convert.ToInt32(item.Item.ItemUnitID);
                }

                if (item.MeasureUnit != null)
                {
                    couponItem.Item.ItemUnit = new RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit()
                    {
                        Code = item.MeasureUnit
                    };
                }

                // The coupon item gets its own ItemUnit instance holding the same code, so
                // changing one object does not change the other.
                if (couponItem.Item.ItemUnit != null)
                {
                    couponItem.ItemUnit = new RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit()
                    {
                        Code = couponItem.Item.ItemUnit.Code
                    };
                }


                if (item.Fragmentation != null)
                {
                    couponItem.ItemUnitID = Convert.ToInt32(item.ItemUnitID);
                }

                couponItem.InStock = item.MovesStock;
                // OfflineID is null when the operation item's ID is null.
                couponItem.OfflineID = item.ID?.ToString();
                couponItem.ECFCode = item.Barcode;
                couponItem.ECFNumber = ecfNumber;
                couponItem.IsCourtesy = item.IsCourtesy;
                couponItem.IsTip = item.IsTip;
                couponItem.ParentOfflineID = item.ParentOperationItemID;
                couponItem.PreSaleID = item.PreSaleID == null ? null : item.PreSaleID;
                // Cancelled items are still added, only flagged, so the coupon keeps every line of
                // the operation.
                couponItem.in_canceled = item.IsCanceled ? true : false;

                // As with coupon events, the list is created on the first event, so ItemEvent
                // stays null for items without events, and a null name gets fallback text.
                if (item.ItemEvents != null)
                {
                    foreach (var itemEvent in item.ItemEvents)
                    {
                        var couponItemEvent = new RalsaZo.Models.Pos.CouponItemEvent();

                        couponItemEvent.ApprovalUserID = itemEvent.UserID;
                        couponItemEvent.BarTabNumberFrom = itemEvent.BarTabNumberFrom;
                        couponItemEvent.BarTabNumberTo = itemEvent.BarTabNumberTo;
                        couponItemEvent.Date = itemEvent.Date;
                        couponItemEvent.ReasonID = itemEvent.ReasonID;
                        couponItemEvent.ReasonName = itemEvent.Name == null ? "Motivo não informado." : itemEvent.Name;
                        couponItemEvent.ConsumptionItemID = itemEvent.ConsumptionItemID;

                        if (couponItem.ItemEvent == null)
                        {
                            couponItem.ItemEvent = new List<RalsaZo.Models.Pos.CouponItemEvent>();
                        }

                        couponItem.ItemEvent.Add(couponItemEvent);

                    }
                }

                coupon.Items.Add(couponItem);
            }
        }
    }
}
