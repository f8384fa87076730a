/*
 * Handles the accountant e-mail settings by passing each request to a new ArquivoMaisDataAccess
 * built from the stored install attributes and logger. Nothing is kept between calls beyond those
 * two references.
 */
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using System.Collections.Generic;




namespace RalsaZo.Business.Fiscal
{
    public class ArquivoMaisBusiness
    {
        private readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        public ArquivoMaisBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public bool AccountantMailIsActive() {

            return new ArquivoMaisDataAccess(installAttributes, logger).GetAccountantMailIsActive();
        }

        public List<string> ListAccountantMail()
        {
            return new ArquivoMaisDataAccess(installAttributes, logger).ListAccountantMail();
        }

        public void ActiveAccountantMail()
        {
            new ArquivoMaisDataAccess(installAttributes, logger).ActiveAccountantMail();
        }

        public void DisableAccountantMail()
        {
            new ArquivoMaisDataAccess(installAttributes, logger).DisableAccountantMail();
        }

        /// <summary>
        /// Returns the string the data access layer gives back for this mail and attribute type,
        /// unchanged. Neither argument is checked here.
        /// </summary>
        public string SaveAccountantMail(string mail, int attributeType)
        {
            return new ArquivoMaisDataAccess(installAttributes, logger).SaveAccountantMail(mail,attributeType);
        }
    }
}
