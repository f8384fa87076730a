/*
 * Inserts e-mail log records and reads one back, either by date range and subscriber type or by
 * id. Each operation goes through an EmailLogDataAccess built with the install's attributes and
 * logger. Insert logs any data access failure, then throws a new generic exception.
 */
using RalsaZo.DataAccess.General;
using RalsaZo.Models.EmailSubscriber;
using RalsaZo.Erp.Interfaces.Logging;
using System;
using RalsaZo.Models.Common;
using System.Reflection;


namespace RalsaZo.Business.General
{
    public class EmailLogBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly EmailLogDataAccess emailLogDataAccess;

        /// <summary>
        /// Construtor da Classe
        /// </summary>
        /// <param name="installAttributes"></param>
        /// <param name="logger"></param>
        public EmailLogBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.emailLogDataAccess = new EmailLogDataAccess(this.installAttributes, this.logger);
        }

        /// <summary>
        /// Criar a Log
        /// </summary>
        /// <param name="emailLog"></param>
        /// <returns></returns>
        public int Insert(EmailLog emailLog)
        {
            EmailLogDataAccess emailDataAccess;
            int id;

            // Any failure is logged with the record's InstallID and replaced by a new Exception
            // with a fixed message. The original exception is kept only in the log.
            try
            {
                emailDataAccess = new EmailLogDataAccess(this.installAttributes, this.logger);

                id = emailDataAccess.Insert(emailLog);

                return id;
            }
            catch (Exception e)
            {
                this.logger.WriteError(e, "EmailLog -- Insert -- Erro ao inserir Log", emailLog.InstallID.ToString(), MethodBase.GetCurrentMethod());
                throw new Exception("Erro ao inserir Log");
            }


        }
        /// <summary>
        /// Busca o Log captado pelo <see cref="EmailLogDataAccess"/>
        /// </summary>
        /// <param name="dateStart"></param>
        /// <param name="dateEnd"></param>
        /// <param name="emailTypeID"></param>
        /// <returns></returns>
        public EmailLog EmailLogGet (DateTime dateStart, DateTime dateEnd, EmailSubscriberType emailTypeID)
        {
            // Builds a new data access object for each call and returns whatever its Get finds for
            // the date range and subscriber type.
            return new EmailLogDataAccess(this.installAttributes, this.logger).Get(dateStart, dateEnd, emailTypeID);
        }
        /// <summary>
        /// Busca o Log captado pelo <see cref="EmailLogDataAccess"/>
        /// </summary>
        /// <param name="emailLogID"></param>
        /// <returns></returns>
        public EmailLog EmailLogGetByID (int emailLogID)
        {
            // Looks the log up by its id through a new data access object.
            return new EmailLogDataAccess(this.installAttributes, this.logger).GetByID(emailLogID);
        }
    }
}
