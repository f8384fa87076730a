/*
 * Exposes bank lookups to the business layer by handing each call to a fresh BankDataAccess built
 * from the stored install attributes and logger. It holds no other state and adds no logic, so
 * listing, fetching by ID and fetching by bank number return exactly what the data layer gives.
 */
using System.Collections.Generic;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;

namespace RalsaZo.Business.Financial
{
    public class BankBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BankBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Bank> List(bool hasOpenfinance = false)
        {
            return new DataAccess.Financial.BankDataAccess(this.installAttributes, logger).List(hasOpenfinance);
        }

        public Bank Get(int bankID)
        {
            return new DataAccess.Financial.BankDataAccess(this.installAttributes, logger).Get(bankID);
        }
        public Bank GetByBankNumber(int BankNumber)
        {
            return new DataAccess.Financial.BankDataAccess(this.installAttributes, logger).GetByBankNumber(BankNumber);
        }
    }
}
