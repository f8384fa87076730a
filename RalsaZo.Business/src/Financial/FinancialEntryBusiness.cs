/*
 * Persists financial entries and, after each save or delete, queues an SATIsInvalid operation
 * through AccumulatedIndexBusiness carrying the current time and the entry's date. The three save
 * methods share one flow: EntryID 0 means insert and any other value means update, and then the
 * queue message is sent. They differ only in what they set on the entry first and in the flag they
 * pass to the data layer. Because the queue call comes after the data call, an insert, update or
 * delete that throws sends no message.
 */
using System;
using System.Collections.Generic;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.AccumulatedIndex;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;

namespace RalsaZo.Business.Financial
{
    public class FinancialEntryBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialEntryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public FinancialEntry Get(int entryID)
        {
            var dataAccess = new FinancialEntryDataAccess(this.installAttributes, this.logger);
            return dataAccess.Get(entryID);
        }

        /// <summary>
        /// Returns the data layer's count for the account;
        /// FinancialReceivableAccountBusiness.Delete uses the same data-layer count and refuses to
        /// delete when it is nonzero.
        /// </summary>
        public int CheckEntryAccount(int accountID)
        {
            var dataAccess = new FinancialEntryDataAccess(this.installAttributes, this.logger);
            return dataAccess.CheckEntryAccount(accountID);
        }

        public FinancialEntry Save(FinancialEntry financialEntry)
        {
            // Any events sent by the caller are replaced with an empty list, and the insert or
            // update is called with true. SaveRevenue and SaveExpenditure instead keep the events
            // and pass false.
            financialEntry.EntryEvents = new List<FinancialEntryEvent>();

            FinancialEntry result;
            var dataAccess = new FinancialEntryDataAccess(this.installAttributes, this.logger);
            if (financialEntry.EntryID == 0)
            {
                result = dataAccess.EntryMultipleEventInsert(financialEntry, true);
            }
            else
            {
                result = dataAccess.EntryMultipleEventUpdate(financialEntry, true);
            }

            // The queue message pairs the save time with the entry's own date, so an entry dated
            // in the past still reports that date; the message text reads the date from
            // financialEntry, not from the saved result.
            var today = DateTime.Now;
            var entryDate = financialEntry.Date;
            var message = $"FinancialEntry.Save date={financialEntry.Date.ToString("dd/MM/yyyy")}";
            var aiBusiness = new AccumulatedIndexBusiness(installAttributes, logger);
            aiBusiness.SendToQueue(QueueOperationsEnum.SATIsInvalid, today, entryDate, message);

            return result;
        }

        public FinancialEntry SaveRevenue(FinancialEntry financialEntry)
        {
            // Forces the entry to be a credit whatever the caller set; SaveExpenditure forces it
            // to false.
            financialEntry.IsCredit = true;

            FinancialEntry result;
            var dataAccess = new FinancialEntryDataAccess(this.installAttributes, this.logger);
            if (financialEntry.EntryID == 0)
            {
                result = dataAccess.EntryMultipleEventInsert(financialEntry, false);
            }
            else
            {
                result = dataAccess.EntryMultipleEventUpdate(financialEntry, false);
            }

            var today = DateTime.Now;
            var entryDate = financialEntry.Date;
            var message = $"FinancialEntry.SaveRevenue date={financialEntry.Date.ToString("dd/MM/yyyy")}";
            var aiBusiness = new AccumulatedIndexBusiness(installAttributes, logger);
            aiBusiness.SendToQueue(QueueOperationsEnum.SATIsInvalid, today, entryDate, message);

            return result;
        }

        public FinancialEntry SaveExpenditure(FinancialEntry financialEntry)
        {
            financialEntry.IsCredit = false;

            FinancialEntry result;
            var dataAccess = new FinancialEntryDataAccess(this.installAttributes, this.logger);
            if (financialEntry.EntryID == 0)
            {
                result = dataAccess.EntryMultipleEventInsert(financialEntry, false);
            }
            else
            {
                result = dataAccess.EntryMultipleEventUpdate(financialEntry, false);
            }

            var today = DateTime.Now;
            var entryDate = financialEntry.Date;
            var message = $"FinancialEntry.SaveExpenditure date={financialEntry.Date.ToString("dd/MM/yyyy")}";
            var aiBusiness = new AccumulatedIndexBusiness(installAttributes, logger);
            aiBusiness.SendToQueue(QueueOperationsEnum.SATIsInvalid, today, entryDate, message);

            return result;
        }

        public void Delete(int entryID)
        {
            var dataAccess = new FinancialEntryDataAccess(this.installAttributes, this.logger);
            var deletedEntry = dataAccess.Get(entryID);
            dataAccess.Delete(entryID);

            var today = DateTime.Now;
            // The deleted entry's date is read before deletion; the current time is used only
            // when the entry could not be loaded.
            var entryDate = deletedEntry != null ? deletedEntry.Date : today;
            var message = $"FinancialEntry.SaveExpenditure date={today.Date.ToString("dd/MM/yyyy")}";
            var aiBusiness = new AccumulatedIndexBusiness(installAttributes, logger);
            // If the entry could not be loaded but Delete returned normally, the message is still
            // sent, with today as the date.
            aiBusiness.SendToQueue(QueueOperationsEnum.SATIsInvalid, today, entryDate, message);
        }
    }
}
