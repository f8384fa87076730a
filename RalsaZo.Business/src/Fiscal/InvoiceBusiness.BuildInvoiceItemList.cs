/*
 * Turns an order into fiscal invoice lines and keeps their money fields consistent after rounding.
 * BuildInvoiceItemList walks the order items in sequence, carrying running totals so that shipping
 * and general taxes are split per line with the last or first line absorbing the rounding
 * remainder. It resolves each line's CFOP from a fixed precedence, caps tip lines, and applies
 * IBPT tax rates. The discount distributors spread a header discount proportionally over the lines
 * and then push the cent drift onto a single line. GenerateInvoiceNumber asks the data layer for
 * the next number and rejects one that is not above the last issued number; it and the CFOP lookup
 * use the partial class's installAttributes and logger.
 */
using RalsaZo.Models.Fiscal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using RalsaZo.Models.ZenvoVo;
using RalsaZo.Common;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region Private methods

        /// <summary>
        /// Returns true only for a non-NFCe invoice that has a stored Danfe whose characters at
        /// indexes 2 to 5 differ from the issue date formatted as yyMM. A null invoice, an NFCe, or
        /// an empty Danfe all return false.
        /// </summary>
        private bool recreateDanfe(Invoice invoice)
        {
            if (invoice == null)
            {
                return false;
            }
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
            {
                return false;
            }
            if (string.IsNullOrEmpty(invoice.Danfe))
            {
                return false;
            }
            // Danfe must have at least six characters and IssueDate must have a value; otherwise
            // the indexing or .Value throws.
            StringBuilder str = new StringBuilder(invoice.Danfe);
            string yearMonth = str[2].ToString() + str[3].ToString() + str[4].ToString() + str[5].ToString();
            return invoice.IssueDate.Value.ToString("yyMM") != yearMonth;
        }

        /// <summary>
        /// Spreads the part of BillDiscount not yet covered by item discounts over the items, in
        /// proportion to each item's Total. Example: totals 60.00 and 40.00, no item discounts,
        /// BillDiscount 10.00 gives a rate of 0.1, so the discounts become 6.00 and 4.00 and the
        /// totals become 54.00 and 36.00.
        /// </summary>
        private void DistributeInvoiceDiscount(Invoice invoice)
        {
            //Importante somente fazer isso para que a soma dos Items seja igual a Bill Discount
            double totalItemValue = Math.Round(invoice.Items.Sum(x => x.Total), 2);
            // Item discounts are summed before the spread so that only the uncovered remainder is
            // distributed.
            double totalItemDiscount = Math.Round(invoice.Items.Sum(x => x.Discount), 2);
            double diffItemDiscount = Math.Round(invoice.BillDiscount - totalItemDiscount, 2);
            // When item discounts already equal or exceed BillDiscount, nothing is changed.
            if (diffItemDiscount > 0)
            {
                // The rate is computed once from the totals before any reduction, so every item
                // uses the same rate. This needs a non-zero item total.
                double itemPercBillDiscount = diffItemDiscount / totalItemValue;
                foreach (InvoiceItem inItem in invoice.Items)
                {
                    double newDiscountForItem = inItem.Total * itemPercBillDiscount;
                    inItem.Discount = Math.Round(inItem.Discount + newDiscountForItem, 2);
                    inItem.Total = Math.Round(inItem.Total - newDiscountForItem, 2);
                }

                // Rounding each item to cents can leave the summed discounts a cent or so away
                // from BillDiscount. The steps below move that drift onto individual items.
                double totalBillDiscount = Math.Round(invoice.BillDiscount, 2);
                double totalItemDiscountAfterProcess = Math.Round(invoice.Items.Sum(x => x.Discount), 2);
                if (totalBillDiscount != totalItemDiscountAfterProcess)
                {
                    double diff = totalBillDiscount - totalItemDiscountAfterProcess;
                    // A negative diff means the items carry too much discount. The excess is
                    // removed walking backward from the last item, emptying a smaller discount and
                    // moving on to the previous item. This changes only Discount; Total keeps the
                    // value from the proportional pass.
                    if (diff < 0)
                    {
                        int idxItem = invoice.Items.Count - 1;
                        diff = Math.Abs(Math.Round(diff, 2));
                        while (diff > 0 && idxItem >= 0)
                        {
                            InvoiceItem invoiceItemCorrect = invoice.Items[idxItem];
                            if (invoiceItemCorrect.Discount >= diff)
                            {
                                invoiceItemCorrect.Discount = Math.Round(invoiceItemCorrect.Discount - diff, 2);
                                diff = 0;
                            }
                            else
                            {
                                diff -= invoiceItemCorrect.Discount;
                                invoiceItemCorrect.Discount = 0;
                            }
                            idxItem--;
                        }
                    }
                    else //Quando diff é maior que 0, adiciona o desconto a diferença no primeiro item válido
                    {
                        // A positive diff goes whole onto the first item whose Total minus
                        // Discount exceeds it in absolute value. If no item qualifies, the drift
                        // stays, and this addition is not rounded.
                        InvoiceItem invoiceItemCorrect = invoice.Items.FirstOrDefault(x => Math.Abs(x.Total - x.Discount) > Math.Abs(diff));
                        if (invoiceItemCorrect != null)
                        {
                            invoiceItemCorrect.Discount = invoiceItemCorrect.Discount + diff;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same proportional spread and cent correction as DistributeInvoiceDiscount, but
        /// takes the target from TotalDiscount (null counts as 0) and leaves tip items out of the
        /// totals and the spread.
        /// </summary>
        private void DistributeOrderDiscount(Order order)
        {
            double totalItemValue = Math.Round(order.Items.Where(x => !x.IsTip.GetValueOrDefault()).Sum(x => x.Total), 2);
            double totalItemDiscount = Math.Round(order.Items.Where(x => !x.IsTip.GetValueOrDefault()).Sum(x => x.Discount), 2);
            double diffItemDiscount = Math.Round(order.TotalDiscount.GetValueOrDefault() - totalItemDiscount, 2);
            // The non-tip list is built once so that the proportional loop never touches tip
            // lines.
            List<OrderItem> itensListWithoutTip = order.Items.Where(x => !x.IsTip.GetValueOrDefault()).ToList();
            if (diffItemDiscount > 0)
            {
                double itemPercBillDiscount = diffItemDiscount / totalItemValue;
                foreach (OrderItem inItem in itensListWithoutTip)
                {
                    double newDiscountForItem = inItem.Total * itemPercBillDiscount;
                    inItem.Discount = Math.Round(inItem.Discount + newDiscountForItem, 2);
                    inItem.Total = Math.Round(inItem.Total - newDiscountForItem, 2);
                }

                double totalBillDiscount = Math.Round(order.TotalDiscount.GetValueOrDefault(), 2);
                double totalItemDiscountAfterProcess = Math.Round(order.Items.Where(x => !x.IsTip.GetValueOrDefault()).Sum(x => x.Discount), 2);
                if (totalBillDiscount != totalItemDiscountAfterProcess)
                {
                    double diff = totalBillDiscount - totalItemDiscountAfterProcess;
                    if (diff < 0)
                    {
                        // The backward walk indexes order.Items directly, so it can step over tip
                        // items as well as non-tip ones.
                        int idxItem = order.Items.Count - 1;
                        diff = Math.Abs(Math.Round(diff, 2));
                        while (diff > 0 && idxItem >= 0)
                        {
                            OrderItem invoiceItemCorrect = order.Items[idxItem];
                            if (invoiceItemCorrect.Discount >= diff)
                            {
                                invoiceItemCorrect.Discount = Math.Round(invoiceItemCorrect.Discount - diff, 2);
                                diff = 0;
                            }
                            else
                            {
                                diff -= invoiceItemCorrect.Discount;
                                invoiceItemCorrect.Discount = 0;
                            }
                            idxItem--;
                        }
                    }
                    else //Quando diff é maior que 0, adiciona o desconto a diferença no último item válido
                    {
                        // Unlike the invoice version, a positive drift goes onto the last non-tip
                        // item and is rounded to cents.
                        OrderItem invoiceItemCorrect = order.Items.Where(x => !x.IsTip.GetValueOrDefault()).LastOrDefault();
                        if (invoiceItemCorrect != null)
                        {
                            invoiceItemCorrect.Discount = Math.Round(invoiceItemCorrect.Discount + diff, 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one InvoiceItem per order item, in order, numbered from 1. It throws
        /// InvalidOperationException with the 1-based item number when a non-service item has no
        /// NCM, unless the model is ModelNfSeEmail.
        /// </summary>
        private List<InvoiceItem> BuildInvoiceItemList(ICompanyInvoice company, Order order, ITransactionNatureTaxCfopInvoice transactionNatureTaxCFOP, IList<ITransactionNatureTaxCfopItemInvoice> listTransactionNatureTaxCFOPItem, IList<ITaxIBPTInvoice> taxIbptList, InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, string cfopMoreIncidence)
        {
            List<InvoiceItem> invoiceListItem = new List<InvoiceItem>();
            double orderShippingValue = order.Shipping.GetValueOrDefault();
            double GeneralTaxes = order.GeneralTaxes.GetValueOrDefault();
            double invoceGeneralTaxes = 0;
            double invoceGeneralTaxesdDiff = 0;

            double totalInvoice = order.Items.Sum(x => x.Value);
            if (GeneralTaxes > 0)
            {
                // Even per-item share of GeneralTaxes, rounded to cents. Example: 10.00 over 3
                // items gives 3.33 each.
                invoceGeneralTaxes = Math.Round(GeneralTaxes / order.Items.Count, 2);
            }

            // The remainder is computed only when the share is strictly above 0.01. Example: 20.00
            // over 3 items gives a share of 6.67 and a remainder of 20.00 - 20.01 = -0.01, which
            // the first item absorbs later.
            if (invoceGeneralTaxes > 0.01)
            {
                invoceGeneralTaxesdDiff = Math.Round(GeneralTaxes - (invoceGeneralTaxes * order.Items.Count), 2);
            }

            // Running state for the shipping split. itemCalcShipping counts the lines already
            // given shipping so that CalculateShippingForItem can recognise the last one, and the
            // accumulated sum lets that last line take the exact remainder.
            int itemCalcShipping = 0;
            int totalItemList = order.Items.Count;
            double orderShippingItemsTotal = order.Items.Sum(x => x.Value);
            double accumulatedShippingCalculated = 0;

            for (int j = 0; j < order.Items.Count; j++)
            {
                OrderItem orderItem = order.Items[j];
                InvoiceItem invoiceItem = new InvoiceItem(orderItem);
                //O pedido já vem com as propriedades TOTAL e VALUE somadas, mantendo a mesma lógica que o Restaurante
                //Portanto na nota, devemos corrigir a informação
                if (invoiceModel == InvoiceModelEnum.NFCe)
                {
                    // For NFCe the line is reduced to a single net unit. When there is a discount
                    // and the copied Total exceeds the order item's Total by at least a cent, the
                    // discount is subtracted first. Value then equals Total, Amount is 1 and
                    // Discount is cleared.
                    if (invoiceItem.Discount > 0 && Math.Round(invoiceItem.Total - orderItem.Total, 2) > 0)
                    {
                        invoiceItem.Total = Math.Round(invoiceItem.Total - invoiceItem.Discount, 2);
                    }
                    invoiceItem.Value = invoiceItem.Total;
                    invoiceItem.Amount = 1;
                    invoiceItem.Discount = 0;
                }
                invoiceItem.OriginKey = orderItem.OrderItemID;
                //Atualiza o valor do idenitficador
                invoiceItem.InvoiceItemSequencial = j + 1;
                //Atualiza se o item é taxa
                invoiceItem.IsTip = orderItem.IsTip;
                //Validação de NCM
                if (invoiceModel != InvoiceModelEnum.ModelNfSeEmail)
                {
                    // Service items get the fixed NCM string, which also skips the IBPT lookup
                    // further down.
                    if (orderItem.IsService.GetValueOrDefault() != 0)
                    {
                        invoiceItem.NcmCode = "99999999";
                    }
                    else if (string.IsNullOrEmpty(orderItem.NcmCode))
                    {
                        throw new InvalidOperationException(string.Format("O Item Nº {0} não possui NCM válido", j + 1));
                    }
                }

                //Calcular frete antes do rateio do imposto
                double shippingValue = 0;
                // Shipping is split by each item's Value against the sum of all Values. Example:
                // 10.00 over three equal items gives 3.33, 3.33 and then 10.00 - 6.66 = 3.34.
                if (orderShippingValue > 0)
                {
                    shippingValue = CalculateShippingForItem(orderItem.Value, orderShippingItemsTotal, orderShippingValue, accumulatedShippingCalculated, itemCalcShipping, totalItemList);
                    itemCalcShipping++;
                    accumulatedShippingCalculated += shippingValue;
                }
                invoiceItem.Shipping = shippingValue;

                //Rateio de Impostos
                if (invoceGeneralTaxes < 0.01)
                {
                    if (invoiceListItem.Sum(x => x.GeneralTaxes) < GeneralTaxes)
                    {
                        invoiceItem.GeneralTaxes = 0.01;
                    }
                    else
                    {
                        if (invoiceListItem.Sum(x => x.GeneralTaxes) < GeneralTaxes)
                        {
                            invoiceItem.GeneralTaxes = invoceGeneralTaxes;
                        }
                    }
                }
                else if (invoiceListItem.Sum(x => x.GeneralTaxes) < GeneralTaxes)
                {
                    invoiceItem.GeneralTaxes = invoceGeneralTaxes;
                }
                // The rounding remainder, which can be negative, goes onto the first line only.
                if (j == 0 && invoceGeneralTaxesdDiff != 0)
                {
                    invoiceItem.GeneralTaxes += invoceGeneralTaxesdDiff;
                }

                //Rateio de desconto de seguro de item
                invoiceItem.Insurance = Math.Round(invoiceItem.Insurance.GetValueOrDefault(), 2);

                //Regras de preenchimento de CFOP do item
                if (orderItem.TaxCfopID.GetValueOrDefault(0) > 0 && !string.IsNullOrEmpty(orderItem.TaxCfopCode))
                {
                    invoiceItem.TaxCfopID = orderItem.TaxCfopID.Value;
                    invoiceItem.TaxCfopCode = orderItem.TaxCfopCode;
                    invoiceItem.IsCfopST = orderItem.IsCfopST;
                    invoiceItem.IsCfopSale = orderItem.IsCfopSale;
                }
                else
                {
                    ITransactionNatureTaxCfopItemInvoice taxCfopItem = listTransactionNatureTaxCFOPItem.FirstOrDefault(a => a.ItemID == orderItem.ItemID);
                    if (taxCfopItem != null)
                    {
                        invoiceItem.TaxCfopID = taxCfopItem.TaxCfopID;
                        invoiceItem.TaxCfopCode = taxCfopItem.TaxCfopCode;
                        invoiceItem.IsCfopSale = taxCfopItem.IsCfopSale;
                    }
                    else
                    {
                        if (transactionNatureTaxCFOP != null && transactionNatureTaxCFOP.TaxCfopID > 0)
                        {
                            invoiceItem.TaxCfopID = transactionNatureTaxCFOP.TaxCfopID;
                            invoiceItem.TaxCfopCode = transactionNatureTaxCFOP.TaxCfopCode;
                            invoiceItem.IsCfopST = transactionNatureTaxCFOP.IsCfopST;
                            invoiceItem.IsCfopSale = transactionNatureTaxCFOP.IsCfopSale;
                        }
                        else
                        {
                            invoiceItem.TaxCfopID = null;
                            invoiceItem.TaxCfopCode = null;
                        }
                    }
                }

                //Implementação da CFOP caso a nota tenha incidência de ITEM VALIDA
                if (orderItem.TaxCfopID.GetValueOrDefault(0) == 0 && !string.IsNullOrEmpty(cfopMoreIncidence))
                {
                    List<TaxCfop> cfopList = new TaxCfopDataAccess(installAttributes, logger).ListForInvoice();
                    invoiceItem.TaxCfopID = cfopList.FirstOrDefault(x => x.Code == cfopMoreIncidence)?.TaxCfopID;
                    invoiceItem.TaxCfopCode = cfopMoreIncidence;
                }

                // A tip line's value is capped at 10% of the non-tip totals, and any tip above
                // that cap goes into GeneralTaxes. For example, non-tip totals of 100.00 with a
                // TotalTip of 12.00 give a Value of 10.00 and GeneralTaxes of 2.00, when no share
                // was assigned earlier. If a share was already assigned, any tip above the cap is
                // added on top of it.
                if (invoiceItem.IsTip.GetValueOrDefault(false))
                {
                    double perc = 0.1;
                    double valueTip = Math.Round(order.Items.Where(x => !x.IsTip.GetValueOrDefault()).Sum(x => x.Total) * perc, 2);
                    if (invoiceItem.GeneralTaxes != null)
                    {
                        invoiceItem.GeneralTaxes = invoiceItem.GeneralTaxes + Math.Max(0, order.TotalTip.GetValueOrDefault(0) - valueTip);
                    }
                    else
                    {
                        if (valueTip < order.TotalTip.GetValueOrDefault(0))
                        {
                            invoiceItem.GeneralTaxes = order.TotalTip.GetValueOrDefault(0) - valueTip;
                        }
                    }
                    //Sempre que temos a CFOP 5949 - Valor sem nota precisamos enviar o tributo de GeneralTaxes zerado SEFAZ RS
                    if (invoiceItem.GeneralTaxes.GetValueOrDefault() < 0.01)
                    {
                        invoiceItem.GeneralTaxes = 0;
                    }
                    // The line's Value is the smaller of the tip cap and TotalTip.
                    invoiceItem.Value = valueTip > order.TotalTip.GetValueOrDefault(0) ? order.TotalTip.GetValueOrDefault(0) : valueTip;
                    invoiceItem.Total = invoiceItem.Value;
                    // Setting CstDigit to 0 makes the IBPT step below use the federal rate for
                    // this line.
                    invoiceItem.CstDigit = 0;

                    // For companies whose billing state IBGE code is 35, tip lines are forced to
                    // this fixed CFOP ID and code.
                    if (company.BillingAddressInvoice.StateIbgeCode == 35)
                    {
                        invoiceItem.TaxCfopID = 435;
                        invoiceItem.TaxCfopCode = "5949";
                    }
                }

                // IBPT rates apply only to non-service items with a real NCM. Convert.ToInt32
                // throws if NcmCode is not numeric. The row must also match the NCM exception
                // code.
                if (orderItem.IsService.GetValueOrDefault(0) == 0 && invoiceItem.NcmCode != "99999999")
                {
                    ITaxIBPTInvoice ncmFiltered = taxIbptList.FirstOrDefault(x => x.NCM == Convert.ToInt32(invoiceItem.NcmCode) && x.Exception == invoiceItem.NcmExCode);
                    if (ncmFiltered != null)
                    {
                        // CstDigit 0 takes the federal rate and any other value takes the import
                        // rate; the rate not set here keeps whatever value the item already had.
                        if (invoiceItem.CstDigit.GetValueOrDefault(0) == 0)
                        {
                            invoiceItem.FederalTax = ncmFiltered.Federal;
                        }
                        else
                        {
                            invoiceItem.ImportTax = ncmFiltered.Imported;
                        }
                        invoiceItem.StateTax = ncmFiltered.State;
                        invoiceItem.MunicipalTax = ncmFiltered.Municipal;
                        // Each rate is a percentage of Total, rounded separately and then summed.
                        // Example: Total 100.00 with federal 13.45, state 18 and municipal 0 gives
                        // 13.45 + 18.00 = 31.45.
                        invoiceItem.TotalTax = Math.Round((invoiceItem.Total * invoiceItem.FederalTax / 100), 2)
                            + Math.Round((invoiceItem.Total * invoiceItem.ImportTax / 100), 2)
                            + Math.Round((invoiceItem.Total * invoiceItem.StateTax / 100), 2)
                            + Math.Round((invoiceItem.Total * invoiceItem.MunicipalTax / 100), 2);
                    }
                }
                //INFORMACOES DO ITEM PRODUTO MEDICAMENTO OU ARMA DE FOGO
                invoiceItem.IsReturnCFOP = orderItem.IsReturnCFOP;
                // Medicine, weapon, fuel and vehicle fields come from ItemFiscalCode, so
                // orderItem.Item must be non-null. The fuel fields taken from the order item
                // itself are also copied only in this branch.
                if (orderItem.Item.ItemFiscalCode != null)
                {
                    invoiceItem.FiscalProductCode = orderItem.Item.ItemFiscalCode.ItemFiscalCodeTypeID;
                    invoiceItem.AnvisaCode = orderItem.Item.ItemFiscalCode.AnvisaCode;
                    invoiceItem.AnvisaExemptionMotive = orderItem.Item.ItemFiscalCode.AnvisaExemptionMotive;
                    invoiceItem.MaxSaleValue = orderItem.Item.ItemFiscalCode.MaxSaleValue;
                    invoiceItem.WeaponType = orderItem.Item.ItemFiscalCode.WeaponType;
                    invoiceItem.WeaponDescription = orderItem.Item.ItemFiscalCode.WeaponDescription;

                    //INFORMAÇÕES DO ITEM PRODUTO COMBUSTIVEL
                    invoiceItem.ANPProductCode = orderItem.Item.ItemFiscalCode.ANPProductCode;
                    invoiceItem.ANPProductDescription = orderItem.Item.ItemFiscalCode.ANPProductDescription;
                    invoiceItem.GLPPercentage = (double?)orderItem.Item.ItemFiscalCode.GLPPercentage;
                    invoiceItem.NationalNaturalGasPercentage = (double?)orderItem.Item.ItemFiscalCode.NationalNaturalGasPercentage;
                    invoiceItem.ImportedNaturalGasPercentage = (double?)orderItem.Item.ItemFiscalCode.ImportedNaturalGasPercentage;
                    invoiceItem.StartingValue = (double?)orderItem.Item.ItemFiscalCode.StartingValue;
                    invoiceItem.VehicleTypeID = orderItem.Item.ItemFiscalCode.VehicleTypeID.GetValueOrDefault();
                    invoiceItem.VehicleSpecieID = orderItem.Item.ItemFiscalCode.VehicleSpecieID.GetValueOrDefault();
                    invoiceItem.VehicleSpecieCode = orderItem.Item.ItemFiscalCode.VehicleSpecieCode.GetValueOrDefault();
                    invoiceItem.VehicleTypeCode = orderItem.Item.ItemFiscalCode.VehicleTypeCode.GetValueOrDefault();
                    invoiceItem.EnginePower = orderItem.Item.ItemFiscalCode.EnginePower;
                    invoiceItem.CylinderCapacity = orderItem.Item.ItemFiscalCode.CylinderCapacity;
                    invoiceItem.WeightLiquid = orderItem.Item.ItemFiscalCode.WeightLiquid;
                    invoiceItem.WeightGross = orderItem.Item.ItemFiscalCode.WeightGross;
                    invoiceItem.MaximumTractionCapacity = orderItem.Item.ItemFiscalCode.MaximumTractionCapacity;
                    invoiceItem.LengthBetweenAxis = orderItem.Item.ItemFiscalCode.LengthBetweenAxis;
                    invoiceItem.VehicleMaximumCapacity = orderItem.Item.ItemFiscalCode.VehicleMaximumCapacity.GetValueOrDefault();
                    invoiceItem.VehicleFuellCode = orderItem.Item.ItemFiscalCode.VehicleFuellCode.GetValueOrDefault();
                    invoiceItem.VehicleFuellTypeID = orderItem.Item.ItemFiscalCode.VehicleFuellTypeID.GetValueOrDefault();
                    invoiceItem.ItemFuelOrigins = orderItem.ItemFuelOrigins;
                    invoiceItem.AuthorizationCode = orderItem.AuthorizationCode;
                    invoiceItem.BiodieselBlend = orderItem.BiodieselBlend;
                    invoiceItem.QuantityFuelBilled = orderItem.QuantityFuelBilled;
                    invoiceItem.ConsumptionUF = orderItem.ConsumptionUF;
                }
                // These detail groups are copied whether or not the item has fiscal code data.
                invoiceItem.BacthInfo = orderItem.BacthInfo;
                invoiceItem.WeaponInfo = orderItem.WeaponInfo;
                invoiceItem.VehicleInfo = orderItem.VehicleInfo;
                invoiceItem.ItemImport = orderItem.ItemImport;

                // Each line starts with an empty tax list, so it is never null.
                invoiceItem.InvoiceItemTaxList = new List<InvoiceItemTax>();
                invoiceListItem.Add(invoiceItem);
            }

            return invoiceListItem;
        }

        /// <summary>
        /// Returns the item's share of the shipping, in proportion to its value and rounded to
        /// cents. When itemsProcessed equals totalItems - 1, it instead returns the unrounded
        /// remainder of totalShippingValue minus accumulatedShipping, so that the shares add up
        /// exactly.
        /// </summary>
        public double CalculateShippingForItem(double itemValue, double itemsTotalValue, double totalShippingValue, double accumulatedShipping, int itemsProcessed, int totalItems)
        {
            double calcedValue = Math.Round((itemValue / itemsTotalValue) * totalShippingValue, 2);

            if (itemsProcessed == totalItems - 1)
                calcedValue = totalShippingValue - accumulatedShipping;

            return calcedValue;
        }

        /// <summary>
        /// Moves diffShippingValue onto the items one cent per item, from the first item on. A
        /// positive diff lowers each item's shipping by 0.01 and a negative one raises it, with the
        /// diff stepping toward zero each time. Example: 0.03 over two items lowers both by 0.01,
        /// then the recursion lowers the first item again.
        /// </summary>
        private void CorrectDiffShippingValue(ref List<InvoiceItem> items, double diffShippingValue)
        {
            for (int i = 0; i < items.Count; i++)
            {
                double newValue = items[i].Shipping.GetValueOrDefault(0);
                if (diffShippingValue > 0)
                {
                    newValue += diffShippingValue < 0 ? 0.01 : -0.01;
                    items[i].Shipping = Math.Round(newValue, 2);
                }
                else
                {
                    newValue += diffShippingValue < 0 ? 0.01 : -0.01;
                    items[i].Shipping = Math.Round(newValue, 2);
                }

                // Rounding after each step keeps the diff on whole cents, so the exact comparison
                // with zero can be met.
                diffShippingValue = Math.Round(diffShippingValue < 0 ? diffShippingValue + 0.01 : diffShippingValue - 0.01, 2);
                // Chegamos no 0, interrompemos
                if (diffShippingValue == 0)
                    break;
            }

            // Recursion starts another pass when the diff outlasts the list. This needs a
            // non-empty list, because only reaching zero ends the recursion.
            if (diffShippingValue != 0)
            {
                CorrectDiffShippingValue(ref items, diffShippingValue);
            }
        }
        #endregion


        #region Public methods

        /// <summary>
        /// Fetches the numbering state for the invoice model; when incrementInvoiceNumber is true,
        /// the data layer also advances the number. A null result means this model is not enabled,
        /// and InvalidOperationException is thrown.
        /// </summary>
        public InvoiceNumber GenerateInvoiceNumber(bool incrementInvoiceNumber, int invoiceModelID,
            bool useNewInvoiceNumberGet = false, bool? inHomologation = false)
        {

            //start timer
            Stopwatch sw = Stopwatch.StartNew();
            InvoiceDataAccess invoiceDataAccess = new InvoiceDataAccess(installAttributes, logger);
            //call sp
            InvoiceNumber invoiceNumberGet = invoiceDataAccess.InvoiceNumberGet(invoiceModelID, incrementInvoiceNumber, useNewInvoiceNumberGet, inHomologation);

            if (invoiceNumberGet == null)
            {
                throw new InvalidOperationException("Emissão desse tipo de NF não está habilitada para essa empresa");
            }
            // The duplicate check runs only when incrementing, the model is not NFCe and a number
            // has been issued before. Example: a next number of 120 with 125 already issued
            // throws, while 126 passes.
            if (invoiceNumberGet.InvoiceLastIssuedNumber > 0 && invoiceNumberGet.InvoiceNumberToUse <= invoiceNumberGet.InvoiceLastIssuedNumber && invoiceModelID != (int)InvoiceModelEnum.NFCe && incrementInvoiceNumber)
            {
                throw new InvalidOperationException($"Duplicidade de número de Nota {invoiceNumberGet.InvoiceNumberToUse}. Nas configurações de Nota Fiscal foi informado o próximo número de Nota {invoiceNumberGet.InvoiceNumberToUse}, porém já existe no sistema uma nota emitida com o número {invoiceNumberGet.InvoiceLastIssuedNumber}. Ajuste a numeração nas Configurações de Nota Fiscal.");
            }

            //logar
            logger.WriteMessage("Invoice.GenerateInvoiceNumber", string.Format("Gerando número da Invoice (incrementInvoiceNumber={0}, invoiceModelID={1}, nf_type={2}, in_use={3}, nu_nf_invoice={4}, nu_serie_invoice={5}, nu_serie_invoice_NFSe={6}, nu_actual_invoice={7})",
                                        incrementInvoiceNumber.ToString(),
                                        invoiceModelID.ToString(),
                                        invoiceNumberGet.InvoiceType,
                                        invoiceNumberGet.InvoiceLastUsedNumber, 
                                        invoiceNumberGet.InvoiceNumberToUse,
                                        invoiceNumberGet.InvoiceSerie,
                                        invoiceNumberGet.InvoiceSerieNfse,
                                        invoiceNumberGet.InvoiceLastIssuedNumber), MethodBase.GetCurrentMethod(), null);

            // The numbering values are logged before the result is returned.
            return invoiceNumberGet;
        }
        #endregion
    }
}
