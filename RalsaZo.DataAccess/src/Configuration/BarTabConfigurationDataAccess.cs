/*
 * Loads and saves the install's bar tab configuration together with its bar tabs, item categories
 * and their notes, employees and per-tab printers, and maintains the set of bar tab numbers. Get
 * reads seven result sets from one procedure call and attaches the flat note and printer rows to
 * their parents by ID. Save does the reverse for printers, flattening them into two table-valued
 * parameters that are sent with the scalar settings in a single call. InsertRange and DeleteRange
 * add or remove a span of numbers and then reload the whole tab list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using Employee = RalsaZo.Models.Person.Employee;

namespace RalsaZo.DataAccess.Configuration
{
    public class BarTabConfigurationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BarTabConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public BarTabConfiguration Get()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            // Result sets arrive in the order of the type arguments, and Result1 to Result7 below
            // rely on that order: configuration row, bar tabs, item categories, category notes,
            // employees, bar tab printers, consumption printers.
            var queryResult = Database.QueryMultiple<BarTabConfiguration, BarTab, ItemCategory, ItemCategoryNote, Employee, PosBarTabPrinter, PosConsumptionPrinter>("BarTabConfigurationGet", parameters, logger, 180);

            var result = queryResult.Result1.FirstOrDefault();
            result.BarTabs = queryResult.Result2;
            result.ItemCategories = queryResult.Result3;
            var notes = queryResult.Result4;
            // Each category receives the notes whose ItemCategoryID matches its own. A note with
            // no matching category is dropped, and a category with no notes gets an empty list.
            result.ItemCategories.ForEach(x =>
            {
                x.ItemCategoryNotes = notes.Where(i => i.ItemCategoryID == x.ItemCategoryID).ToList();
            });

            result.Employees = queryResult.Result5;

            var allBarTabPrinters = queryResult.Result6;
            var allConsumptionPrinters = queryResult.Result7;

            // Printers are matched to a tab when their PosBarTabID equals its BarTabID, and every
            // printer row is scanned for each tab. A printer whose PosBarTabID matches no tab is
            // left out.
            foreach(var barTab in result.BarTabs)
            {
                // The list is created only when it is null, so a tab that already holds printers
                // keeps them and the matched rows are appended after them.
                if(barTab.BarTabPrinters == null)
                {
                    barTab.BarTabPrinters = new List<PosBarTabPrinter>();
                }

                foreach(var barTabPrinter in allBarTabPrinters)
                {
                    if(barTab.BarTabID == barTabPrinter.PosBarTabID)
                    {
                        barTab.BarTabPrinters.Add(barTabPrinter);
                    }
                }

                if (barTab.ConsumptionPrinters == null)
                {
                    barTab.ConsumptionPrinters = new List<PosConsumptionPrinter>();
                }

                foreach (var consumptionPrinter in allConsumptionPrinters)
                {
                    if (barTab.BarTabID == consumptionPrinter.PosBarTabID)
                    {
                        barTab.ConsumptionPrinters.Add(consumptionPrinter);
                    }
                }
            }

            return result;

        }

        public void Save(BarTabConfiguration barTabConfiguration)
        {
            var posBarTabPrintersTable = CreatePosBartabPrintersParameter(barTabConfiguration.BarTabs);
            var posConsumptionPrintersTable = CreatePosConsumptionPrintersParameter(barTabConfiguration.BarTabs);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("useBartab", barTabConfiguration.UseBartab);
            parameters.Add("useKitchenPrinter", barTabConfiguration.UseKitchenPrinter);
            parameters.Add("useBartabServer", barTabConfiguration.UseBartabServer);
            parameters.Add("usePosButtonGroupPrinter", barTabConfiguration.UsePosButtonGroupPrinter);
            parameters.Add("consumptionLimit", barTabConfiguration.ConsumptionLimit);
            parameters.Add("usePdvDelivery", barTabConfiguration.UsePdvDelivery);
            parameters.Add("useWaiterServiceTip", barTabConfiguration.UseWaiterServiceTip);
            parameters.Add("deliveryFee", barTabConfiguration.DeliveryFee);
            parameters.Add("tipPercentage", barTabConfiguration.TipPercentage);
            // Both printer tables go out as table-valued parameters of the named SQL table types,
            // in the same call as the scalar settings.
            parameters.Add("PosBarTabPrinters", Database.GetTableValueParameter(posBarTabPrintersTable, "dbo.PosBarTabPrintersTableType"));
            parameters.Add("PosConsumptionPrinters", Database.GetTableValueParameter(posConsumptionPrintersTable, "dbo.PosConsumptionPrintersTableType"));

            Database.Execute("BarTabConfigurationSave", parameters, logger, 180);
        }

        public List<BarTab> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<BarTab>("BarTabList", parameters, logger);
        }

        /// <summary>
        /// Returns every bar tab for the install after the insert, not only the tabs in the given
        /// range.
        /// </summary>
        public List<BarTab> InsertRange(int firstNumber, int lastNumber)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("firstNumber", firstNumber);
            parameters.Add("lastNumber", lastNumber);

            Database.Execute("BarTabInsertRange", parameters, logger, 180);

            return List();
        }

        /// <summary>
        /// Like InsertRange, reloads and returns every bar tab for the install after the deletion.
        /// </summary>
        public List<BarTab> DeleteRange(int firstNumber, int lastNumber)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("firstNumber", firstNumber);
            parameters.Add("lastNumber", lastNumber);

            Database.Execute("BarTabDeleteRange", parameters, logger, 180);

            return List();
        }

        /// <summary>
        /// BarTab-specific update function.
        /// Warning!!! This function uses special setter parameter names for backend compatibility purposes.
        /// Affected backend component: SP BarTabUpdate
        /// </summary>
        public void Update(BarTab barTab)
        {
            var parameters = new DynamicParameters();
            // ClientId is sent here as id_omega rather than installID, matching the names
            // BarTabUpdate expects.
            parameters.Add("id_bartab", barTab.BarTabID);
            parameters.Add("id_omega", installAttributes.ClientId);
            parameters.Add("nu_number", barTab.Number);
            parameters.Add("IsActive", barTab.IsActive);

            Database.Execute("BarTabUpdate", parameters, logger, 180);
        }

        /// <summary>
        /// Builds one row per printer with InUse set, across all tabs. Tabs with a null printer
        /// list and printers not in use add nothing. The second column is a running number starting
        /// at 1 that is not reset between tabs. For example, tab 5 with printers A (in use) and B
        /// (not in use), plus tab 7 with printer C (in use), gives rows (5, 1, A's number) and (7,
        /// 2, C's number). If no printer is in use, the table is empty.
        /// </summary>
        private DataTable CreatePosBartabPrintersParameter(List<BarTab> bartabs)
        {
            var dt = new DataTable();
            dt.Columns.Add("PosBarTabID", typeof(long));
            dt.Columns.Add("CustomBarTabPrinterID", typeof(long));
            dt.Columns.Add("PrinterNumber", typeof(int));

            var identifier = 0;

            foreach (var barTab in bartabs)
            {
                if (barTab.BarTabPrinters != null)
                {
                    foreach (var printer in barTab.BarTabPrinters)
                    {
                        if (printer.InUse)
                        {
                            dt.Rows.Add(barTab.BarTabID, ++identifier, printer.PrinterNumber);
                        }
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Follows the same rules as CreatePosBartabPrintersParameter, applied to
        /// ConsumptionPrinters. Its counter starts again at 1, separate from the bar tab printer
        /// table.
        /// </summary>
        private DataTable CreatePosConsumptionPrintersParameter(List<BarTab> bartabs)
        {
            var dt = new DataTable();
            dt.Columns.Add("PosBarTabID", typeof(long));
            dt.Columns.Add("CustomConsumptionPrinterID", typeof(long));
            dt.Columns.Add("PrinterNumber", typeof(int));

            var identifier = 0;

            foreach (var barTab in bartabs)
            {
                if (barTab.ConsumptionPrinters != null)
                {
                    foreach (var printer in barTab.ConsumptionPrinters)
                    {
                        if (printer.InUse)
                        {
                            dt.Rows.Add(barTab.BarTabID, ++identifier, printer.PrinterNumber);
                        }
                    }
                }
            }

            return dt;
        }
    }
}
