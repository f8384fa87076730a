using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Management;
using RalsaZo.InvoiceIssuer;
using RalsaZo.Library;
using System.Text;
using CyraRel.Models;
using RalsaZo.Models.Sync;
using CyraRel.Utils;

namespace CyraRel.BusinessDesktop
{
    /// <summary>
    /// Every page handler reads the font fields below, so a font replaced by one handler stays in
    /// effect for later pages printed through the same instance.
    /// </summary>
    public class PrinterBusiness
    {
        /// <summary>
        /// Fetched when the instance is created; the pages use APPLICATION_TITLE on the test page
        /// and CREATED_BY as the right-aligned footer of the check and the slips.
        /// </summary>
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
        /// <summary>
        /// Every font is the fixed-width Courier New, which is what lets the PadLeft and PadRight
        /// calls across this class line text up into columns by character count;
        /// PrintItemTickets_PrintPage may swap all six for smaller sizes.
        /// </summary>
        private Font fontBig = new Font("Courier New", 12, System.Drawing.FontStyle.Bold);
        private Font fontBigger = new Font("Courier New", 14, System.Drawing.FontStyle.Bold);
        private Font fontMedium = new Font("Courier New", 10);
        private Font fontMediumBold = new Font("Courier New", 10, System.Drawing.FontStyle.Bold);
        private Font fontSmall = new Font("Courier New", 8);
        private Font fontSmallBold = new Font("Courier New", 8, System.Drawing.FontStyle.Bold);
        /// <summary>
        /// Margins takes left, right, top and bottom, so this is 5 units at each side and zero at
        /// top and bottom; only the test page starts at this offset, while the other pages start at
        /// the origin.
        /// </summary>
        private Margins defaultMargin = new Margins(5, 5, 0, 0);
        /// <summary>
        /// One default StringFormat shared by every PrintLine call that does not pass its own.
        /// </summary>
        private StringFormat stringFormat = new StringFormat();

        /// <summary>
        /// Returns the installed printers with the default one first and the rest sorted by display
        /// name; for example non-default printers B and A plus default C come back as C, A, B.
        /// </summary>
        public List<PrinterInfo> ListPrinters()
        {
            List<PrinterInfo> printers = new List<PrinterInfo>();
            PrinterInfo defaultPrinter = null;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * from Win32_Printer");
            foreach (ManagementObject printer in searcher.Get())
            {
                PrinterInfo newPrinterInfo = new PrinterInfo();

                // WMI property values come back as objects and may be null; a null Name leaves
                // Name null, and a missing Default or Network counts as false.
                object printerName = printer.GetPropertyValue("Name");
                object isDefault = printer.GetPropertyValue("Default");
                object isNetworkPrinter = printer.GetPropertyValue("Network");

                newPrinterInfo.Name = (printerName != null) ? printerName.ToString() : null;
                // The boolean property is compared through its text form against "true" ignoring
                // case, so True from WMI sets the flag.
                newPrinterInfo.IsDefault = (isDefault != null) ? string.Equals(isDefault.ToString(), "true", StringComparison.CurrentCultureIgnoreCase) : false;
                newPrinterInfo.IsNetworkPrinter = (isNetworkPrinter != null) ? string.Equals(isNetworkPrinter.ToString(), "true", StringComparison.CurrentCultureIgnoreCase) : false;
                // Only the default printer gets the suffix; for the others the null concatenates
                // as nothing, so DisplayName equals Name.
                newPrinterInfo.DisplayName = newPrinterInfo.Name + (newPrinterInfo.IsDefault ? " (Padrão)" : null);

                // The default printer is held back from the list so the sort below cannot move it,
                // then inserted at index 0 afterwards.
                if (newPrinterInfo.IsDefault)
                {
                    defaultPrinter = newPrinterInfo;
                    continue;
                }
                printers.Add(newPrinterInfo);
            }

            printers = printers.OrderBy(a => a.DisplayName).ToList();

            if (defaultPrinter != null)
                printers.Insert(0, defaultPrinter);

            return printers;
        }

        /// <summary>
        /// Prints one diagnostic page on the named printer; there is no try here, so any exception
        /// thrown by Print reaches the caller.
        /// </summary>
        public void PrintPrinterTest(string printerName)
        {
            PrintDocument pd = new PrintDocument();

            pd.DocumentName = "CyraRel Teste de impressão";
            pd.DefaultPageSettings.PrinterSettings.PrinterName = printerName;
            // Print raises PrintPage once per page until a handler sets HasMorePages to false,
            // which the test handler does unconditionally, so one page is printed.
            pd.PrintPage += new PrintPageEventHandler(PrintTest_PrintPage);
            pd.Print();
        }

        /// <summary>
        /// Lays the page out from the top-left margin; each PrintLine returns the point just below
        /// what it drew, and the extra 15 units open gaps between groups of lines.
        /// </summary>
        private void PrintTest_PrintPage(object sender, PrintPageEventArgs e)
        {
            Point point = new Point(this.defaultMargin.Left, this.defaultMargin.Top);

            point = PrintLine(e, "Teste de impressão", this.fontBig, point);
            point = PrintLine(e, this.appGlobalConfiguration.APPLICATION_TITLE + " v" + UtilsDesktop.GetAppVersion(false), this.fontSmallBold, point);
            point.Y += 15;

            point = PrintLine(e, string.Format("Data: {0}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")), this.fontSmall, point);
            point.Y += 15;

            point = PrintLine(e, string.Format("Impressora: {0}", e.PageSettings.PrinterSettings.PrinterName), this.fontSmall, point);
            point.Y += 15;

            point = PrintLine(e, string.Format("Computador: {0}", Environment.MachineName), this.fontSmall, point);
            point = PrintLine(e, string.Format("Sistema Operacional: {0}{1}", Environment.OSVersion.VersionString, (Environment.Is64BitOperatingSystem ? " (64bits)" : string.Empty)), this.fontSmall, point);
            point.Y += 15;

            // The local server line is added only when an IP is configured; the dots in the IP are
            // replaced by dashes in the printed text.
            if (!string.IsNullOrEmpty(UtilsConfiguration.LocalServerIp))
            {
                point = PrintLine(e, string.Format("Url teste desktop: https://local-{0}.dsk.pdv.example:{1}/Message/Test", UtilsConfiguration.LocalServerIp.Replace(".", "-"), UtilsConfiguration.LocalServerPort), this.fontSmall, point);
                point.Y += 15;
            }

            // A failure while reading the printable area or drawing this line is logged, and the
            // page still gets its closing line.
            try
            {
                point = PrintLine(e, string.Format("PrintableArea: w={0}, h={1}", (int)e.PageSettings.PrintableArea.Width, (int)e.PageSettings.PrintableArea.Height), this.fontSmall, point);
            }
            catch (Exception ex)
            {
                Log.WriteError(string.Format("Erro ao obter as propriedades da impressora -- {0}", ex.Message), ex);
            }


