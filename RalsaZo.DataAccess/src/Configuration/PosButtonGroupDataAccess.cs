/*
 * Loads and saves the point-of-sale button configuration of one install: groups of buttons, the
 * items under each button, and printer assignments at group, button and item level. List runs one
 * stored procedure that returns six flat result sets and stitches them into a tree by matching id
 * columns. Save walks such a tree the other way: it gives each row a TempID, points every child at
 * its parent's TempID, and sends the six flat lists as table-valued parameters to one save
 * procedure. SimpleList and Insert are single-call shortcuts that touch only the group rows. Every
 * call is scoped by the install's ClientId.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace RalsaZo.DataAccess.Configuration
{
    /// <summary>
    /// Holds no state beyond its two constructor arguments, so each public method is an independent
    /// round trip to the database.
    /// </summary>
    public class PosButtonGroupDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which is sent with every call as the install key, under the name
        /// id_omega or installID depending on the procedure.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PosButtonGroupDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Parents are matched to children by linear Where scans, so the cost grows with groups
        /// times buttons and buttons times items. A child whose parent id matches no parent is
        /// dropped, and a parent with no children gets an empty list rather than null.
        /// </summary>
        public List<PosButtonGroup> List()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("id_omega", installAttributes.ClientId);

            // The procedure must return its six result sets in exactly this order, because each
            // generic argument maps to the next set. The timeout is 180 seconds.
            var result = Database.QueryMultiple<PosButtonGroup, PosButton, PosButtonItem, PosButtonGroupPrinter, 
                PosButtonComboPrinter, PosButtonComboItemPrinter>("POSButtonGroupList", dynamicParameters, logger, 180);

            var posButtonGroups = result.Result1;
            var posButtons = result.Result2;
            var posButtonItems = result.Result3;
            var posButtonGroupPrinters = result.Result4;
            var posButtonComboPrinters = result.Result5;
            var posButtonComboItemPrinters = result.Result6;

            foreach (PosButtonGroup posButtonGroup in posButtonGroups)
            {
                posButtonGroup.PosButtonList = posButtons
                    .Where(x => x.PosButtonGroupID == posButtonGroup.PosButtonGroupID)
                    .ToList();

                foreach (PosButton posButton in posButtonGroup.PosButtonList)
                {
                    posButton.PosButtonItemList = posButtonItems
                        .Where(x => x.PosButtonID == posButton.PosButtonID)
                        .ToList();

                    // Button-level printers carry the button's id in their PosComboID field.
                    posButton.PosButtonComboPrinterList = posButtonComboPrinters
                        .Where(x => x.PosComboID == posButton.PosButtonID)
                        .ToList();

                    foreach (PosButtonItem posButtonItem in posButton.PosButtonItemList)
                    {
                        // Item-level printers are matched on PosComboItemID against the item's id.
                        posButtonItem.PosButtonComboItemPrinter = posButtonComboItemPrinters
                            .Where(x => x.PosComboItemID == posButtonItem.PosButtonItemID)
                            .ToList();
                    }
                }

                // Group printers store the group id in a field named PosButtonID, so the match is
                // against PosButtonGroupID, not against any button.
                posButtonGroup.PosButtonGroupPrinterList = posButtonGroupPrinters
                    .Where(x => x.PosButtonID == posButtonGroup.PosButtonGroupID)
                    .ToList();
            }

            return posButtonGroups;
        }

        /// <summary>
        /// Mutates the objects passed in: each gets a TempID, names are trimmed and cut to 30
        /// characters, and child foreign keys are overwritten with the parent's TempID. A null list
        /// is replaced by an empty one, and the save procedure still runs with six empty tables.
        /// </summary>
        public void Save(List<PosButtonGroup> posButtonGroups)
        {
            List<PosButton> posButtons = new List<PosButton>();
            List<PosButtonItem> posButtonItems = new List<PosButtonItem>();
            List<PosButtonGroupPrinter> posButtonGroupPrinters = new List<PosButtonGroupPrinter>();
            List<PosButtonComboPrinter> posButtonComboPrinters = new List<PosButtonComboPrinter>();
            List<PosButtonComboItemPrinter> posButtonComboItemPrinters = new List<PosButtonComboItemPrinter>();

            // Starts one above the highest group id, or at 1 when there are no groups or the list
            // is null. Example: ids 4, 10 and 0 give 11.
            int groupSeed = (int)(posButtonGroups?.Select(x => x.PosButtonGroupID).DefaultIfEmpty(0).Max() ?? 0) + 1;
            // Button and item seeds get a spread of 1000 per group and 1000 per button before
            // being raised above the existing ids. Example: 2 groups holding 3 and 2 buttons,
            // highest button id 50, highest item id 200. buttonSeed = 2*1000+1 = 2001, then 2051
            // after the raise. buttonItemSeed = 2002 + 3000 + 2000 = 7002, then 7202.
            int buttonSeed = (posButtonGroups?.Count() ?? 0) * 1000 + 1;

            int buttonItemSeed = buttonSeed + 1;

            if (posButtonGroups == null)
                posButtonGroups = new List<PosButtonGroup>();

            posButtonGroups.ForEach(buttonGroup =>
            {
                // Null button lists are replaced here, before the SelectMany calls below read
                // them.
                if (buttonGroup.PosButtonList == null)
                    buttonGroup.PosButtonList = new List<PosButton>();

                buttonItemSeed += buttonGroup.PosButtonList.Count() * 1000;
            });

            // New button temp ids are raised above the highest existing button id.
            buttonSeed += (int)posButtonGroups.SelectMany(x => x.PosButtonList).Select(x => x.PosButtonID).DefaultIfEmpty(0).Max();
            // New item temp ids are raised above the highest existing item id.
            buttonItemSeed += (int)posButtonGroups.SelectMany(x => x.PosButtonList).SelectMany(x => x.PosButtonItemList).Select(x => x.PosButtonItemID).DefaultIfEmpty(0).Max();

            // Each level sets its own TempID before visiting its children, because every child is
            // stamped with its parent's TempID.
            posButtonGroups.ForEach(buttonGroup =>
            {
                // A new group's temp id is groupSeed, which starts above the highest existing group
                // id. groupSeed advances for every group, new or not.
                buttonGroup.TempID = buttonGroup.PosButtonGroupID == 0 ? groupSeed : buttonGroup.PosButtonGroupID;
                buttonGroup.Name = buttonGroup.Name.Trim();
                if (buttonGroup.Name.Length > 30) { buttonGroup.Name = buttonGroup.Name.Substring(0, 30); }

                buttonGroup.PosButtonList.ForEach(button =>
                {
                    button.PosButtonGroupID = buttonGroup.TempID;
                    // Existing buttons keep their own id as TempID. buttonSeed still advances
                    // after every button, so new buttons within one call get distinct values.
                    button.TempID = button.PosButtonID == 0 ? buttonSeed : button.PosButtonID;
                    button.Name = button.Name.Trim();
                    if (button.Name.Length > 30) { button.Name = button.Name.Substring(0, 30); }
                    posButtons.Add(button);

                    // Each item's PosButtonID is rewritten to the button's TempID, so items under
                    // a new button reference a value that is present in the button table.
                    button.PosButtonItemList.ForEach(buttonItem =>
                    {
                        buttonItem.PosButtonID = button.TempID;
                        buttonItem.TempID = buttonItem.PosButtonItemID == 0 ? buttonItemSeed : buttonItem.PosButtonItemID;
                        buttonItem.Name = buttonItem.Name.Trim();
                        if (buttonItem.Name.Length > 30) { buttonItem.Name = buttonItem.Name.Substring(0, 30); }

                        posButtonItems.Add(buttonItem);

                        // Only item printer rows marked InUse are sent; the rest are left out of
                        // the save.
                        buttonItem.PosButtonComboItemPrinter.ForEach(itemPrinter =>
                        {
                            if (itemPrinter.InUse)
                            {
                                itemPrinter.PosComboItemID = buttonItem.TempID;
                                posButtonComboItemPrinters.Add(itemPrinter);
                            }
                        });

                        buttonItemSeed++;
                    });

                    // Every button-level printer is sent; no flag is checked here.
                    button.PosButtonComboPrinterList.ForEach(buttonPrinter =>
                    {
                        buttonPrinter.PosComboID = button.TempID;
                        posButtonComboPrinters.Add(buttonPrinter);
                    });

                    buttonSeed++;
                });

                buttonGroup.PosButtonGroupPrinterList.ForEach(groupPrinter =>
                {
                    groupPrinter.PosButtonID = buttonGroup.TempID;
                    posButtonGroupPrinters.Add(groupPrinter);
                });

                groupSeed++;
            });

            // Each flat list becomes a DataTable whose column order and types must match the SQL
            // table type named when it is added below.
            var posButtonGroupsParameter = CreateButtonGroupsParameter(posButtonGroups);
            var posButtonParameter = CreatePosButtonParameter(posButtons);
            var posButtonItemsParameter = CreatePosButtonItemsParameter(posButtonItems);
            var posButtonGroupPrintersParameter = CreatePosButtonGroupPrintersParameter(posButtonGroupPrinters);
            var posButtonComboPrintersParameter = CreatePosButtonComboPrintersParameter(posButtonComboPrinters);
            var posButtonComboItemPrintersParameter = CreatePosButtonComboItemPrintersParameter(posButtonComboItemPrinters);

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("PosButtonGroups", posButtonGroupsParameter.GetTableValueParameter("dbo.PosButtonGroupTableType"));
            dynamicParameters.Add("PosButtons", posButtonParameter.GetTableValueParameter("dbo.PosButtonTableType"));
            dynamicParameters.Add("PosButtonItems", posButtonItemsParameter.GetTableValueParameter("dbo.PosButtonItemTableType"));
            dynamicParameters.Add("PosButtonGroupPrinters", posButtonGroupPrintersParameter.GetTableValueParameter("dbo.PosButtonGroupPrintersTableType"));
            dynamicParameters.Add("PosButtonComboPrinters", posButtonComboPrintersParameter.GetTableValueParameter("dbo.PosButtonComboPrintersTableType"));
            dynamicParameters.Add("PosButtonComboItemPrinters", posButtonComboItemPrintersParameter.GetTableValueParameter("dbo.PosButtonComboItemPrintersTableType"));

            // All six tables go in one call with a 180-second timeout. The method returns nothing
            // and does not read back any ids the procedure assigns.
            Database.Execute("POSButtonGroupSave", dynamicParameters, logger, 180);
        }

        /// <summary>
        /// Columns are positional: the object array in each Rows.Add call lists its values in the
        /// same order as the Columns.Add calls. The same pattern holds in every builder below.
        /// </summary>
        private DataTable CreateButtonGroupsParameter(List<PosButtonGroup> posButtonGroups)
        {
            var result = new DataTable();
            result.Columns.Add("PosButtonGroupID", typeof(long));
            result.Columns.Add("Name", typeof(string));
            result.Columns.Add("Order", typeof(int));
            result.Columns.Add("TempID", typeof(long));

            foreach (PosButtonGroup posButtonGroup in posButtonGroups)
            {
                result.Rows.Add(new object[] { posButtonGroup.PosButtonGroupID, posButtonGroup.Name, posButtonGroup.Order, posButtonGroup.TempID });
            }

            return result;
        }

        private DataTable CreatePosButtonParameter(List<PosButton> posButtons)
        {
            var result = new DataTable();
            result.Columns.Add("PosButtonID", typeof(long));
            result.Columns.Add("PosButtonGroupID", typeof(long));
            result.Columns.Add("Name", typeof(string));
            result.Columns.Add("Order", typeof(int));
            result.Columns.Add("TempID", typeof(long));

            foreach (PosButton posButton in posButtons)
            {
                result.Rows.Add(new object[] { posButton.PosButtonID, posButton.PosButtonGroupID, posButton.Name, posButton.Order, posButton.TempID });
            }

            return result;
        }

        private DataTable CreatePosButtonItemsParameter(List<PosButtonItem> posButtonItems)
        {
            var result = new DataTable();
            result.Columns.Add("PosButtonItemID", typeof(long));
            result.Columns.Add("PosButtonID", typeof(long));
            result.Columns.Add("ItemID", typeof(int));
            result.Columns.Add("Amount", typeof(int));
            result.Columns.Add("Name", typeof(string));
            result.Columns.Add("TempID", typeof(long));

            foreach (PosButtonItem posButtonItem in posButtonItems)
            {
                result.Rows.Add(new object[] { posButtonItem.PosButtonItemID, posButtonItem.PosButtonID, posButtonItem.ItemID, posButtonItem.Amount, posButtonItem.Name, posButtonItem.TempID });
            }

            return result;
        }

        /// <summary>
        /// The PosButtonID column here holds the group's TempID, as set in Save.
        /// </summary>
        private DataTable CreatePosButtonGroupPrintersParameter(List<PosButtonGroupPrinter> posButtonGroupPrinters)
        {
            var result = new DataTable();
            result.Columns.Add("PosButtonID", typeof(long));
            result.Columns.Add("CustomItemGroupPrinterID", typeof(long));
            result.Columns.Add("PrinterNumber", typeof(int));

            foreach (PosButtonGroupPrinter posButtonGroupPrinter in posButtonGroupPrinters)
            {
                result.Rows.Add(new object[] { posButtonGroupPrinter.PosButtonID, posButtonGroupPrinter.CustomItemGroupPrinterID, posButtonGroupPrinter.PrinterNumber });
            }

            return result;
        }

        private DataTable CreatePosButtonComboPrintersParameter(List<PosButtonComboPrinter> posButtonComboPrinters)
        {
            var result = new DataTable();
            result.Columns.Add("PosComboID", typeof(long));
            result.Columns.Add("CustomItemComboPrinterID", typeof(long));
            result.Columns.Add("PrinterNumber", typeof(int));

            foreach (PosButtonComboPrinter posButtonComboPrinter in posButtonComboPrinters)
            {
                result.Rows.Add(new object[] { posButtonComboPrinter.PosComboID, posButtonComboPrinter.CustomItemComboPrinterID, posButtonComboPrinter.PrinterNumber });
            }

            return result;
        }
        
        /// <summary>
        /// Receives only the in-use item printers, because Save filters out the others.
        /// </summary>
        private DataTable CreatePosButtonComboItemPrintersParameter(List<PosButtonComboItemPrinter> posButtonComboItemPrinters)
        {
            var result = new DataTable();
            result.Columns.Add("PosComboItemID", typeof(long));
            result.Columns.Add("CustomComboItemPrinterID", typeof(long));
            result.Columns.Add("PrinterNumber", typeof(int));

            foreach (PosButtonComboItemPrinter posButtonComboItemPrinter in posButtonComboItemPrinters)
            {
                result.Rows.Add(new object[] { posButtonComboItemPrinter.PosComboItemID, posButtonComboItemPrinter.CustomComboItemPrinterID, posButtonComboItemPrinter.PrinterNumber });
            }

            return result;
        }

        /// <summary>
        /// Returns group rows only; child lists are not filled in, and no timeout argument is
        /// passed.
        /// </summary>
        public List<PosButtonGroup> SimpleList()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("id_omega", installAttributes.ClientId);

            return Database.Query<PosButtonGroup>("POSButtonGroupSimpleList", dynamicParameters, logger);
        }

        /// <summary>
        /// Writes one group without any buttons or printers. The scalar result becomes the group's
        /// id. A result of 0 raises InvalidOperationException, and by then the passed object's id
        /// has already been set to 0.
        /// </summary>
        public PosButtonGroup Insert(PosButtonGroup posButtonGroup)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("Name", posButtonGroup.Name);
            dynamicParameters.Add("Order", posButtonGroup.Order);
           
            posButtonGroup.PosButtonGroupID = Database.ExecuteScalar("POSButtonGroupInsert", dynamicParameters, logger);
            if (posButtonGroup.PosButtonGroupID == 0)
                throw new InvalidOperationException("Erro na SP: POSButtonGroupInsert, retorno id=0");
            return posButtonGroup;
        }
    }
}
