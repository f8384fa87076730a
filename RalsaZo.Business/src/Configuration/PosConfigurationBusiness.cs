/*
 * Reads and writes point-of-sale terminal configuration and a single flag that selects the new POS
 * version, with each call forwarding to a freshly created PosConfigurationDataAccess. The Pos
 * alias inside the namespace makes Pos name the model class rather than the RalsaZo.Models.Pos
 * namespace. Save picks insert or update from the ID, and the other methods pass their arguments
 * through unchanged.
 */
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using System.Collections.Generic;

namespace RalsaZo.Business.Configuration
{
    using Pos = RalsaZo.Models.Pos.Pos;

    public class PosConfigurationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PosConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Lists
        /// <summary>
        /// A null posID is passed through unchanged, and the data layer decides what an absent ID
        /// selects.
        /// </summary>
        public List<Pos> List(int? posID = null)
        {
            PosConfigurationDataAccess posConfigurationDataAccess = new PosConfigurationDataAccess(this.installAttributes, this.logger);
            List<Pos> listPos = posConfigurationDataAccess.List(posID);
            return listPos;
        }
        #endregion

        #region Save
        public Pos Save(Pos pos)
        {
            PosConfigurationDataAccess posConfigurationDataAccess = new PosConfigurationDataAccess(this.installAttributes, this.logger);

            // PosID 0 marks a terminal that is not yet stored; every other value, negatives
            // included, goes to Update, and the returned object replaces the argument.
            if (pos.PosID == 0)
            {
                pos = posConfigurationDataAccess.Insert(pos);
            }
            else
            {
                pos = posConfigurationDataAccess.Update(pos);
            }

            return pos;
        }
        #endregion

        #region Deactivate
        public void Deactivate(int posID, string keyControl)
        {
            PosConfigurationDataAccess posConfigurationDataAccess = new PosConfigurationDataAccess(this.installAttributes, logger);
            posConfigurationDataAccess.Deactivate(posID, keyControl);
        }
        #endregion

        #region UsePosNewVersionSave
        /// <summary>
        /// UsePosNewVersionSave and UsePosNewVersionGet are the write and read halves of the same
        /// setting, and nothing is cached here, so a Get right after a Save reads the value back
        /// from the data layer.
        /// </summary>
        public void UsePosNewVersionSave(bool usePosNewVersion)
        {
            PosConfigurationDataAccess posConfigurationDataAccess = new PosConfigurationDataAccess(installAttributes, logger);
            posConfigurationDataAccess.UsePosNewVersionSave(usePosNewVersion);
        }
        #endregion

        #region UsePosNewVersionGet
        public bool UsePosNewVersionGet()
        {
            PosConfigurationDataAccess posConfigurationDataAccess = new PosConfigurationDataAccess(installAttributes, logger);
            return posConfigurationDataAccess.UsePosNewVersionGet();
        }
        #endregion
    }
}
