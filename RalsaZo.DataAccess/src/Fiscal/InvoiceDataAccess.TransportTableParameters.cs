/*
 * Converts lists of invoice transport models (dangerous goods, railway parties, ferries,
 * containers with their seals and fiscal document entries, referenced invoices) into DataTables
 * with fixed column layouts, one row per item. Each builder adds its columns first, then fills
 * rows with positional object arrays, so the order of columns and array values must stay in step.
 * The container builder also fills two caller-supplied tables for seals and document information,
 * and links each child row to its container through a shared row number rather than through
 * database IDs.
 */
using Dapper;
using RalsaZo.Models;
using RalsaZo.Models.Fiscal;
using System;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {

        #region --[Private]--

        /// <summary>
        /// Values in each row array are matched to columns by position, not by name. A null or
        /// empty list still returns the table with all five columns and no rows.
        /// </summary>
        private System.Data.DataTable CreateInvoiceDangerousItemListParameter(List<InvoiceDangerousItem> invoiceDangerousItemList)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("InvoiceDangerousItemsID", typeof(int));
            dt.Columns.Add("ONUNumber", typeof(string));
            dt.Columns.Add("DangerousArticlesVolNumber", typeof(int));
            dt.Columns.Add("DangerousArticlesQuantity", typeof(double));
            dt.Columns.Add("MeasurementUnitID", typeof(int));

            if (invoiceDangerousItemList != null && invoiceDangerousItemList.Count > 0)
            {
                foreach (var item in invoiceDangerousItemList)
                {
                    dt.Rows.Add(new object[] { item.InvoiceDangerousItemsID, item.ONUNumber, item.DangerousArticlesVolNumber, item.DangerousArticlesQuantity,
                        item.MeasurementUnitID });
                }
            }

            return dt;
        }

        private System.Data.DataTable CreateRailwayInvolvedInformationListParameter(List<RailwayInvolved> railwayInvolvedInformation)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("RailwayInvolvedID", typeof(int));
            dt.Columns.Add("CNPJ", typeof(string));
            dt.Columns.Add("InternalCode", typeof(string));
            dt.Columns.Add("IE", typeof(string));
            dt.Columns.Add("OfficialName", typeof(string));
            dt.Columns.Add("Street", typeof(string));
            dt.Columns.Add("Number", typeof(string));
            dt.Columns.Add("Complement", typeof(string));
            dt.Columns.Add("Quarter", typeof(string));
            dt.Columns.Add("City", typeof(string));
            dt.Columns.Add("CityIbgeCode", typeof(string));
            dt.Columns.Add("Zipcode", typeof(string));
            dt.Columns.Add("UF", typeof(string));

            // A null list and an empty list give the same result: the thirteen columns with no
            // rows.
            if (railwayInvolvedInformation != null && railwayInvolvedInformation.Count > 0)
            {
                foreach (var item in railwayInvolvedInformation)
                {
                    dt.Rows.Add(new object[] { item.RailwayInvolvedID, item.CNPJ, item.InternalCode, item.IE, item.OfficialName, item.Street,
                        item.Number, item.Complement, item.Quarter, item.City, item.CityIbgeCode, item.Zipcode, item.UF});
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns a two-column table, with one row per ferry and the values in list order.
        /// </summary>
        private System.Data.DataTable CreateInvoiceFerryListParameter(List<InvoiceFerry> invoiceFerryList)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("InvoiceFerryID", typeof(int));
            dt.Columns.Add("FerryIdentification", typeof(string));

            if (invoiceFerryList != null && invoiceFerryList.Count > 0)
            {
                foreach (var item in invoiceFerryList)
                {
                    dt.Rows.Add(new object[] { item.InvoiceFerryID, item.FerryIdentification });
                }
            }

            return dt;
        }

        /// <summary>
        /// The caller passes two tables by reference, and this method adds the seal and information
        /// columns to them itself. Those tables must not already have columns with these names,
        /// because adding a duplicate column name throws. The columns are added even when the
        /// container list is null or empty, so the caller always gets both schemas back.
        /// </summary>
        private System.Data.DataTable CreateInvoiceContainerDetailListParameter(List<InvoiceContainerDetail> invoiceContainerDetailList, ref System.Data.DataTable invoiceSealTb,
            ref System.Data.DataTable invoiceInformationTb)
        {
            //Monta a tabela de InvoiceContainerDetail
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("InvoiceContainerDetailID", typeof(int));
            dt.Columns.Add("ContainerIdentification", typeof(string));
            dt.Columns.Add("RowNumber", typeof(int));

            // Each of the three counters starts at 1 and runs across the whole call, so child row
            // numbers do not restart for each container.
            int invoiceContainerDetailrowNumber = 1; //Linha da tabela de InvoiceContainerDetail
            int invoiceSealRowNumber = 1; //Linha da tabela de InvoiceSeal

            InvoiceSealAddColumns(invoiceSealTb);

            int invoiceInformationRowNumber = 1; //Linha da tabela de InvoiceInformation

            InvoiceInformationAddColumns(invoiceInformationTb);

            if (invoiceContainerDetailList != null && invoiceContainerDetailList.Count > 0)
            {
                foreach (var itemContainer in invoiceContainerDetailList)
                {
                    // The post-increment keeps the current number for this container and moves the
                    // counter on. For example, two containers get 1 and 2, and that number becomes
                    // the ContainerDetailRowNumber of their seals and information rows.
                    int containerDetailRowNumber = invoiceContainerDetailrowNumber++;
                    dt.Rows.Add(new object[] { itemContainer.InvoiceContainerDetailID, itemContainer.ContainerIdentification, containerDetailRowNumber });

                    // A seal counter passed by reference keeps counting across containers. For
                    // example, if container 1 has two seals and container 2 has one, the seal rows
                    // are (1,1), (1,2) and (2,3).
                    invoiceSealTb = CreateInvoiceSealListParameter(itemContainer.Seals, invoiceSealTb, containerDetailRowNumber, ref invoiceSealRowNumber);

                    // The NF entries and then the NFE entries share one information counter and
                    // differ only by type ID. For example, one NF and two NFE entries on container
                    // 1 become rows 1, 2 and 3.
                    invoiceInformationTb = CreateInvoiceInformationListParameter(itemContainer.NFInformationList, (int)InformationType.InvoiceInformation, invoiceInformationTb,
                        containerDetailRowNumber, ref invoiceInformationRowNumber);

                    invoiceInformationTb = CreateInvoiceInformationListParameter(itemContainer.NFEInformationList, (int)InformationType.EInvoiceInformation, invoiceInformationTb,
                        containerDetailRowNumber, ref invoiceInformationRowNumber);
                }
            }

            return dt;
        }

        /// <summary>
        /// The order of these columns must match the value array built in
        /// CreateInvoiceInformationListParameter. The last two columns are the container link and
        /// the row's own sequence number.
        /// </summary>
        private static void InvoiceInformationAddColumns(DataTable invoiceInformationTb)
        {
            invoiceInformationTb.Columns.Add("InvoiceInformationID", typeof(int));
            invoiceInformationTb.Columns.Add("InvoiceContainerDetailID", typeof(int));
            invoiceInformationTb.Columns.Add("InvoiceInformationTypeID", typeof(int));
            invoiceInformationTb.Columns.Add("Serie", typeof(string));
            invoiceInformationTb.Columns.Add("Number", typeof(string));
            invoiceInformationTb.Columns.Add("Danfe", typeof(string));
            // This column is typed float, unlike the double columns used elsewhere in this file.
            invoiceInformationTb.Columns.Add("ProratedUnitMeasure", typeof(float));
            invoiceInformationTb.Columns.Add("ContainerDetailRowNumber", typeof(int));
            invoiceInformationTb.Columns.Add("RowNumber", typeof(int));
        }

        /// <summary>
        /// The order of these columns must match the value array in CreateInvoiceSealListParameter.
        /// </summary>
        private static void InvoiceSealAddColumns(DataTable invoiceSealTb)
        {
            invoiceSealTb.Columns.Add("InvoiceSealID", typeof(int));
            invoiceSealTb.Columns.Add("InvoiceContainerDetailID", typeof(int));
            invoiceSealTb.Columns.Add("SealNumber", typeof(string));
            invoiceSealTb.Columns.Add("ContainerDetailRowNumber", typeof(int));
            invoiceSealTb.Columns.Add("RowNumber", typeof(int));
        }

        /// <summary>
        /// This method appends to the table it is given and returns that same instance. The
        /// rowNumber counter goes up once per seal, and the caller's counter is updated through
        /// ref.
        /// </summary>
        private System.Data.DataTable CreateInvoiceSealListParameter(List<InvoiceSeal> invoiceSealList, System.Data.DataTable invoiceSealTb, int containerDetailRowNumber, ref int rowNumber)
        {
            if (invoiceSealList != null && invoiceSealList.Count > 0)
            {
                foreach (var itemSeal in invoiceSealList)
                {
                    // Both the seal's own InvoiceContainerDetailID and the positional
                    // containerDetailRowNumber are written, so a row can be linked by either one.
                    invoiceSealTb.Rows.Add(new object[] { itemSeal.InvoiceSealID, itemSeal.InvoiceContainerDetailID, itemSeal.SealNumber, containerDetailRowNumber, rowNumber++ });
                }
            }
            return invoiceSealTb;
        }

        /// <summary>
        /// The caller supplies informationTypeID, which is stamped on every row of this call. That
        /// is how NF and NFE entries are told apart inside the single shared table.
        /// </summary>
        private System.Data.DataTable CreateInvoiceInformationListParameter(List<InvoiceInformation> invoiceInformationList, int informationTypeID, System.Data.DataTable invoiceInformationTb
            , int containerDetailRowNumber, ref int rowNumber)
        {
            if (invoiceInformationList != null && invoiceInformationList.Count > 0)
            {
                foreach (var itemNFEInformation in invoiceInformationList)
                {
                    // rowNumber++ gives each entry the current value and then advances the shared
                    // counter. The next list or container continues from where this one stopped.
                    invoiceInformationTb.Rows.Add(new object[] { itemNFEInformation.InvoiceInformationID, itemNFEInformation.InvoiceContainerDetailID, informationTypeID,
                        itemNFEInformation.Serie, itemNFEInformation.Number, itemNFEInformation.Danfe, itemNFEInformation.ProratedUnitMeasure,
                        containerDetailRowNumber, rowNumber++ });
                }
            }
            return invoiceInformationTb;
        }

        /// <summary>
        /// This builds a flat table of referenced documents with no child tables and no row
        /// numbering. Each item becomes one row of twenty-one values.
        /// </summary>
        private System.Data.DataTable CreateRefInvoiceInformationListParameter(List<RefInvoiceInformation> refInvoiceInformationList)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("RefInvoiceInformationID", typeof(int));
            dt.Columns.Add("MailingNumber", typeof(string));
            dt.Columns.Add("OrderNumber", typeof(string));
            dt.Columns.Add("RefAccessKey", typeof(string));
            dt.Columns.Add("RefInvoiceModelID", typeof(int));
            dt.Columns.Add("RefInvoiceSerie", typeof(string));
            dt.Columns.Add("RefDocNumber", typeof(string));
            // Both date columns are typed DateTime, so the matching model values are stored as
            // DateTime values in the row.
            dt.Columns.Add("RefInvoiceDate", typeof(DateTime));
            dt.Columns.Add("ICMSCalculationBase", typeof(double));
            dt.Columns.Add("ICMSValue", typeof(double));
            dt.Columns.Add("ICMSSTCalculationBase", typeof(double));
            dt.Columns.Add("ICMSSTValue", typeof(double));
            dt.Columns.Add("TotalProductsValue", typeof(double));
            dt.Columns.Add("InvoiceTotalValue", typeof(double));
            dt.Columns.Add("CFOPIncidence", typeof(string));
            dt.Columns.Add("TotalWeight", typeof(double));
            dt.Columns.Add("PINSuframa", typeof(string));
            dt.Columns.Add("RefExpectedDeliveryDate", typeof(DateTime));
            dt.Columns.Add("RefDocumentTypeID", typeof(int));
            dt.Columns.Add("RefDocumentDescription", typeof(string));
            dt.Columns.Add("RefInvoiceTypeID", typeof(int));

            if (refInvoiceInformationList != null && refInvoiceInformationList.Count > 0)
            {
                foreach (var item in refInvoiceInformationList)
                {
                    // The twenty-one values must stay in the same order as the columns declared
                    // above. If a column is added or moved, this array must change in the same
                    // way.
                    dt.Rows.Add(new object[] { item.RefInvoiceInformationID, item.MailingNumber, item.OrderNumber, item.RefAccessKey, item.RefInvoiceModelID, item.RefInvoiceSerie,
                        item.RefDocNumber, item.RefInvoiceDate, item.ICMSCalculationBase, item.ICMSValue, item.ICMSSTCalculationBase, item.ICMSSTValue, item.TotalProductsValue,
                        item.InvoiceTotalValue, item.CFOPIncidence, item.TotalWeight, item.PINSuframa, item.RefExpectedDeliveryDate, item.RefDocumentTypeID, item.RefDocumentDescription,
                        item.RefInvoiceTypeID });
                }
            }

            return dt;
        }

        #endregion --[Private]--

    }
}
