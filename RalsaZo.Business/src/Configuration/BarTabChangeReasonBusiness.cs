/*
 * Manages bar-tab change reasons: get, list, save and delete pass straight to a data-access object
 * created for each call. GetRecordDependency gathers the records that refer to a reason, so a
 * caller can decide whether deleting it is allowed. The only logic of its own is choosing insert
 * or update by ID and turning a dependency list into a flag and a message.
 */
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.Business.Configuration
{
    public class BarTabChangeReasonBusiness
    {
        #region Constructors

        public BarTabChangeReasonBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Methods

        public BarTabChangeReason Get(int BarTabChangeReasonID)
        {
            var dataAccess = new BarTabChangeReasonDataAccess(installAttributes, logger);
            return dataAccess.Get(BarTabChangeReasonID);
        }

        public List<BarTabChangeReason> List()
        {
            var dataAccess = new BarTabChangeReasonDataAccess(installAttributes, logger);
            return dataAccess.List();
        }

        public BarTabChangeReason Save(BarTabChangeReason BarTabChangeReason)
        {
            // An ID of 0 inserts, otherwise updates. The same instance is returned.
            if (BarTabChangeReason.BarTabChangeReasonID == 0)
            {
                BarTabChangeReasonDataAccess dataAccess = new BarTabChangeReasonDataAccess(installAttributes, logger);
                // The result of Insert is not kept, so the caller sees an assigned ID only if
                // Insert sets it on this same instance.
                dataAccess.Insert(BarTabChangeReason);
            }
            else
            {
                new BarTabChangeReasonDataAccess(installAttributes, logger).Update(BarTabChangeReason);
            }

            return BarTabChangeReason;
        }

        /// <summary>
        /// No dependency check happens here. Callers should check GetRecordDependency first.
        /// </summary>
        public void Delete(int BarTabChangeReasonID)
        {
            new BarTabChangeReasonDataAccess(installAttributes, logger).Delete(BarTabChangeReasonID);
        }

        /// <summary>
        /// HasDependencies stays false and Message stays unset when the list is empty. Otherwise
        /// the message is built from the list with 20 passed as the cap.
        /// </summary>
        public RecordDependency GetRecordDependency(int BarTabChangeReasonID)
        {
            var result = new RecordDependency();

            var dataAccess = new BarTabChangeReasonDataAccess(installAttributes, logger);
            List<RecordDependencyItem> list = dataAccess.ListDependencies(BarTabChangeReasonID);
            // The list is attached even when it is empty. A null list from data access would make
            // the Count check below throw.
            result.ListDependencies = list;
            if (list.Count > 0)
            {
                result.HasDependencies = true;
                result.Message = Database.GetRecordDependencyMessage(list, 20);
            }

            return result;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Both fields are set once in the constructor and handed to every data-access object this
        /// class creates.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        #endregion
    }
}