            // With the bottom margin at zero this adds nothing; the empty PrintLine that follows
            // advances one line height of the small font.
            point.Y += this.defaultMargin.Bottom;
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            e.HasMorePages = false;
        }

        /// <summary>
        /// Prints the table check for one bar tab on the printer configured under PrinterNumber. An
        /// unknown number throws inside the try and is only logged, and an empty configured name
        /// returns without printing, so the caller gets no signal in either case.
        /// </summary>
        public void PrintBarTab(BarTabConsumptionPrint print)
        {
            try
            {
                if (!UtilsConfiguration.BarTabPrinterName.ContainsKey(print.PrinterNumber))
                    throw new InvalidOperationException(string.Format("Número de impressora inválido: {0}", print.PrinterNumber));

                // Entries have the form "display,system": index 1 is the Windows printer name and
                // index 0 the label printed on order slips; an entry with no comma makes index 1
                // out of range, which is caught and logged like any other failure.
                string printerName = UtilsConfiguration.BarTabPrinterName[print.PrinterNumber];

                if (string.IsNullOrEmpty(printerName))
                    return;

                PrintDocument printDocument = new PrintDocument();

                // For bar tab 42 ordered at 14:05:09 on printer 2 the spooler shows "CyraRel
                // Comanda 0042 Hora 14h05m09s Imp 2".
                printDocument.DocumentName = string.Format("CyraRel Comanda {0} Hora {1}h{2}m{3}s Imp {4}", print.BarTabNumber.ToString("0000"), print.OrderDate.Hour.ToString("00"), print.OrderDate.Minute.ToString("00"), print.OrderDate.Second.ToString("00"), print.PrinterNumber);
                printDocument.DefaultPageSettings.PrinterSettings.PrinterName = printerName.Split(',')[1];
                // The lambda runs during Print and hands the captured order data to the page
                // handler; only the first entry of Companies is used, so it must hold at least one
                // company.
                printDocument.PrintPage += new PrintPageEventHandler((sender, args) => PrintBarTab_PrintPage(sender, args, print.BarTabNumber, print.OrderDate, print.ListItems, print.Consumption, print.Companies[0], print.attendant));
                printDocument.Print();
            }
            catch (Exception ex)
            {
                Log.WriteError(string.Format("Erro na impressão do pedido da comanda {0}, na impressora número: {1} -- Erro: {2}", print.BarTabNumber, print.PrinterNumber, ex.Message), ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Sends the changed items of one bar-tab order to the printer configured under
        /// PrinterNumber. The lookup and error rules match PrintBarTab, and the job is sent only
        /// when some item is new or canceled, so an order whose only changes are altered items
        /// prints nothing.
        /// </summary>
        public void PrintConsumptionItems(ConsumptionPrintItem item)
        {
            try
            {
                if (!UtilsConfiguration.BarTabPrinterName.ContainsKey(item.PrinterNumber))
                    throw new InvalidOperationException(string.Format("Número de impressora inválido: {0}", item.PrinterNumber));

                string printerName = UtilsConfiguration.BarTabPrinterName[item.PrinterNumber];

                if (string.IsNullOrEmpty(printerName))
                    return;

                PrintDocument printDocument = new PrintDocument();

                printDocument.DocumentName = string.Format("CyraRel Comanda {0} Hora {1}h{2}m{3}s Imp {4}", item.BarTabNumber.ToString("0000"), item.OrderDate.Hour.ToString("00"), item.OrderDate.Minute.ToString("00"), item.OrderDate.Second.ToString("00"), item.PrinterNumber);
                printDocument.DefaultPageSettings.PrinterSettings.PrinterName = printerName.Split(',')[1];
                // Index 0 of the configured entry becomes the printer label in the slip header,
                // and CurrentPrinterCount and TotalPrinterCount print beside it as "n/m".
                printDocument.PrintPage += new PrintPageEventHandler((sender, args) => PrintConsumptionsItems_PrintPage(sender, args, item.BarTabNumber, printerName.Split(',')[0], item.OrderDate, item.ListItems, item.ListItemCategoryNotes, item.Consumption, item.CurrentPrinterCount, item.TotalPrinterCount));

                var items = item.ListItems.Where(x => (x.IsNew || x.IsCanceled)).ToList();
                if (items.Count > 0)
                    printDocument.Print();
            }
            catch (Exception ex)
            {
                Log.WriteError(string.Format("Erro na impressão do pedido da comanda {0}, na impressora número: {1} -- Erro: {2}", item.BarTabNumber, item.PrinterNumber, ex.Message), ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Prints the check: company header, each non-canceled item with its additional children,
        /// subtotal, service charge, total, people count and value per person.
        /// </summary>
        private void PrintBarTab_PrintPage(object sender, PrintPageEventArgs e, long barTabNumber, DateTime orderDate, List<ConsumptionItem> listItems, Consumption consumption, RalsaZo.Models.Sync.Company company, string attendant)
        {
            Point point = new Point();

            // Three blank lines push the content down from the top of the paper; the same spacing
            // closes the page.
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);

            point = PrintLine(e, "======================", this.fontBigger, point);
            point = PrintLine(e, company.Name.ToUpper(), this.fontSmallBold, point);
            point = PrintLine(e, string.Format("TELEFONE: {0}", company.Phone), this.fontSmallBold, point);
            point = PrintLine(e, string.Format("CNPJ: {0}", company.CNPJ), this.fontSmallBold, point);
            point = PrintLine(e, string.Format("IE: {0}", company.IE), this.fontSmallBold, point);
            point = PrintLine(e, string.Format("DATA: {0}", orderDate.ToString("dd/MM/yyyy HH:mm:ss")), this.fontSmallBold, point);
            // An attendant name over 35 characters is cut to 35; a null attendant throws here and
            // the whole job fails.
            point = PrintLine(e, string.Format("SOLICITANTE: {0}", (attendant.Length > 35 ? attendant.Substring(0, 35).ToUpper() : attendant.ToUpper())), this.fontSmallBold, point);
            point = PrintLine(e, "----------------------", this.fontBigger, point);

            point = PrintLine(e, "".PadLeft(5, ' ') + string.Format("--- MESA/COMANDA {0} ---", barTabNumber), this.fontMediumBold, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, "".PadLeft(10, ' ') + string.Format("CONFERENCIA DE MESA", ""), this.fontSmallBold, point);

            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, "----------------------------------------", this.fontSmallBold, point);
            // Header columns are padded to 20, 4, 8 and 8 characters so they sit over the item
            // rows built below.
            point = PrintLine(e, "DESCRIÇÃO".PadRight(20) + "QTD".PadRight(4) + "VL.UNIT".PadRight(8) + "VL.ITEM".PadRight(8), this.fontSmallBold, point);
            point = PrintLine(e, "----------------------------------------", this.fontSmallBold, point);

            // Canceled items are left out of both the listing and the subtotal; ordering by name
            // only sets the print order.
            var subtotalItems = listItems.Where(x => (!x.IsCanceled)).OrderBy(c => c.ItemName).ToList();
            double amount = 0;

            foreach (var item in subtotalItems)
            {
                // Row layout: name cut to 18 characters and padded to 20, amount with one decimal
                // padded to 4, unit and line values with two decimals right-aligned in 7 each,
                // then two spaces; Replace turns a dot decimal separator into a comma and changes
                // nothing where the culture already uses a comma.
                point = PrintLine(e, (item.ItemName.Length > 18 ? item.ItemName.Substring(0, 18).ToUpper().PadRight(20) : item.ItemName.ToUpper().PadRight(20)) + string.Format("{0:0.0}", item.ItemAmount).PadRight(4) + string.Format("{0:0.00}", item.ItemUnitValue).Replace(".", ",").PadLeft(7) + string.Format("{0:0.00}", item.ItemTotalValue).Replace(".", ",").PadLeft(7) + "".PadLeft(2, ' '), this.fontSmallBold, point);

                // ChildrenConsumptionItems is iterated without a null check here, so it must be
                // non-null; only children flagged IsAdditionalItem are printed and added to the
                // subtotal, others neither print nor count.
                foreach (ConsumptionItem childItem in item.ChildrenConsumptionItems)
                {
                    if (childItem.IsAdditionalItem == true)
                    {
                        point = PrintLine(e, (childItem.ItemName.Length > 18 ? childItem.ItemName.Substring(0, 18).ToUpper().PadRight(20) : childItem.ItemName.ToUpper().PadRight(20)) + string.Format("{0:0.0}", childItem.ItemAmount).PadRight(4) + string.Format("{0:0.00}", childItem.ItemUnitValue).Replace(".", ",").PadLeft(7) + string.Format("{0:0.00}", childItem.ItemTotalValue).Replace(".", ",").PadLeft(7) + "".PadLeft(2, ' '), this.fontSmallBold, point);
                        amount += childItem.ItemTotalValue;
                    }
                }
                // The parent's own total joins the subtotal after its additional children, so
                // amount is the sum of line totals of every non-canceled item plus those children.
                amount += item.ItemTotalValue;
            }
            var tip = 0.0;

            // When the company uses the service charge, tip is the percentage of the subtotal; for
            // example amount 120 with TipPercentage 10 gives tip 12.
            if (company.UseServiceWaiterTip != 0)
            {
                tip = amount * (Convert.ToDouble(company.TipPercentage) / 100D);
            }
            // Continuing the example, total is 120 + 12 = 132, and with ClientQuantity 4 the value
            // per person below is 33.00.
            var total = amount + tip;
            // A missing or zero ClientQuantity is taken as one person, so the per-person value is
            // the whole total.
            var valuePerPerson = consumption.ClientQuantity.GetValueOrDefault() > 0 ? total / consumption.ClientQuantity.Value : total;

            point = PrintLine(e, "----------------------", this.fontBigger, point);

            // The {0:0.0} format item receives a string already formatted by ToString("0.00"), so
            // the two decimals are what print; the label is right-aligned to 30 characters and the
            // value to 8.
            point = PrintLine(e, string.Format("SUBTOTAL: {0}", "").PadLeft(30) + string.Format("R$ {0:0.0}", amount.ToString("0.00")).PadLeft(8) + "".PadLeft(2, ' '), this.fontSmallBold, point);
            // The service charge line prints even when no charge applies, showing the configured
            // percentage next to 0.00.
            point = PrintLine(e, string.Format("TAXA DE SERVIÇO " + company.TipPercentage.ToString() + "%: {0}", "").PadLeft(30) + string.Format("R$ {0:0.0}", tip.ToString("0.00")).PadLeft(8) + "".PadLeft(2, ' '), this.fontSmallBold, point);
            point = PrintLine(e, string.Format("TOTAL GERAL: {0}", "").PadLeft(30) + string.Format("R$ {0:0.0}", total.ToString("0.00")).PadLeft(8) + "".PadLeft(2, ' '), this.fontSmallBold, point);
            point = PrintLine(e, "----------------------", this.fontBigger, point);

            // Time of stay is printed as a fixed mask rather than a computed value.
            point = PrintLine(e, string.Format("TEMPO DE PERMANENCIA: {0}", "*******"), this.fontSmallBold, point);
            // A null ClientQuantity prints as an empty value here, while the per-person value
            // above then equals the total.
            point = PrintLine(e, string.Format("NUMERO DE PESSOAS: {0}", consumption.ClientQuantity), this.fontSmallBold, point);
            point = PrintLine(e, string.Format("VALOR POR PESSOAS: {0}", valuePerPerson.ToString("0.00")), this.fontSmallBold, point);
            // The identification line appears only when an alias is set.
            if(consumption.ClientAlias != null)
            {
            point = PrintLine(e, string.Format("IDENTIFICAÇÃO : {0}", consumption.ClientAlias), this.fontSmallBold, point);
            }

            point = PrintLine(e, "======================", this.fontBigger, point);
            
            // CREATED_BY is right-aligned to 38 characters; longer text is printed whole and
            // wrapped by PrintLine if it exceeds the page.
            point = PrintLine(e, appGlobalConfiguration.CREATED_BY.PadLeft(38), this.fontSmallBold, point);

            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);

            e.HasMorePages = false;
        }

        /// <summary>
        /// Prints one order slip for one printer: header with the printer label and an n/m counter,
        /// the table number, then sections for new items (merged, with children), altered items and
        /// canceled items, followed by attendant, people count, alias and footer.
        /// </summary>
        private void PrintConsumptionsItems_PrintPage(object sender, PrintPageEventArgs e, long barTabNumber, string printerDisplayName, DateTime orderDate, List<ConsumptionItem> listItems, List<ItemCategoryNote> listItemCategoryNotes, Consumption consumption, int currentPrinterCount, int totalPrinterCount)
        {
            Point point = new Point();

            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, "======================", this.fontBigger, point);
            // The counter is padded so the line reaches 30 characters, e.g. "BAR" plus "1/3"
            // padded to 27; a label longer than 30 characters makes the pad width negative, which
            // PadLeft rejects with an exception.
            point = PrintLine(e, printerDisplayName.ToUpper() + string.Format("{0}/{1}", currentPrinterCount, totalPrinterCount).PadLeft(30 - printerDisplayName.Length, ' '), this.fontMediumBold, point);
            point = PrintLine(e, orderDate.ToString("dd/MM/yyyy HH:mm:ss"), this.fontSmallBold, point);
            point = PrintLine(e, "----------------------", this.fontBigger, point);
            point = PrintLine(e, "".PadLeft(8, ' ') + string.Format("--- MESA {0} ---", barTabNumber), this.fontMediumBold, point);
            // listItems must be non-empty, as Last throws otherwise; the shortened name is written
            // back into the caller's item, so it stays shortened after printing and also shows in
            // the attendant line if that item is the latest by Date.
            string attendant = listItems.Last().AttendantUserName;
            if (attendant.Length > 15)
                listItems.Last().AttendantUserName = attendant.Substring(0, 15);

            point = PrintLine(e, "----------------------", this.fontBigger, point);
            point = PrintLine(e, "QTD".PadRight(8) + "PRODUTO", this.fontMediumBold, point);
            point = PrintLine(e, "----------------------", this.fontBigger, point);

            var mergedItems = new List<ConsumptionItem>();

            // The JSON round-trip copies the new, non-canceled items, so adding amounts during
            // merging changes only the copies and not the items in the caller's list.
            var newItems = JsonConvert.DeserializeObject<List<ConsumptionItem>>(JsonConvert.SerializeObject(listItems.Where(x => x.IsNew && !x.IsCanceled)));

            foreach (var item in newItems)
            {
                // New items with the same item, notes and observation are merged into one line
                // whose amount is the sum, e.g. two lines of 1 become one line of 2.
                // SingleOrDefault is safe because mergedItems never holds two matches.
                var mergedItem = mergedItems.SingleOrDefault(x => x.ItemID == item.ItemID && x.ItemNotes == item.ItemNotes && x.ItemObservation == item.ItemObservation);

                if (mergedItem == null)
                {
                    mergedItems.Add(item);
                }
                else
                {
                    mergedItem.ItemAmount += item.ItemAmount;
                }
            }

            // The (NOVO) heading appears only when at least one new item survives the filter.
            if (mergedItems.Count() > 0)
                point = PrintLine(e, "(NOVO)", this.fontMediumBold, point);

            foreach (var item in mergedItems)
            {
                string textoItem = "";
                // largura is the chunk width: 24 characters, or the remaining length for a shorter
                // last chunk; a 30-character name prints its first 24 characters beside the amount
                // and the last 6 on a continuation line.
                int largura = 24;
                string remainingName = item.ItemName.ToUpper();
                if (remainingName.Length < 24)
                    largura = remainingName.Length;
                // The amount uses three decimals with a comma and is padded to 7 characters, e.g.
                // 2 prints as 2,000 followed by two spaces, which places the name in the column
                // under PRODUTO.
                textoItem = ((string.Format("{0:0.000}", item.ItemAmount)).Replace(".", ",")).PadRight(7) + remainingName.Substring(0, largura);
                point = PrintLine(e, textoItem, this.fontMediumBold, point);
                remainingName = remainingName.Length > largura ? remainingName.Substring(largura, remainingName.Length - largura) : "";
                while (remainingName != "")
                {
                    if (remainingName.Length < 24)
                        largura = remainingName.Length;
                    // Continuation lines are indented seven spaces so the name chunks stay in the
                    // product column.
                    textoItem = "       " + remainingName.Substring(0, largura);
                    point = PrintLine(e, textoItem, this.fontMediumBold, point);
                    remainingName = remainingName.Length > largura ? remainingName.Substring(largura, remainingName.Length - largura) : "";
                }

                // ItemNotes and ItemObservation are joined with a comma and passed together to
                // GetItemNotesText, which splits on commas, so a comma inside a free-text
                // observation also starts a new bullet.
                var notes = string.Empty;

                if (!string.IsNullOrEmpty(item.ItemNotes))
                    notes += item.ItemNotes;

                if (!string.IsNullOrEmpty(item.ItemObservation))
                {
                    if (!string.IsNullOrEmpty(notes))
                        notes += ",";
                    notes += item.ItemObservation;
                }

                if (!string.IsNullOrEmpty(notes))
                    point = PrintLine(e, GetItemNotesText(notes, listItemCategoryNotes), this.fontSmallBold, point);

                point = PrintLine(e, string.Empty, this.fontSmall, point);

                // Children print only for new items; a merged line keeps the children of the first
                // line kept, and children of lines folded into it are not added.
                if (item.ChildrenConsumptionItems != null)
                {
                    foreach (var childItem in item.ChildrenConsumptionItems)
                    {
                        // Child lines start with an arrow and a three-decimal amount; names over
                        // 20 characters go through PrintLongItemNames, whose continuation lines
                        // start at the left edge instead of under the name.
                        point = PrintLine(e, string.Format("---> {0:0.000} ", childItem.ItemAmount).Replace(".", ",").PadRight(6) + (childItem.ItemName.Length > 20 ? PrintLongItemNames(childItem.ItemName.ToUpper()) : childItem.ItemName.ToUpper()), this.fontMediumBold, point);

                        var childItemNotes = string.Empty;

                        if (!string.IsNullOrEmpty(childItem.ItemNotes))
                            childItemNotes += childItem.ItemNotes;

                        if (!string.IsNullOrEmpty(childItem.ItemObservation))
                        {
                            if (!string.IsNullOrEmpty(childItemNotes))
                                childItemNotes += ",";
                            childItemNotes += childItem.ItemObservation;
                        }

                        if (!string.IsNullOrEmpty(childItemNotes))
                            point = PrintLine(e, GetItemNotesText(childItemNotes, listItemCategoryNotes), this.fontSmallBold, point);

                        point = PrintLine(e, string.Empty, this.fontSmall, point);
                    }
                }
            }

            // Altered means an existing, non-canceled item flagged Changed; the query is lazy and
            // is evaluated again by Count and by the loop, and altered items are neither merged
            // nor printed with children.
            var alteredItems = listItems.Where(x => x.IsNew == false && x.IsCanceled == false && x.Changed);

            if (alteredItems.Count() > 0)
            {
                point = PrintLine(e, string.Empty, this.fontSmall, point);
                point = PrintLine(e, "(ALTERADO)", this.fontMediumBold, point);
            }

            foreach (var item in alteredItems)
            {

                // Names over 24 characters are word-wrapped by PrintLongItemNames, whose first
                // line begins with a space after the amount column.
                point = PrintLine(e, ((string.Format("{0:0.000}", item.ItemAmount)).Replace(".", ",")).PadRight(7) + (item.ItemName.Length > 24 ? PrintLongItemNames(item.ItemName.ToUpper()) : item.ItemName.ToUpper()), this.fontMediumBold, point);

                var notes = string.Empty;

                if (!string.IsNullOrEmpty(item.ItemNotes))
                    notes += item.ItemNotes;

                if (!string.IsNullOrEmpty(item.ItemObservation))
                {
                    if (!string.IsNullOrEmpty(notes))
                        notes += ",";
                    notes += item.ItemObservation;
                }

                if (!string.IsNullOrEmpty(notes))
                    point = PrintLine(e, GetItemNotesText(notes, listItemCategoryNotes), this.fontSmallBold, point);

                point = PrintLine(e, string.Empty, this.fontSmall, point);
            }

            // Canceled means IsCanceled and Changed whether the item is new or not, so an item
            // added and canceled in the same order appears here and not under (NOVO).
            var canceledItems = listItems.Where(x => x.IsCanceled && x.Changed);

            if (canceledItems.Count() > 0)
            {
                point = PrintLine(e, string.Empty, this.fontSmall, point);
                point = PrintLine(e, "(CANCELADO)", this.fontMediumBold, point);
            }

            foreach (var item in canceledItems)
            {
                point = PrintLine(e, ((string.Format("{0:0.000}", item.ItemAmount)).Replace(".", ",")).PadRight(7) + (item.ItemName.Length > 24 ? PrintLongItemNames(item.ItemName.ToUpper()) : item.ItemName.ToUpper()), this.fontMediumBold, point);

                var notes = string.Empty;

                if (!string.IsNullOrEmpty(item.ItemNotes))
                    notes += item.ItemNotes;

                if (!string.IsNullOrEmpty(item.ItemObservation))
                {
                    if (!string.IsNullOrEmpty(notes))
                        notes += ",";
                    notes += item.ItemObservation;
                }

                if (!string.IsNullOrEmpty(notes))
                    point = PrintLine(e, GetItemNotesText(notes, listItemCategoryNotes), this.fontSmallBold, point);

                point = PrintLine(e, string.Empty, this.fontSmall, point);
            }

            point = PrintLine(e, "----------------------", this.fontBigger, point);
            // The attendant is read from the item with the latest Date, which need not be the last
            // list item shortened above.
            var consumptionItem = listItems.OrderBy(x => x.Date).LastOrDefault();
            if (consumptionItem != null)
            point = PrintLine(e, string.Format("ATENDENTE : {0}", consumptionItem.AttendantUserName), this.fontSmallBold, point);
            // A null ClientQuantity prints as an empty value.
            point = PrintLine(e, string.Format("QTD DE PESSOA(S) : {0}", consumption.ClientQuantity), this.fontSmallBold, point);
            if(consumption.ClientAlias != null)
            {
            point = PrintLine(e, string.Format("IDENTIFICAÇÃO : {0}", consumption.ClientAlias), this.fontSmallBold, point);
            }
            
            point = PrintLine(e, "======================", this.fontBigger, point);

            point = PrintLine(e, appGlobalConfiguration.CREATED_BY.PadLeft(38), this.fontSmallBold, point);

            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);

            e.HasMorePages = false;
        }

        /// <summary>
        /// Obter nomes compridos quebrado em 2 ou mais linha
        /// </summary>
        /// <param name="itemName">Nome do item</param>
        /// <returns></returns>
        private string PrintLongItemNames(string itemName)
        {
            // Word-wraps the name on spaces so each line stays under 24 characters including the
            // separating space; every line starts with a space and lines are joined by CRLF, which
            // DrawString renders as separate lines and MeasureString counts in the height.
            string[] splitedName = itemName.Split(' ');
            string subItemName = "";
            string lineItemName = "";

            for (int i = 0; i < splitedName.Length; i++)
            {
                // A word joins the current line only while length + word + 1 stays under 24. For
                // "PIZZA GRANDE DE CALABRESA COM BORDA": "PIZZA GRANDE DE" reaches 15, CALABRESA
                // would make 25, so the line is flushed and "CALABRESA COM BORDA" follows; a
                // single word too long for a line is not split.
                if (lineItemName.Length + splitedName[i].Length + 1 < 24)
                    lineItemName += (lineItemName.Length == 0 ? "" : " ") + splitedName[i];
                else
                {
                    subItemName += " " + lineItemName + "\r\n";
                    lineItemName = splitedName[i];
                }

                // On the last word the current line is flushed without a trailing line break,
                // giving " PIZZA GRANDE DE\r\n CALABRESA COM BORDA" for the example above.
                if (i == splitedName.Length - 1)
                    subItemName += " " + lineItemName;
            }
            return subItemName;
        }

        /// <summary>
        /// Prints tickets on the default printer, one print job per unit of each item's Amount, so
        /// items with amounts 2 and 1 give three jobs; the try wraps every loop, so one failure
        /// stops all remaining tickets and is only logged.
        /// </summary>
        public void PrintItemTickets(List<OperationItem> itemList, string companyName,string columns)
        {
            try
            {
                // printDate is shared by every job's document name, while the tickets themselves
                // print the time at which each page is drawn.
                var printDate = DateTime.Now;

                // ListPrinters runs a new WMI query on each call; with no default printer the
                // method throws into its own catch and nothing prints.
                var printerInfo = ListPrinters().FirstOrDefault(x => x.IsDefault);

                if (printerInfo == null)
                    throw new InvalidOperationException(string.Format("Impressora padrão não encontrada!"));

                foreach (OperationItem item in itemList)
                {
                    for (int i = 0; i< item.Amount; i++) { 

                    PrintDocument pd = new PrintDocument();

                    pd.DocumentName = string.Format("CyraRel Tickects {0} Hora {1}h{2}m{3}s Imp {4}", string.Empty, printDate.Hour.ToString("00"), printDate.Minute.ToString("00"), printDate.Second.ToString("00"), printerInfo.Name);
                    pd.DefaultPageSettings.PrinterSettings.PrinterName = printerInfo.Name;
                    // Each foreach iteration has its own item variable, so every lambda prints the
                    // item of its own iteration.
                    pd.PrintPage += (sender, args) => PrintItemTickets_PrintPage(sender, args, companyName,item, printerInfo, printDate, columns);
                    pd.Print();

                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(string.Format("Erro na impressão dos tickets de item -- Erro: {0}",  ex.Message), ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Lays out one ticket: centered company name, item name in the largest font, price, a
        /// "PDV1 |" time stamp and a dashed line.
        /// </summary>
        private void PrintItemTickets_PrintPage(object sender, PrintPageEventArgs e, string companyName, OperationItem item, PrinterInfo printerInfo, DateTime printDate, string columns)
        {
            Point point = new Point();


            // These are characters per line for each font, used by GetCenteredText to compute left
            // padding; they shrink along with the fonts below.
            int maxLengthMediumBold = 32;
            int maxLengthSmallBold = 41;
            int maxLengthBigger = 23;
            string segmentacao = "-------------------------";
            
            // Any non-empty columns value switches to the smaller fonts and widths, its content is
            // not read otherwise; the new fonts are stored in the instance fields, so every later
            // page printed through this instance, of any kind, uses them too.
            if(!string.IsNullOrEmpty(columns))
            {
                this.fontBig = new Font("Courier New", 10, System.Drawing.FontStyle.Bold);
                this.fontBigger = new Font("Courier New", 11, System.Drawing.FontStyle.Bold);
                this.fontMedium = new Font("Courier New", 8);
                this.fontMediumBold = new Font("Courier New", 8, System.Drawing.FontStyle.Bold);
                this.fontSmall = new Font("Courier New", 6);
                this.fontSmallBold = new Font("Courier New", 6, System.Drawing.FontStyle.Bold);
                maxLengthBigger = 19;
                maxLengthMediumBold = 26;
                maxLengthSmallBold = 36;
                segmentacao = "---------------------";
            }

            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, GetCenteredText(companyName, maxLengthMediumBold), this.fontMediumBold, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, GetCenteredText(item.Name, maxLengthBigger), this.fontBigger, point);
            // A null SaleValue prints as zero; with # placeholders a value under 1 has no digit
            // before the decimal separator, and both separators follow the current culture.
            point = PrintLine(e, GetCenteredText(item.SaleValue.GetValueOrDefault().ToString("R$ #,##.00"),maxLengthMediumBold), this.fontMediumBold, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            // DateTime.Now is read per page rather than printDate, so tickets from one call can
            // show different seconds.
            point = PrintLine(e, GetCenteredText(string.Format("PDV1 | {0}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")), maxLengthSmallBold), this.fontSmallBold, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, segmentacao, this.fontBig, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
           

            e.HasMorePages = false;
        }

        private string CutPageCommand()
        {
            //Ascii:  27  29
            //Hexa:   1B  1D
            string Esc = System.Convert.ToString((char)27);
            string GS = System.Convert.ToString((char)29);
            return Esc + "@" + GS + "V" + (char)1;
        }

        private Image GetBarcodeImage(byte[] byteArrayIn)
        {
            using (MemoryStream ms = new MemoryStream(byteArrayIn))
            {
                return System.Drawing.Image.FromStream(ms);
            }
        }

        /// <summary>
        /// Centers by left padding only, e.g. "CAFE" in 23 characters gets (23 − 4) / 2 = 9 spaces;
        /// text at or over maxLength comes back upper-cased and unpadded, and a null input throws.
        /// </summary>
        private string GetCenteredText(string inputText, int maxLength)
        {
            if (inputText.Length >= maxLength)
                return inputText.ToUpper();

            int lenSpace = (maxLength - inputText.Length) / 2;
            if ((lenSpace * 2) + inputText.Length > maxLength)
                lenSpace--;

            return new string(' ', lenSpace) + inputText.ToUpper();
        }

        /// <summary>
        /// Prints a delivery or take-out slip on the printer configured under PrinterNumber, with
        /// the counter taken from the parameters; the lookup and error rules match PrintBarTab, and
        /// unlike PrintConsumptionItems the job is sent without checking for new or canceled items.
        /// </summary>
        public void PrintDeliveryConsumptionItem(DeliveryConsumption deliveryConsumption, ConsumptionPrintItem item, int currentPrinterNumber, int totalPrinterNumber)
        {
            try
            {
                if (!UtilsConfiguration.BarTabPrinterName.ContainsKey(item.PrinterNumber))
                    throw new InvalidOperationException(string.Format("Número de impressora inválido: {0}", item.PrinterNumber));

                string printerName = UtilsConfiguration.BarTabPrinterName[item.PrinterNumber];

                if (string.IsNullOrEmpty(printerName))
                    return;

                PrintDocument printDocument = new PrintDocument();

                printDocument.DocumentName = string.Format("CyraRel Comanda {0} Hora {1}h{2}m{3}s Imp {4}", item.BarTabNumber.ToString("0000"), item.OrderDate.Hour.ToString("00"), item.OrderDate.Minute.ToString("00"), item.OrderDate.Second.ToString("00"), item.PrinterNumber);
                printDocument.DefaultPageSettings.PrinterSettings.PrinterName = printerName.Split(',')[1];
                printDocument.PrintPage += new PrintPageEventHandler((sender, args) => PrintDeliveryConsumptionItem_PrintPage(sender, args, printerName.Split(',')[0], deliveryConsumption, item.ListItems, item.ListItemCategoryNotes, currentPrinterNumber, totalPrinterNumber));

                printDocument.Print();
            }
            catch (Exception ex)
            {
                Log.WriteError(string.Format("Erro na impressão do pedido da comanda {0}, na impressora número: {1} -- Erro: {2}", item.BarTabNumber, item.PrinterNumber, ex.Message), ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Lays out the delivery slip: printer label and counter, print time, an order banner,
        /// client details, the new, altered and canceled sections, and the attendant.
        /// </summary>
        private void PrintDeliveryConsumptionItem_PrintPage(object sender, PrintPageEventArgs e, string printerDisplayName, DeliveryConsumption deliveryConsumption, List<ConsumptionItem> listItems, List<ItemCategoryNote> listItemCategoryNotes, int currentPrinterNumber, int totalPrinterNumber)
        {
            Point point = new Point();

            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, "==========================", this.fontBig, point);
            // The counter is padded to 20 characters whatever the label length, so unlike the
            // bar-tab slip the header width varies with the label.
            point = PrintLine(e, printerDisplayName.ToUpper() + string.Format("{0}/{1}", currentPrinterNumber, totalPrinterNumber).PadLeft(20), this.fontMediumBold, point);
            point = PrintLine(e, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), this.fontSmallBold, point);
            point = PrintLine(e, "----------------------", this.fontBigger, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            // The banner is centered in 32 characters by equal padding on each side; "--- PEDIDO
            // BALCÃO 007 ---" is 25 characters, so (32 − 25) / 2 = 3 spaces go on each side and
            // the odd remainder is dropped, and a banner over 32 characters gets no padding.
            var description = $@"--- {(deliveryConsumption.IsTakeOut ? "PEDIDO BALCÃO" : "PEDIDO DE ENTREGA")} {deliveryConsumption.Sequence:000} ---";
            int blankLines = (32 - description.Length) / 2;
            StringBuilder builder = new StringBuilder();
            for (int c = 0; c < blankLines; c++)
                builder.Append(" ");
            builder.Append(description);
            for (int c = 0; c < blankLines; c++)
                builder.Append(" ");
            point = PrintLine(e, builder.ToString(), this.fontMediumBold, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            // The name line needs both client and name; phone, date and time print
            // unconditionally.
            if (deliveryConsumption.Client != null && deliveryConsumption.Client.Name != null)
                point = PrintLine(e, string.Format("NOME : {0}", deliveryConsumption.Client.Name.ToUpper()), this.fontMediumBold, point);
            point = PrintLine(e, string.Format("TEL. : {0}", deliveryConsumption.Phone), this.fontMediumBold, point);
            point = PrintLine(e, string.Format("DATA : {0}", deliveryConsumption.Date.ToString("dd/MM/yyyy")), this.fontMediumBold, point);
            point = PrintLine(e, string.Format("HORA : {0}", deliveryConsumption.Date.ToString("HH:mm")), this.fontMediumBold, point);
            // The address prints only when Number is present, and then Address and Quarter must be
            // non-null; with complement "Fundos" it reads "RUA A, 10 - FUNDOS - CENTRO", and
            // without one "RUA A, 10  - CENTRO".
            if (deliveryConsumption.Client != null && deliveryConsumption.Client.Address != null && deliveryConsumption.Client.Address.Number != null)
                point = PrintLine(e, string.Format("END. : {0}", "" + $@"{deliveryConsumption.Client.Address.Address.ToUpper()}, {deliveryConsumption.Client.Address.Number.ToUpper()} {(string.IsNullOrEmpty(deliveryConsumption.Client.Address.Complement) ? string.Empty : $@"- {deliveryConsumption.Client.Address.Complement.ToUpper()}")} - {deliveryConsumption.Client.Address.Quarter.ToUpper()}"), this.fontMediumBold, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, "----------------------", this.fontBigger, point);
            point = PrintLine(e, "QTD".PadRight(8) + "PRODUTO", this.fontMediumBold, point);
            point = PrintLine(e, "----------------------", this.fontBigger, point);

            // Status 5 empties the new and altered sections and puts every item under canceled;
            // new items here are not merged as on the bar-tab slip.
            var items = listItems.Where(x => x.IsNew && !x.IsCanceled && deliveryConsumption.Status != 5);

            if (items.Count() > 0)
                point = PrintLine(e, "(NOVO)", this.fontMediumBold, point);

            foreach (var item in items)
            {
                point = PrintLine(e, ((string.Format("{0:0.000}", item.ItemAmount)).Replace(".", ",")).PadRight(7) + (item.ItemName.Length > 24 ? PrintLongItemNames(item.ItemName.ToUpper()) : item.ItemName.ToUpper()), this.fontMediumBold, point);

                var notes = string.Empty;

                if (!string.IsNullOrEmpty(item.ItemNotes))
                    notes += item.ItemNotes;

                if (!string.IsNullOrEmpty(item.ItemObservation))
                {
                    if (!string.IsNullOrEmpty(notes))
                        notes += ",";
                    notes += item.ItemObservation;
                }

                if (!string.IsNullOrEmpty(notes))
                    point = PrintLine(e, GetItemNotesText(notes, listItemCategoryNotes), this.fontSmallBold, point);

                if (item.ChildrenConsumptionItems != null)
                {
                    foreach (var childItem in item.ChildrenConsumptionItems)
                    {
                        // Child names come from childItem.Item.Name rather than ItemName, so each
                        // child's Item must be non-null.
                        point = PrintLine(e, ((string.Format("{0:0.000}", childItem.ItemAmount)).Replace(".", ",")).PadRight(7) + (childItem.Item.Name.Length > 24 ? PrintLongItemNames(childItem.Item.Name.ToUpper()) : childItem.Item.Name.ToUpper()), this.fontSmallBold, point);

                        var childItemNotes = string.Empty;

                        if (!string.IsNullOrEmpty(childItem.ItemNotes))
                            childItemNotes += childItem.ItemNotes;

                        if (!string.IsNullOrEmpty(childItem.ItemObservation))
                        {
                            if (!string.IsNullOrEmpty(childItemNotes))
                                childItemNotes += ",";
                            childItemNotes += childItem.ItemObservation;
                        }

                        if (!string.IsNullOrEmpty(childItemNotes))
                            point = PrintLine(e, GetItemNotesText(childItemNotes, listItemCategoryNotes), this.fontSmallBold, point);

                        point = PrintLine(e, string.Empty, this.fontSmall, point);
                    }
                }

                point = PrintLine(e, string.Empty, this.fontSmall, point);
            }

            var alteredItems = listItems.Where(x => x.IsNew == false && x.IsCanceled == false && x.Changed && deliveryConsumption.Status != 5);

            if (alteredItems.Count() > 0)
            {
                point = PrintLine(e, string.Empty, this.fontSmall, point);
                point = PrintLine(e, "(ALTERADO)", this.fontMediumBold, point);
            }

            foreach (var item in alteredItems)
            {
                point = PrintLine(e, ((string.Format("{0:0.000}", item.ItemAmount)).Replace(".", ",")).PadRight(7) + (item.ItemName.Length > 24 ? PrintLongItemNames(item.ItemName.ToUpper()) : item.ItemName.ToUpper()), this.fontMediumBold, point);

                var notes = string.Empty;

                if (!string.IsNullOrEmpty(item.ItemNotes))
                    notes += item.ItemNotes;

                if (!string.IsNullOrEmpty(item.ItemObservation))
                {
                    if (!string.IsNullOrEmpty(notes))
                        notes += ",";
                    notes += item.ItemObservation;
                }

                if (!string.IsNullOrEmpty(notes))
                    point = PrintLine(e, GetItemNotesText(notes, listItemCategoryNotes), this.fontSmallBold, point);

                point = PrintLine(e, string.Empty, this.fontSmall, point);
            }

            // With Status 5 every item is listed here regardless of its own flags.
            var canceledItems = listItems.Where(x => (x.IsCanceled && x.Changed) || deliveryConsumption.Status == 5);

            if (canceledItems.Count() > 0)
            {
                point = PrintLine(e, string.Empty, this.fontSmall, point);
                point = PrintLine(e, "(CANCELADO)", this.fontMediumBold, point);
            }

            foreach (var item in canceledItems)
            {
                point = PrintLine(e, ((string.Format("{0:0.000}", item.ItemAmount)).Replace(".", ",")).PadRight(7) + (item.ItemName.Length > 24 ? PrintLongItemNames(item.ItemName.ToUpper()) : item.ItemName.ToUpper()), this.fontMediumBold, point);

                var notes = string.Empty;

                if (!string.IsNullOrEmpty(item.ItemNotes))
                    notes += item.ItemNotes;

                if (!string.IsNullOrEmpty(item.ItemObservation))
                {
                    if (!string.IsNullOrEmpty(notes))
                        notes += ",";
                    notes += item.ItemObservation;
                }

                if (!string.IsNullOrEmpty(notes))
                    point = PrintLine(e, GetItemNotesText(notes, listItemCategoryNotes), this.fontSmallBold, point);

                point = PrintLine(e, string.Empty, this.fontSmall, point);
            }

            point = PrintLine(e, "----------------------", this.fontBigger, point);
            // Attendant and its Name must be non-null, or the job fails and is logged.
            point = PrintLine(e, string.Format("ATENDENTE : {0}", deliveryConsumption.Attendant.Name.ToUpper()), this.fontSmallBold, point);
            point = PrintLine(e, "==========================", this.fontBig, point);

            point = PrintLine(e, appGlobalConfiguration.CREATED_BY.PadLeft(38), this.fontSmallBold, point);

            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);
            point = PrintLine(e, string.Empty, this.fontSmall, point);

            e.HasMorePages = false;
        }

        /// <summary>
        /// Prints the given text as one block in the bigger font on the default printer; failures,
        /// including a missing default printer, are logged.
        /// </summary>
        public void Print(string printerNumbers, string content)
        {
            try
            {
                var printDateLocal = DateTime.Now;

                var printerInfo = ListPrinters().FirstOrDefault(x => x.IsDefault);

                if (printerInfo == null)
                    throw new InvalidOperationException(string.Format("Impressora padrão não encontrada!"));

                PrintDocument pd = new PrintDocument();

                pd.DocumentName = string.Format("CyraRel Print {0} Hora {1}h{2}m{3}s Imp {4}", string.Empty, printDateLocal.Hour.ToString("00"), printDateLocal.Minute.ToString("00"), printDateLocal.Second.ToString("00"), printerInfo.Name);
                pd.DefaultPageSettings.PrinterSettings.PrinterName = printerInfo.Name;
                pd.PrintPage += (sender, args) => Print_PrintPage(sender, args, content);
                pd.Print();
            }
            catch (Exception ex)
            {
                Log.WriteError(string.Format("Erro na impressão dos tickets de item -- Erro: {0}", ex.Message), ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        private void Print_PrintPage(object sender, PrintPageEventArgs e, string content)
        {
            // Long content is wrapped by PrintLine, but text running past the bottom of the page
            // is not carried to a second page because HasMorePages is set to false.
            Point point = new Point(0, 0);
            point = PrintLine(e, content, this.fontBigger, point);
            e.HasMorePages = false;
        }

        /// <summary>
        /// Obter as notas formatadas
        /// </summary>
        /// <param name="notesIds">Os id's das notas separados por vírgula (ex: "6,2,9,8,1).</param>
        /// <param name="listItemCategoryNotes">Lista completa de ItemCategoryNotes com os nomes finais.</param>
        /// <returns>Notas formatadas para impressão.</returns>
        private string GetItemNotesText(string notesIds, List<ItemCategoryNote> listItemCategoryNotes)
        {
            // Each comma-separated token becomes a bullet line starting "     - ", bullets are
            // joined by CRLF, and the whole result is upper-cased; for "6,sem cebola" with note 6
            // named "Bem passado" the result is "     - BEM PASSADO\r\n     - SEM CEBOLA".
            string[] itemNotesId = notesIds.Split(',');

            string notesName = "     - ";

            for (int itemNotesIndex = 0; itemNotesIndex < itemNotesId.Length; itemNotesIndex++)
            {
                // The token is trimmed before parsing so "6, 2" finds both notes; an ID that
                // parses to 0 skips the lookup, and a token with no matching note prints as
                // written, without the trim.
                int noteID = Parser.ToInt32(itemNotesId[itemNotesIndex].Trim());
                ItemCategoryNote getnote = null;

                if (noteID != 0)
                    getnote = listItemCategoryNotes.FirstOrDefault(a => a.ID == noteID);

                if (itemNotesIndex > 0)
                    notesName += "\r\n     - ";

                notesName += string.Format("{0}", getnote != null ? getnote.Name : itemNotesId[itemNotesIndex]);
            }

            return notesName.ToUpper();
        }

        /// <summary>
        /// Shorthand overloads that fill in a black brush, the default margin and either the shared
        /// or the given StringFormat.
        /// </summary>
        private Point PrintLine(PrintPageEventArgs e, string text, Font font, Point point)
        {
            return PrintLine(e, text, font, point, Brushes.Black, this.defaultMargin, this.stringFormat);
        }

        private Point PrintLine(PrintPageEventArgs e, string text, Font font, Point point, StringFormat stringFormat)
        {
            return PrintLine(e, text, font, point, Brushes.Black, this.defaultMargin, stringFormat);
        }

        /// <summary>
        /// Draws the text at point, wrapping it to the printable width, and returns the point moved
        /// down by the height drawn, so callers must keep the returned point. Empty or null text
        /// draws a line break and advances one font height, which is how blank lines are made.
        /// </summary>
        private Point PrintLine(PrintPageEventArgs e, string text, Font font, Point point, Brush brush, Margins margins, StringFormat format)
        {
            if (string.IsNullOrEmpty(text))
            {
                e.Graphics.DrawString("\r\n", font, brush, point.X, point.Y, format);
                point.Y += (int)font.GetHeight(e.Graphics);

                return point;
            }

            int width = (int)e.PageSettings.PrintableArea.Width;
            // Mono's System.Drawing.Printing leaves PrintableArea empty; the page width stands in for it there.
            if (width == 0)
                width = e.PageBounds.Width;


            int beginIndex = 0;
            int endIndex = text.Length;
            // Text measured narrower than the printable width is drawn in one call and the point
            // moves down by its measured height.
            SizeF sizeF = e.Graphics.MeasureString(text, font);
            string subString = string.Empty;

            //Caso a string caiba no limite horizontal
            if (sizeF.Width < width)
            {
                //Desenha a linha
                e.Graphics.DrawString(text, font, brush, point.X, point.Y, format);
                point.Y += (int)sizeF.Height;

                return point;
            }

            //Reduz o tamanho da string para que caiba no limite horizontal
            while (endIndex > 1)
            {
                subString = text.Substring(beginIndex, endIndex);
                sizeF = e.Graphics.MeasureString(subString, font);

                if (sizeF.Width < width)
                    break;

                //Diminui 5 caracteres
                endIndex -= 5;
            }


            //Desenha a linha
            e.Graphics.DrawString(subString, font, brush, point.X, point.Y, format);
            point.Y += (int)sizeF.Height;

            //Caso precise pular mais de uma linha devido as limitações do tamanho, realiza o processo até acabar o texto
            while (beginIndex + endIndex < text.Length)
            {
                beginIndex += subString.Length;
                endIndex = text.Length - beginIndex;

                while (endIndex > 0)
                {
                    subString = text.Substring(beginIndex, endIndex);
                    sizeF = e.Graphics.MeasureString(subString, font);

                    if (sizeF.Width < width)
                        break;

                    //Diminui 5 caracteres
                    endIndex -= 5;
                }


                //Desenha a linha
                e.Graphics.DrawString(subString, font, brush, point.X, point.Y, format);
                point.Y += (int)sizeF.Height;

            }

            return point;
        }
    }
}
