/*
 * Passes POS button group calls straight through: each method builds a fresh
 * PosButtonGroupDataAccess from the stored install attributes and logger and forwards the call, so
 * ordering and validation rest with the data layer. Nothing is kept between calls apart from those
 * two constructor values.
 */
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using System.Collections.Generic;

namespace RalsaZo.Business.Configuration
{
    public class PosButtonGroupBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PosButtonGroupBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Lists
        public List<PosButtonGroup> List()
        {
            PosButtonGroupDataAccess posButtonGroupDataAccess = new PosButtonGroupDataAccess(this.installAttributes, this.logger);
            List<PosButtonGroup> listPosButtonGroup = posButtonGroupDataAccess.List();
            return listPosButtonGroup;
        }

        public List<PosButtonGroup> SimpleList()
        {
            PosButtonGroupDataAccess posButtonGroupDataAccess = new PosButtonGroupDataAccess(this.installAttributes, this.logger);
            List<PosButtonGroup> listPosButtonGroup = posButtonGroupDataAccess.SimpleList();
            return listPosButtonGroup;
        }
        #endregion

        #region 
        /// <summary>
        /// The whole list is handed over in one call and nothing is returned, so callers see the
        /// stored result only by reading it back through List or SimpleList.
        /// </summary>
        public void Save(List<PosButtonGroup> posButtonGroups)
        {
            PosButtonGroupDataAccess posGroupDataAccess = new PosButtonGroupDataAccess(this.installAttributes, this.logger);
            posGroupDataAccess.Save(posButtonGroups);
        }

        /// <summary>
        /// Returns the object the data layer gives back, which replaces the argument rather than
        /// updating it in place.
        /// </summary>
        public PosButtonGroup Insert(PosButtonGroup posButtonGroup)
        {
            PosButtonGroupDataAccess posGroupDataAccess = new PosButtonGroupDataAccess(this.installAttributes, this.logger);
            posButtonGroup = posGroupDataAccess.Insert(posButtonGroup);

            return posButtonGroup;
        }
        #endregion
    }
}
