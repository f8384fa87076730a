using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

using Dapper;

using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;

namespace RalsaZo.Utils
{
    /// <summary>
    /// Utils to execute delegates
    /// </summary>
    public static partial class Database
    {
        /// <summary>
        /// Query a specific delegate
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <typeparam name="T3"></typeparam>
        /// <typeparam name="T4"></typeparam>
        /// <typeparam name="T5"></typeparam>
        /// <typeparam name="T6"></typeparam>
        /// <typeparam name="T7"></typeparam>
        /// <typeparam name="T8"></typeparam>
        /// <typeparam name="T9"></typeparam>
        /// <typeparam name="T10"></typeparam>
        /// <typeparam name="T11"></typeparam>
        /// <typeparam name="T12"></typeparam>
        /// <typeparam name="T13"></typeparam>
        /// <typeparam name="T14"></typeparam>
        /// <typeparam name="T15"></typeparam>
        /// <typeparam name="T16"></typeparam>
        /// <typeparam name="T17"></typeparam>
        /// <typeparam name="T18"></typeparam>
        /// <typeparam name="T19"></typeparam>
        /// <typeparam name="T20"></typeparam>
        /// <typeparam name="T21"></typeparam>
        /// <typeparam name="T22"></typeparam>
        /// <typeparam name="T23"></typeparam>
        /// <typeparam name="T24"></typeparam>
        /// <typeparam name="T25"></typeparam>
        /// <typeparam name="T26"></typeparam>
        /// <typeparam name="T27"></typeparam>
        /// <typeparam name="T28"></typeparam>
        /// <typeparam name="T29"></typeparam>
        /// <typeparam name="T30"></typeparam>
        /// <typeparam name="T31"></typeparam>
        /// <typeparam name="T32"></typeparam>
        /// <typeparam name="T33"></typeparam>
        /// <typeparam name="T34"></typeparam>
        /// <typeparam name="T35"></typeparam>
        /// <typeparam name="T36"></typeparam>
        /// <typeparam name="T37"></typeparam>
        /// <typeparam name="T38"></typeparam>
        /// <typeparam name="T39"></typeparam>
        /// <typeparam name="T40"></typeparam>
        /// <typeparam name="T41"></typeparam>
        /// <param name="commandText">Delegates name</param>
        /// <param name="parameters">Parameters </param>
        /// <param name="logger"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41>(string commandText, Dapper.DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            // This overload always targets the Erp database. The matching overload that takes a
            // DatabaseEnum does the actual work.
            return Database.QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeoutSeconds);
        }

        /// <summary>
        /// Query a specific delegate
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <typeparam name="T3"></typeparam>
        /// <typeparam name="T4"></typeparam>
        /// <typeparam name="T5"></typeparam>
        /// <typeparam name="T6"></typeparam>
        /// <typeparam name="T7"></typeparam>
        /// <typeparam name="T8"></typeparam>
        /// <typeparam name="T9"></typeparam>
        /// <typeparam name="T10"></typeparam>
        /// <typeparam name="T11"></typeparam>
        /// <typeparam name="T12"></typeparam>
        /// <typeparam name="T13"></typeparam>
        /// <typeparam name="T14"></typeparam>
        /// <typeparam name="T15"></typeparam>
        /// <typeparam name="T16"></typeparam>
        /// <typeparam name="T17"></typeparam>
        /// <typeparam name="T18"></typeparam>
        /// <typeparam name="T19"></typeparam>
        /// <typeparam name="T20"></typeparam>
        /// <typeparam name="T21"></typeparam>
        /// <typeparam name="T22"></typeparam>
        /// <typeparam name="T23"></typeparam>
        /// <typeparam name="T24"></typeparam>
        /// <typeparam name="T25"></typeparam>
        /// <typeparam name="T26"></typeparam>
        /// <typeparam name="T27"></typeparam>
        /// <typeparam name="T28"></typeparam>
        /// <typeparam name="T29"></typeparam>
        /// <typeparam name="T30"></typeparam>
        /// <typeparam name="T31"></typeparam>
        /// <typeparam name="T32"></typeparam>
        /// <typeparam name="T33"></typeparam>
        /// <typeparam name="T34"></typeparam>
        /// <typeparam name="T35"></typeparam>
        /// <typeparam name="T36"></typeparam>
        /// <typeparam name="T37"></typeparam>
        /// <typeparam name="T38"></typeparam>
        /// <typeparam name="T39"></typeparam>
        /// <typeparam name="T40"></typeparam>
        /// <typeparam name="T41"></typeparam>
        /// <typeparam name="T42"></typeparam>
        /// <typeparam name="T43"></typeparam>
        /// <param name="commandText">Delegates name</param>
        /// <param name="parameters">Parameters </param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43>(string commandText, Dapper.DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            // This overload also always uses the Erp database.
            return Database.QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeoutSeconds);
        }

        /// <summary>
        /// Query a specific delegate
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <typeparam name="T3"></typeparam>
        /// <typeparam name="T4"></typeparam>
        /// <typeparam name="T5"></typeparam>
        /// <typeparam name="T6"></typeparam>
        /// <typeparam name="T7"></typeparam>
        /// <typeparam name="T8"></typeparam>
        /// <typeparam name="T9"></typeparam>
        /// <typeparam name="T10"></typeparam>
        /// <typeparam name="T11"></typeparam>
        /// <typeparam name="T12"></typeparam>
        /// <typeparam name="T13"></typeparam>
        /// <typeparam name="T14"></typeparam>
        /// <typeparam name="T15"></typeparam>
        /// <typeparam name="T16"></typeparam>
        /// <typeparam name="T17"></typeparam>
        /// <typeparam name="T18"></typeparam>
        /// <typeparam name="T19"></typeparam>
        /// <typeparam name="T20"></typeparam>
        /// <typeparam name="T21"></typeparam>
        /// <typeparam name="T22"></typeparam>
        /// <typeparam name="T23"></typeparam>
        /// <typeparam name="T24"></typeparam>
        /// <typeparam name="T25"></typeparam>
        /// <typeparam name="T26"></typeparam>
        /// <typeparam name="T27"></typeparam>
        /// <typeparam name="T28"></typeparam>
        /// <typeparam name="T29"></typeparam>
        /// <typeparam name="T30"></typeparam>
        /// <typeparam name="T31"></typeparam>
        /// <typeparam name="T32"></typeparam>
        /// <typeparam name="T33"></typeparam>
        /// <typeparam name="T34"></typeparam>
        /// <typeparam name="T35"></typeparam>
        /// <typeparam name="T36"></typeparam>
        /// <typeparam name="T37"></typeparam>
        /// <typeparam name="T38"></typeparam>
        /// <typeparam name="T39"></typeparam>
        /// <typeparam name="T40"></typeparam>
        /// <typeparam name="T41"></typeparam>
        /// <typeparam name="T42"></typeparam>
        /// <typeparam name="T43"></typeparam>
        /// <typeparam name="T44"></typeparam>
        /// <typeparam name="T45"></typeparam>
        /// <param name="commandText">Delegates name</param>
        /// <param name="parameters">Parameters </param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45>(string commandText, Dapper.DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            // This overload also always uses the Erp database.
            return Database.QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeoutSeconds);
        }

        /// <summary>
        /// Get the DbType based on the field's prefix
        /// </summary>
        /// <param name="column_name"></param>
        /// <returns></returns>
        private static DbType GetDbType(string column_name)
        {
            // The check is case-sensitive and uses the first three characters as written. A name
            // shorter than three characters makes Substring throw ArgumentOutOfRangeException, and
            // a null name throws NullReferenceException. For example, "ID_x" falls through to
            // String, while "id_x" maps to Int32.
            switch (column_name.Substring(0,3))
            {
                case "id_":
                    return DbType.Int32;

                case "ds_":
                    return DbType.String;

                case "vl_":
                    return DbType.Double;

                case "nu_":
                    return DbType.Int32;

                case "dt_":
                    return DbType.DateTime;

                case "hr_":
                    return DbType.DateTime;

                case "in_":
                    return DbType.Int32;

                case "nl_":
                    return DbType.Int64;

                case "nf_":
                    return DbType.Double;

                // Any prefix not listed, including prefixes that differ only in case, maps to
                // String.
                default:
                    return DbType.String;
            }
        }

        /// <summary>
        /// Check if the field, due to the prefix, is part of the table and can be generated by the entity generator
        /// </summary>
        /// <param name="column_name"></param>
        /// <returns></returns>
        private static bool IsDbField(string column_name)
        {
            // These names are excluded before the prefix test because their prefixes would
            // otherwise match. For example, "in_system" and "id_omega" would both return true
            // below. The length check also keeps Substring from throwing on names shorter than
            // three characters.
            if (column_name.Length < 3 || 
                column_name.ToLower() == "disposed" || 
                column_name.ToLower() == "id_omega" ||
                column_name.ToLower() == "ts_control" ||
                column_name.ToLower() == "in_system")
            {
                return false;
            }

            // Unlike GetDbType, the prefix is lowercased here, so "ID_x" counts as a field even
            // though GetDbType types it as String.
            switch (column_name.ToLower().Substring(0, 3))
            {
                case "id_":
                    return true;

                case "ds_":
                    return true;

                case "vl_":
                    return true;

                case "nl_":
                    return true;

                case "nu_":
                    return true;

                case "dt_":
                    return true;

                case "hr_":
                    return true;

                case "in_":
                    return true;

                case "nf_":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Create a datatable with a single ID column filled with the given IDs
        /// </summary>
        /// <param name="Items">The list of IDs to export</param>
        /// <returns></returns>
        public static DataTable CreateIDListParameter(List<int> Items)
        {
            DataTable table = new DataTable();
            // The column name and type must match the table type the stored procedure expects,
            // because the table is passed by column shape.
            table.Columns.Add("ID", typeof(int));

            // A null or empty list still returns a table with the ID column and no rows, so the
            // procedure always receives a table, never null. Duplicate IDs are kept as separate
            // rows.
            if (Items != null && Items.Count > 0)
            {
                foreach (int ID in Items)
                {
                    table.Rows.Add(ID);
                }
            }

            return table;
        }

        /// <summary>
        /// Check if the value can be used as a foreign key. If zero, return null instead.
        /// </summary>
        /// <param name="currentValue">Value to be checked</param>
        /// <returns></returns>
        public static int? ForeignKeyValue(this int? currentValue)
        {
            // Only zero becomes null. Null stays null, and any other value, including a negative
            // one, is returned unchanged. For example, 0 gives null and 5 gives 5.
            if (currentValue.HasValue && currentValue == 0)
            {
                return null;
            }

            return currentValue;
        }

        /// <summary>
        /// Returns the DataTable as a database parameter data type
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static SqlMapper.ICustomQueryParameter GetTableValueParameter(this DataTable dt, string type)
        {
            // The type is the name of a user-defined table type in the database. The table's
            // columns must match it in order and type.
            return dt.AsTableValuedParameter(type);
        }

        /// <summary>
        /// Check if the row has all empty or null columns
        /// </summary>
        /// <param name="row">Datarow to be checked</param>
        /// <param name="columnsCount">Column count of the datatable</param>
        /// <returns></returns>
        public static bool IsDataRowEmpty(DataRow row, int columnsCount)
        {
            // Only the first columnsCount columns are checked. A count larger than the row's
            // column count throws IndexOutOfRangeException.
            for (var x = 0; x < columnsCount; x++)
            {
                // DBNull and null-valued cells both turn into an empty string, so they count as
                // empty. A cell holding only spaces is not empty.
                if (!string.IsNullOrEmpty(row[x].ToString()))
                {
                    return false;
                }
            }
            // A count of zero or less always returns true.
            return true;
        }

        /// <summary>
        /// Generate the message based on the RecordDependencies to inform the user
        /// </summary>
        /// <param name="listDependencies"></param>
        /// <returns>String containing blueprint with references that is linked with the record</returns>
        public static string GetRecordDependencyMessage(List<RecordDependencyItem> listDependencies, int maxItems = 20)
        {
            StringBuilder str = new StringBuilder();

            // The list is shuffled with random GUID keys before it is cut to maxItems. When there
            // are more dependencies than maxItems, each call can list a different subset in a
            // different order. For example, 30 dependencies with the default of 20 show 20 random
            // ones. A null list throws.
            foreach (RecordDependencyItem dependency in listDependencies.OrderBy(a => Guid.NewGuid()).Take(maxItems).ToList())
            {
                // The case labels are case-sensitive and must match RecordType exactly, including
                // the table name's casing.
                switch (dependency.RecordType)
                {
                    case "mm_all_tb_item.id_item_unit":
                        str.AppendFormat("* Produto: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_all_tb_Item.id_item_unit_fragmentation":
                        str.AppendFormat("* Produto (unidade de fragmentação): {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_all_tb_Item_Tree_Relationship.id_unit_type":
                        str.AppendFormat("* Produto (relacionamento): {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_all_tb_Production_Feedstock.id_item_unit":
                        str.AppendFormat("* Produto (produção): {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_all_tb_Payment_Type.id_payment_type":
                        str.AppendFormat("* Tipo de pagamento: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_fin_tb_Fin_Entry.id_payment_type":
                        str.AppendFormat("* Lançamento financeiro: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_fin_tb_Fin_Operation.id_payment_type":
                        str.AppendFormat("* Operação financeira: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_fis_tb_Other_Invoice.id_payment_type":
                        str.AppendFormat("* Outras NFs: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_pdv_tb_Coupon_Payment.id_payment_type":
                        str.AppendFormat("* Pagamento de cupom: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_pdv_tb_Pdv_Operation_Detail.id_payment_type":
                        str.AppendFormat("* Operação de PDV: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_all_tb_Devolution.id_payment_type":
                        str.AppendFormat("* Devolução: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Budget_Payment.id_payment_type":
                        str.AppendFormat("* Orçamento de compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Order.id_payment_type":
                        str.AppendFormat("* Pedido de compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Order_Payment.id_payment_type":
                        str.AppendFormat("* Pagamento de pedido de compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Budget.id_payment_type":
                        str.AppendFormat("* Pagamento de orçamento de venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Budget_Payment.id_payment_type":
                        str.AppendFormat("* Pagamento de orçamento de venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Order.id_payment_type":
                        str.AppendFormat("* Pedido de venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Order_Payment.id_payment_type":
                        str.AppendFormat("* Pagamento de pedido de venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_fin_tb_Fin_Origin.id_stock_location":
                        str.AppendFormat("* Origem de financeira: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_pdv_tb_PDV.id_stock_location":
                        str.AppendFormat("* Movimentação de PDV: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_all_tb_Devolution.id_stock_location":
                        str.AppendFormat("* Devolução: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_est_tb_Stock_Movement.id_stock_location_origin":
                        str.AppendFormat("* Movimentação de estoque (origem): {0}\r\n", dependency.RecordReference);
                        break;

                    // Several record types fall through to the same label, so different tables can
                    // produce identical lines.
                    case "mm_est_tb_Stock_Movement_Item.id_item":
                    case "mm_est_tb_Stock_Movement.id_stock_location_destination":
                        str.AppendFormat("* Movimentação de estoque (destino): {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_est_tb_Stock_Room.id_stock_location":
                        str.AppendFormat("* Movimentação de estoque: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_est_tb_Stock_Source.id_stock_location":
                        str.AppendFormat("* Origem de estoque: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_nf_tb_Invoice.id_client":
                    case "fi_nf_tb_Invoice_Item.id_item":
                        str.AppendFormat("* Nota Fiscal: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_fis_tb_Other_Invoice.id_client":
                        str.AppendFormat("* Nota Fiscal: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Budget.id_client":
                        str.AppendFormat("* Orçamento de Venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Order.id_client":
                        str.AppendFormat("* Pedido de Venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_pdv_tb_Coupon.id_client":
                    case "fi_pdv_tb_Coupon_Item.id_item":
                        str.AppendFormat("* Cupom: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Budget.id_supplier":
                        str.AppendFormat("* Orçamento de Compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Order.id_supplier":
                        str.AppendFormat("* Pedido de Compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "rg_per_tb_Person_Client.in_ecommerce":
                        // This format has no placeholder, so the reference is passed but never
                        // printed. The line shows only the label.
                        str.AppendFormat("* Cliente da Loja Virtual\r\n", dependency.RecordReference);
                        break;

                    case "fi_pdv_tb_Coupon.id_seller":
                        str.AppendFormat("* Vendedor no Cupom: {0}\r\n", dependency.RecordReference);
                        break;

                    case "rg_per_tb_User.id_person":
                        str.AppendFormat("* Usuário Principal\r\n", dependency.RecordReference);
                        break;

                    case "fi_pdv_tb_Operator.id_employee":
                        str.AppendFormat("* Operador do PDV\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Budget.id_employee":
                        str.AppendFormat("* Orçamento de Compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Order.id_employee":
                        str.AppendFormat("* Pedido de Compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Budget.id_seller":
                        str.AppendFormat("* Vendedor no Orçamento de Venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Order.id_seller":
                        str.AppendFormat("* Vendedor no Pedido de Venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "sd_com_tb_Seller_Commission.id_employee":
                        str.AppendFormat("* Comissão para o Pedido de Venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_fin_tb_Fin_Entry.id_payment_condition":
                        str.AppendFormat("* Lançamento financeiro: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_fin_tb_Fin_Operation.id_payment_condition":
                        str.AppendFormat("* Operação financeira: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_fis_tb_Other_Invoice.id_payment_condition":
                        str.AppendFormat("* Outras NFs: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_pdv_tb_Coupon_Payment.id_payment_condition":
                        str.AppendFormat("* Pagamento de cupom: {0}\r\n", dependency.RecordReference);
                        break;

                    case "fi_pdv_tb_Pdv_Operation_Detail.id_payment_condition":
                        str.AppendFormat("* Operação de PDV: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_all_tb_Devolution.id_payment_condition":
                        str.AppendFormat("* Devolução: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Budget_Payment.id_payment_condition":
                        str.AppendFormat("* Orçamento de compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Order.id_payment_condition":
                        str.AppendFormat("* Pedido de compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_pur_tb_Purchase_Order_Payment.id_payment_condition":
                        str.AppendFormat("* Pagamento de pedido de compra: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Budget.id_payment_condition":
                        str.AppendFormat("* Pagamento de orçamento de venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Budget_Payment.id_payment_condition":
                        str.AppendFormat("* Pagamento de orçamento de venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Order.id_payment_condition":
                        str.AppendFormat("* Pedido de venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "mm_sal_tb_Sale_Order_Payment.id_payment_condition":
                        str.AppendFormat("* Pagamento de pedido de venda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "AgendaGuestClient.ClientID":
                        str.AppendFormat("* Agenda: {0}\r\n", dependency.RecordReference);
                        break;

                    case "example":
                        str.AppendFormat("* Example: {0}\r\n", dependency.RecordReference);
                        break;

                    // Unknown record types still produce a line, using the raw RecordType as the
                    // label.
                    default:
                        str.AppendFormat("* {0}: {1}\r\n", dependency.RecordType, dependency.RecordReference);
                        break;
                }
            }

            // Each line ends in CRLF. An empty list, or a maxItems of zero or less, gives an empty
            // string.
            return str.ToString();
        }

        /// <summary>
        /// Get the connection string of the given database Enum
        /// </summary>
        /// <param name="database"></param>
        /// <param name="logger"></param>
        /// <param name="validate"></param>
        /// <returns></returns>
        public static string GetConnectionString(DatabaseEnum database, ILogger logger, bool validate = true)
        {
            string connectionName = null;

            switch (database)
            {
                case DatabaseEnum.Erp:
                    connectionName = "erp";
                    break;

                case DatabaseEnum.Cep:
                    connectionName = "cep";
                    break;

                case DatabaseEnum.Product:
                    connectionName = "product";
                    break;

                case DatabaseEnum.Main:
                    connectionName = "main";
                    break;

                case DatabaseEnum.Queue:
                    connectionName = "queue";
                    break;

                case DatabaseEnum.Marketplace:
                    connectionName = "marketplace";
                    break;

                case DatabaseEnum.Extranet:
                    connectionName = "extranet";
                    break;

                case DatabaseEnum.Franchising:
                    connectionName = "franchising";
                    break;

                case DatabaseEnum.Monitor:
                    connectionName = "monitor";
                    break;

                // Databases named by single data access calls; each reads its own connection.
                case DatabaseEnum.RalsaZo:
                case DatabaseEnum.Base:
                case DatabaseEnum.FrontOffice:
                case DatabaseEnum.JSON:
                case DatabaseEnum.Sale:
                case DatabaseEnum.Write:
                case DatabaseEnum.Unilever:
                case DatabaseEnum.FENNOVIOMarketMaster:
                case DatabaseEnum.FranchisingExtranet_RO:
                    connectionName = database.ToString().ToLowerInvariant();
                    break;
            }

            // A DatabaseEnum value without a case above throws here whatever validate is set to.
            if (string.IsNullOrEmpty(connectionName))
            {
                throw new InvalidOperationException("Erro no método GetConnectionString(DatabaseEnum.Main), database inválido");
            }

            // The application config file is checked first. The logger's connection strings are
            // used only when the config entry is missing or empty.
            ConnectionStringSettings config = ConfigurationManager.ConnectionStrings[connectionName];

            if (config != null && !string.IsNullOrEmpty(config.ConnectionString))
            {
                return config.ConnectionString;
            }

            else
            {
                // When there is no fallback source, validate decides whether to throw or return
                // null. Callers passing false must handle a null result.
                if (logger == null || logger.ConnectionStrings == null || logger.ConnectionStrings.Count < 1)
                {
                    if (validate)
                    {
                        throw new InvalidOperationException(string.Format("Connection \"{0}\" não preenchida no arquivo de config", connectionName));
                    }

                    return null;
                }

                // The key lookup uses the dictionary's own comparer, so whether name casing
                // matters depends on how ConnectionStrings was built.
                var connection = logger.ConnectionStrings.ContainsKey(connectionName) ? logger.ConnectionStrings[connectionName] : null;

                if (!string.IsNullOrEmpty(connection))
                {
                    return connection;
                }
                else
                {
                    if (validate)
                    {
                        throw new InvalidOperationException(string.Format("Connection \"{0}\" não preenchida no arquivo de settings", connectionName));
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Executes the API with the given delegate and database enum, returning the first value of the query. If empty, returns null.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="database"></param>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        /// <param name="logger"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static T QuerySingleOrDefault<T>(DatabaseEnum database, string commandText, Dapper.DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            // The stopwatch starts before the connection string is looked up, so the logged time
            // includes configuration lookup, opening the connection and reading the result, not
            // only the time spent on the server.
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                // The command type is fixed to stored procedure, so commandText
                // must be a procedure name, not SQL text. A null timeout leaves the command at its
                // default timeout.
                var queryDef = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);

                // The connection is created here but never opened. Dapper opens a closed
                // connection itself and closes it again once the call ends. QuerySingleOrDefault
                // throws when the procedure returns more than one row. When it returns no rows,
                // the result is default(T): null for reference types and zero for value types.
                var dataresult = Dapper.SqlMapper.QuerySingleOrDefault<T>(new SqlConnection(GetConnectionString(database, logger, true)), queryDef);

                sw.Stop();

                // Success is logged only after the result has been read, so a failure while
                // mapping rows goes to the error path instead.
                LogExecution(logger, database, commandText, parameters, sw.ElapsedMilliseconds);

                return dataresult;
            }
            catch (Exception ex)
            {
                // Stop is called again because the exception may come before the stop in the try
                // block. Stopping a watch that is already stopped changes nothing.
                sw.Stop();

                // The original exception is passed to LogErrorAndGetNewException, and the
                // exception it returns is thrown in its place. Callers therefore see that returned
                // exception, not the one from SqlClient or Dapper.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Executes the API with the given delegate and database enum, returning the first value of the query. If empty, returns null.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="database"></param>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        /// <param name="logger"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static T QueryFirstOrDefault<T>(DatabaseEnum database, string commandText, Dapper.DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180, CommandType commandType = CommandType.StoredProcedure)
        {
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                // Unlike the sibling methods, this one lets the caller choose the command type.
                // With CommandType.Text, commandText is run as plain SQL.
                var queryDef = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: commandType);

                // Unlike QuerySingleOrDefault, this takes the first row and ignores any extra rows
                // instead of throwing. No rows gives default(T).
                var dataresult = Dapper.SqlMapper.QueryFirstOrDefault<T>(new SqlConnection(GetConnectionString(database, logger, true)), queryDef);

                sw.Stop();

                LogExecution(logger, database, commandText, parameters, sw.ElapsedMilliseconds);

                return dataresult;
            }
            catch (Exception ex)
            {
                sw.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Executes the API with the given delegate and database enum, returning a list instead of a page
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="database"></param>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static List<T> Query<T>(DatabaseEnum database, string commandText, Dapper.DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                var queryDef = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);

                // ToList reads every row before the stopwatch stops, so the whole result is in
                // memory. The logged time includes the mapping of every row.
                var dataresult = Dapper.SqlMapper.Query<T>(new SqlConnection(GetConnectionString(database, logger, true)), queryDef).ToList();

                sw.Stop();

                LogExecution(logger, database, commandText, parameters, sw.ElapsedMilliseconds);

                return dataresult;
            }
            catch (Exception ex)
            {
                sw.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Executes the API with the given delegate and database enum
        /// </summary>
        /// <param name="database"></param>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static IDataReader ExecuteReader(DatabaseEnum database, string commandText, Dapper.DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                var queryDef = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);

                // Dapper opened this connection itself, so it opens the reader in a mode where
                // closing or disposing the reader also closes the connection. The caller owns the
                // returned reader and must dispose it.
                var dataresult = Dapper.SqlMapper.ExecuteReader(new SqlConnection(GetConnectionString(database, logger, true)), queryDef);
                
                sw.Stop();

                // Only the start of the reader is timed and logged here. Rows the caller reads
                // later are not included, and errors raised while reading them are not logged by
                // this method.
                LogExecution(logger, database, commandText, parameters, sw.ElapsedMilliseconds);

                return dataresult;
            }
            catch (Exception ex)
            {
                sw.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Executes the API with the given delegate, database enum, type of the list, page number and page size
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="database"></param>
        /// <param name="commandText"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="parameters"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static PagedList<T> QueryPagedList<T>(DatabaseEnum database, string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180) where T : new()
        {
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                // Unlike the single-result methods, this connection is opened explicitly and
                // disposed by the using block. Everything that reads from it must therefore finish
                // before the method returns.
                using (var conn = new SqlConnection(GetConnectionString(database, logger)))
                {
                    conn.Open();

                    CommandDefinition queryDef = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);

                    // The reader comes from a connection that is already open, so it does not own
                    // that connection. PagedListFromReader must consume it before the using block
                    // disposes the connection.
                    var dataresult = Dapper.SqlMapper.ExecuteReader(conn, queryDef);

                    // The time is taken when the reader opens, before any rows are read. A failure
                    // inside PagedListFromReader still reaches the catch block and is logged as an
                    // error.
                    sw.Stop();

                    LogExecution(logger, database, commandText, parameters, sw.ElapsedMilliseconds);

                    // The page and pageSize values are passed unchanged, so their range and base
                    // are whatever PagedListFromReader expects.
                    return PagedListFromReader<T>(dataresult, page, pageSize);
                }
            }
            catch (Exception ex)
            {
                sw.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Executes given multiple delegate with database enum, type of the lists, page number and page size
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="database"></param>
        /// <param name="commandText"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="parameters"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static PagedListAndResultMultiple<T1, T2> QueryPagedList<T1, T2>(DatabaseEnum database, string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
            where T1 : new()
            where T2 : new()
        {
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                using (var conn = new SqlConnection(GetConnectionString(database, logger)))
                {
                    conn.Open();

                    // The returned grid reads result sets in order from the open connection. It
                    // must be read completely inside this using block.
                    var queryResult = QueryGridAndKeepConnectionOpen(conn, commandText, parameters, logger, commandTimeoutSeconds);

                    sw.Stop();

                    // The logged time covers only running the procedure. Mapping the result sets
                    // happens after this point and is not timed.
                    LogExecution(logger, database, commandText, parameters, sw.ElapsedMilliseconds);

                    // create the paged list, using the first resultset to popualte it
                    var pagedList = PagedListFromDynamicList<T1>(queryResult.Read(true), page, pageSize);

                    // populate the second resultset, if any
                    var list2 = queryResult.Read<T2>(true).ToList();

                    // return the paged list and the other list
                    return new PagedListAndResultMultiple<T1, T2>(pagedList, list2);
                }

            }
            catch (Exception ex)
            {
                sw.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Executes given multiple delegate with database enum, type of the lists, page number and page size
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <typeparam name="T3"></typeparam>
        /// <param name="database"></param>
        /// <param name="commandText"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="parameters"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static PagedListAndResultMultiple<T1, T2, T3> QueryPagedList<T1, T2, T3>(DatabaseEnum database, string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
            where T1 : new()
            where T2 : new()
            where T3 : new()
        {
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                using (var conn = new SqlConnection(GetConnectionString(database, logger)))
                {
                    conn.Open();

                    // The grid depends on the open connection, so all three result sets must be
                    // read before the using block ends.
                    var queryResult = QueryGridAndKeepConnectionOpen(conn, commandText, parameters, logger, commandTimeoutSeconds);

                    sw.Stop();

                    // The time is logged before any result set is mapped.
                    LogExecution(logger, database, commandText, parameters, sw.ElapsedMilliseconds);

                    // create the paged list, using the first resultset to popualte it
                    var pagedList = PagedListFromDynamicList<T1>(queryResult.Read(true), page, pageSize);

                    // populate the second resultset, if any
                    var list2 = queryResult.Read<T2>(true).ToList();

                    // populate the third resultset, if any
                    var list3 = queryResult.Read<T3>(true).ToList();

                    // return the paged list and the other list
                    return new PagedListAndResultMultiple<T1, T2, T3>(pagedList, list2, list3);
                }

            }
            catch (Exception ex)
            {
                sw.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Executes given multiple delegate with database enum, type of the lists, page number and page size
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <typeparam name="T3"></typeparam>
        /// <typeparam name="T4"></typeparam>
        /// <param name="database"></param>
        /// <param name="commandText"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="parameters"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static PagedListAndResultMultiple<T1, T2, T3, T4> QueryPagedList<T1, T2, T3, T4>(DatabaseEnum database, string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
            where T1 : new()
            where T2 : new()
            where T3 : new()
            where T4 : new()
        {
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                using (var conn = new SqlConnection(GetConnectionString(database, logger)))
                {
                    conn.Open();

                    // The Read calls below must follow the order of the result sets the procedure
                    // returns. Reading out of order, or reading more grids than the procedure
                    // returns, throws.
                    var queryResult = QueryGridAndKeepConnectionOpen(conn, commandText, parameters, logger, commandTimeoutSeconds);

                    sw.Stop();

                    // The time is logged before the four result sets are mapped.
                    LogExecution(logger, database, commandText, parameters, sw.ElapsedMilliseconds);

                    // create the paged list, using the first resultset to popualte it
                    var pagedList = PagedListFromDynamicList<T1>(queryResult.Read(true), page, pageSize);

                    // populate the second resultset, if any
                    var list2 = queryResult.Read<T2>(true).ToList();

                    // populate the third resultset, if any
                    var list3 = queryResult.Read<T3>(true).ToList();

                    // populate the forth resultset, if any
                    var list4 = queryResult.Read<T4>(true).ToList();

                    // return the paged list and the other list
                    return new PagedListAndResultMultiple<T1, T2, T3, T4>(pagedList, list2, list3, list4);
                }
            }
            catch (Exception ex)
            {
                sw.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }
    }
}
