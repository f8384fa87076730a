/*
 * Answers business-day questions through stored procedures that hold the holiday logic.
 * getNthBusinessDay reads its date back as a scalar result. getIsBusinessDay reads its flag from
 * an output parameter. Neither call uses an install ID.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;
using System;
using System.Data;

namespace RalsaZo.DataAccess.Financial
{
    public class BankHolidaysDataAccess
    {
        private readonly ILogger logger;

        public BankHolidaysDataAccess(ILogger logger)
        {
            this.logger = logger;
        }

        public DateTime getNthBusinessDay(DateTime startDate, int numOfBusinessDay)
        {
            var param = new DynamicParameters();
            param.Add("StartDate", startDate);
            param.Add("NumBusinessDays", numOfBusinessDay);

            return Database.ExecuteScalar<DateTime>("BusinessDayByBankHolidays", param, logger);
        }

        public bool getIsBusinessDay(DateTime date)
        {
            var param = new DynamicParameters();
            param.Add("Date", date);
            // Declared as a Boolean output so the procedure can set it. Its value is only
            // available after Execute has run.
            param.Add("IsBusinessDay",direction:ParameterDirection.Output, dbType: DbType.Boolean);

            Database.Execute("IsBusinessDayByBankHolidays", param, logger, 180);

            // Reading before the Execute call above would not see the procedure's answer, so this
            // order must stay.
            return param.Get<bool>("IsBusinessDay");
        }
    }
}
