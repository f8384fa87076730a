/*
 * Manages colors by creating a new ColorDataAccess for each call from the stored install
 * attributes and logger. List, Get and Delete return the data layer's result unchanged, or pass
 * the call straight through.
 */
namespace RalsaZo.Business.Catalog
{
    using RalsaZo.DataAccess.Catalog;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Catalog;
    using RalsaZo.Models.Common;
    using System.Collections.Generic;

    public class ColorBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ColorBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Color> List()
        {
            return new ColorDataAccess(this.installAttributes, this.logger).List();
        }

        public Color Get(int colorID)
        {
            return new ColorDataAccess(this.installAttributes, this.logger).Get(colorID);
        }

        /// <summary>
        /// A zero ColorID means insert and any other value means update. The same object the caller
        /// passed in is returned, without being reloaded from storage.
        /// </summary>
        public Color Save(Color color)
        {
            if (color.ColorID == 0)
            {
                new ColorDataAccess(this.installAttributes, this.logger).Insert(color);
            }
            else
            {
                new ColorDataAccess(this.installAttributes, this.logger).Update(color);
            }

            return color;
        }

        public void Delete(int colorID)
        {
            new ColorDataAccess(this.installAttributes, this.logger).Delete(colorID);
        }
    }
}
