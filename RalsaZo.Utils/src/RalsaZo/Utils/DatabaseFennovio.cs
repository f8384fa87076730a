/*
 * Turns a list of records that depend on some record into a text message, with one bullet line per
 * dependency. The single method shuffles the input and keeps at most maxItems entries. It maps
 * each entry's RecordType, a "table.column" key, to a Portuguese label through a switch, and
 * appends the entry's RecordReference after the label. Keys that match no case are printed as they
 * are. The class keeps no state between calls apart from a constant.
 */
using RalsaZo.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalsaZo.Utils
{
    /// <summary>
    /// Has no fields or constructor logic, so any instance works and concurrent calls on one
    /// instance do not interfere with each other.
    /// </summary>
    public class DatabaseFennovio
    {
        /// <summary>
        /// Public column-name constant that callers can refer to instead of repeating the literal.
        /// </summary>
        public const string COLUMN_TOTAL_ROWS = "TotalRows";

        #region Métodos auxiliares

        /// <summary>
        /// Returns at most maxItems lines, each shaped "* label: reference" and ended by CRLF. A
        /// null list throws ArgumentNullException from the LINQ OrderBy call, and a null element
        /// throws when its RecordType is read. An empty list, or a maxItems of zero or less, yields
        /// an empty string because Take then returns nothing.
        /// </summary>
        public string GetRecordDependencyMessage(List<RecordDependencyItem> listDependencies, int maxItems= 20)
        {
            StringBuilder sbMessageStructure = new StringBuilder();
            // Sorting by a fresh Guid per element shuffles the list before Take. When there are
            // more dependencies than maxItems, which ones are shown varies from call to call. For
            // example, 50 entries with the default 20 give 20 arbitrary entries in arbitrary
            // order, so tests should not expect a fixed output.
            var lstDependencies = listDependencies.OrderBy(a => Guid.NewGuid()).Take(maxItems).ToList();
            // Every branch below appends exactly one CRLF-terminated line, so the message has as
            // many lines as lstDependencies has entries.
            foreach (var dependencyItem in lstDependencies) {
                // String switch matching is exact and case-sensitive, so "mm_all_tb_Item..." and
                // "mm_all_tb_item..." are different keys. A key that differs only in letter case
                // from a label falls to default. A null RecordType matches no case and also
                // reaches default, which prints "* : reference".
                switch (dependencyItem.RecordType)
                {
                    // Keys that point at product rows; each label names which product column holds
                    // the reference.
                    case "mm_all_tb_item.id_item_unit":
                        sbMessageStructure.AppendFormat("* Produto: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_all_tb_Item.id_item_unit_fragmentation":
                        sbMessageStructure.AppendFormat("* Produto (unidade de fragmentação): {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_all_tb_Item_Tree_Relationship.id_unit_type":
                        sbMessageStructure.AppendFormat("* Produto (relacionamento): {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_all_tb_Production_Feedstock.id_item_unit":
                        sbMessageStructure.AppendFormat("* Produto (produção): {0}\r\n", dependencyItem.RecordReference);
                        break;


                    // Keys whose column is id_payment_type. Sale_Budget and Sale_Budget_Payment
                    // share the same text, so the message cannot tell those two tables apart.
                    case "fi_all_tb_Payment_Type.id_payment_type":
                        sbMessageStructure.AppendFormat("* Tipo de pagamento: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_fin_tb_Fin_Entry.id_payment_type":
                        sbMessageStructure.AppendFormat("* Lançamento financeiro: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_fin_tb_Fin_Operation.id_payment_type":
                        sbMessageStructure.AppendFormat("* Operação financeira: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_fis_tb_Other_Invoice.id_payment_type":
                        sbMessageStructure.AppendFormat("* Outras NFs: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_pdv_tb_Coupon_Payment.id_payment_type":
                        sbMessageStructure.AppendFormat("* Pagamento de cupom: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_pdv_tb_Pdv_Operation_Detail.id_payment_type":
                        sbMessageStructure.AppendFormat("* Operação de PDV: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_all_tb_Devolution.id_payment_type":
                        sbMessageStructure.AppendFormat("* Devolução: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_pur_tb_Purchase_Budget_Payment.id_payment_type":
                        sbMessageStructure.AppendFormat("* Orçamento de compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_pur_tb_Purchase_Order.id_payment_type":
                        sbMessageStructure.AppendFormat("* Pedido de compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_pur_tb_Purchase_Order_Payment.id_payment_type":
                        sbMessageStructure.AppendFormat("* Pagamento de pedido de compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Budget.id_payment_type":
                        sbMessageStructure.AppendFormat("* Pagamento de orçamento de venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Budget_Payment.id_payment_type":
                        sbMessageStructure.AppendFormat("* Pagamento de orçamento de venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Order.id_payment_type":
                        sbMessageStructure.AppendFormat("* Pedido de venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Order_Payment.id_payment_type":
                        sbMessageStructure.AppendFormat("* Pagamento de pedido de venda: {0}\r\n", dependencyItem.RecordReference);
                        break;


                    // Keys whose column refers to a stock location, covering origin, destination
                    // and room columns of stock movement tables.
                    case "fi_fin_tb_Fin_Origin.id_stock_location":
                        sbMessageStructure.AppendFormat("* Origem de financeira: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_pdv_tb_PDV.id_stock_location":
                        sbMessageStructure.AppendFormat("* Movimentação de PDV: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_all_tb_Devolution.id_stock_location":
                        sbMessageStructure.AppendFormat("* Devolução: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_est_tb_Stock_Movement.id_stock_location_origin":
                        sbMessageStructure.AppendFormat("* Movimentação de estoque (origem): {0}\r\n", dependencyItem.RecordReference);
                        break;
                    // Stacked case labels share one branch, so an
                    // mm_est_tb_Stock_Movement_Item.id_item key prints the stock movement
                    // destination label.
                    case "mm_est_tb_Stock_Movement_Item.id_item":
                    case "mm_est_tb_Stock_Movement.id_stock_location_destination":
                        sbMessageStructure.AppendFormat("* Movimentação de estoque (destino): {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_est_tb_Stock_Room.id_stock_location":
                        sbMessageStructure.AppendFormat("* Movimentação de estoque: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_est_tb_Stock_Source.id_stock_location":
                        sbMessageStructure.AppendFormat("* Origem de estoque: {0}\r\n", dependencyItem.RecordReference);
                        break;


                    // Stacked labels again: a client on an invoice and an item on an invoice line
                    // both print the same invoice label. The separate Other_Invoice branch below
                    // produces identical text as well.
                    case "fi_nf_tb_Invoice.id_client":
                    case "fi_nf_tb_Invoice_Item.id_item":
                        sbMessageStructure.AppendFormat("* Nota Fiscal: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_fis_tb_Other_Invoice.id_client":
                        sbMessageStructure.AppendFormat("* Nota Fiscal: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Budget.id_client":
                        sbMessageStructure.AppendFormat("* Orçamento de Venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Order.id_client":
                        sbMessageStructure.AppendFormat("* Pedido de Venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    // Coupon header client and coupon line item share one branch and label.
                    case "fi_pdv_tb_Coupon.id_client":
                    case "fi_pdv_tb_Coupon_Item.id_item":
                        sbMessageStructure.AppendFormat("* Cupom: {0}\r\n", dependencyItem.RecordReference);
                        break;

                    // Keys whose column is id_supplier, one for purchase budgets and one for
                    // purchase orders.
                    case "mm_pur_tb_Purchase_Budget.id_supplier":
                        sbMessageStructure.AppendFormat("* Orçamento de Compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_pur_tb_Purchase_Order.id_supplier":
                        sbMessageStructure.AppendFormat("* Pedido de Compra: {0}\r\n", dependencyItem.RecordReference);
                        break;

                    // Branches about a person's roles. Formats without "{0}" still receive
                    // RecordReference, but AppendFormat ignores unused arguments, so only the
                    // fixed label is printed, for example "* Cliente da Loja Virtual".
                    case "rg_per_tb_Person_Client.in_ecommerce":
                        sbMessageStructure.AppendFormat("* Cliente da Loja Virtual\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_pdv_tb_Coupon.id_seller":
                        sbMessageStructure.AppendFormat("* Vendedor no Cupom: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    // Also has no placeholder, so the reference value is dropped and only the
                    // fixed label appears.
                    case "rg_per_tb_User.id_person":
                        sbMessageStructure.AppendFormat("* Usuário Principal\r\n", dependencyItem.RecordReference);
                        break;
                    // Also has no placeholder, so the output line carries no reference.
                    case "fi_pdv_tb_Operator.id_employee":
                        sbMessageStructure.AppendFormat("* Operador do PDV\r\n", dependencyItem.RecordReference);
                        break;
                    // Employee-column keys on purchase tables print the same labels as the
                    // id_supplier keys above, so supplier and employee links look alike in the
                    // message.
                    case "mm_pur_tb_Purchase_Budget.id_employee":
                        sbMessageStructure.AppendFormat("* Orçamento de Compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_pur_tb_Purchase_Order.id_employee":
                        sbMessageStructure.AppendFormat("* Pedido de Compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Budget.id_seller":
                        sbMessageStructure.AppendFormat("* Vendedor no Orçamento de Venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Order.id_seller":
                        sbMessageStructure.AppendFormat("* Vendedor no Pedido de Venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "sd_com_tb_Seller_Commission.id_employee":
                        sbMessageStructure.AppendFormat("* Comissão para o Pedido de Venda: {0}\r\n", dependencyItem.RecordReference);
                        break;


                    // Keys whose column is id_payment_condition. The labels repeat those of the
                    // id_payment_type group one for one, so the message does not show which of the
                    // two columns created the dependency.
                    case "fi_fin_tb_Fin_Entry.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Lançamento financeiro: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_fin_tb_Fin_Operation.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Operação financeira: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_fis_tb_Other_Invoice.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Outras NFs: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_pdv_tb_Coupon_Payment.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Pagamento de cupom: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "fi_pdv_tb_Pdv_Operation_Detail.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Operação de PDV: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_all_tb_Devolution.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Devolução: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_pur_tb_Purchase_Budget_Payment.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Orçamento de compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_pur_tb_Purchase_Order.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Pedido de compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_pur_tb_Purchase_Order_Payment.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Pagamento de pedido de compra: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Budget.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Pagamento de orçamento de venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Budget_Payment.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Pagamento de orçamento de venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Order.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Pedido de venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "mm_sal_tb_Sale_Order_Payment.id_payment_condition":
                        sbMessageStructure.AppendFormat("* Pagamento de pedido de venda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    // Key without the table-prefix pattern of the other cases; it still has to
                    // match RecordType exactly to be chosen.
                    case "AgendaGuestClient.ClientID":
                        sbMessageStructure.AppendFormat("* Agenda: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    case "example":
                        sbMessageStructure.AppendFormat("* Example: {0}\r\n", dependencyItem.RecordReference);
                        break;
                    // Fallback for any unlisted key: the raw key stands in for the label. For
                    // example, RecordType "abc.def" with RecordReference "42" gives "* abc.def:
                    // 42" followed by CRLF, so new dependency types still appear in the message
                    // without a new case.
                    default:
                        sbMessageStructure.AppendFormat("* {0}: {1}\r\n", dependencyItem.RecordType, dependencyItem.RecordReference);
                        break;
                }
            }
            // The result keeps the trailing CRLF of the last line. Callers that join it with other
            // text get a line break at the end unless they trim it.
            return sbMessageStructure.ToString();
        }

        #endregion
    }
}
