/*
 * Inserts and reads email send logs through stored procedures. Insert takes the install ID from
 * the EmailLog it is given. Get and GetByID scope their reads to the injected
 * InstallAttributes.ClientId, so a row written for another install is not returned by them.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.EmailSubscriber;
using RalsaZo.Utils;
using System;
using System.Data;

namespace RalsaZo.DataAccess.General
{
    public class EmailLogDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EmailLogDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the int scalar produced by EmailLogInsert. No command type is passed, unlike the
        /// two reads below.
        /// </summary>
        public int Insert(EmailLog emailLog)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("EmailTypeID", emailLog.EmailTypeID);
            p.Add("StartDate", emailLog.StartDate);
            p.Add("EndDate", emailLog.EndDate);
            // Unlike the reads, InstallID here is whatever the caller set on emailLog.
            p.Add("InstallID", emailLog.InstallID);
            p.Add("SendDate", emailLog.SendDate);
            p.Add("EmailTo", emailLog.EmailTo);
            p.Add("Success", emailLog.Success);
            p.Add("Message", emailLog.Message);
            p.Add("Log", emailLog.Log);

            return Database.ExecuteScalar<int>("EmailLogInsert", p, this.logger);
        }

        /// <summary>
        /// Looks up a log for this install by email type and date range and returns the first row
        /// the helper yields.
        /// </summary>
        public EmailLog Get(DateTime dateStart, DateTime dateEnd, EmailSubscriberType emailTypeID)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("InstallID", installAttributes.ClientId);
            // The enum is sent as its underlying int value.
            p.Add("EmailTypeID", (int)emailTypeID);
            p.Add("StartDate", dateStart);
            p.Add("EndDate", dateEnd);

            return Database.QueryFirstOrDefault<EmailLog>("EmailLogGet", p, this.logger, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Filters by install as well as by ID, so an ID from another install does not match.
        /// </summary>
        public EmailLog GetByID(int emailLogID)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("InstallID", installAttributes.ClientId);
            p.Add("emailLogID", emailLogID);

            return Database.QueryFirstOrDefault<EmailLog>("EmailLogGetByID", p, this.logger, CommandType.StoredProcedure);
        }
    }
}
