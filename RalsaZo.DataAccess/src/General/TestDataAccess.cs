/*
 * Runs one parameterless stored procedure through the shared Database helper as an availability
 * probe and discards the InstallSegment rows it returns.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.General
{
    public class TestDataAccess
    {
        private readonly ILogger logger;
        private readonly InstallAttributes installAttributes;

        public TestDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }


        public void TestWebApiAvailability()
        {
            // Passing null parameters means this call, unlike the other data access methods, is
            // not scoped to any install.
            Database.Query<InstallSegment>("TestWebApiAvailability", null, logger);
        }
    }
}
