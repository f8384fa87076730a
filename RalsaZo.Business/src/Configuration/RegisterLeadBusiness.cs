/*
 * Reads a register lead by token through RegisterLeadDataAccess, creating a new data access object
 * on each call from the install attributes and logger given to the constructor, with no checks of
 * its own.
 */
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General;
using RalsaZo.Models.Person;
using RestSharp;

namespace RalsaZo.Business.Configuration
{
    public class RegisterLeadBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public RegisterLeadBusiness( InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }        

        public RegisterLead GetRegisterLead(string token)
        {
            return new RegisterLeadDataAccess(installAttributes, logger).GetRegisterLead(token);
        }
    }
}
