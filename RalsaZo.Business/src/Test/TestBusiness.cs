/*
 * Runs health checks: a Web API availability call delegated to TestDataAccess, and a Redis round
 * trip that writes a timestamp and reads it back.
 */
using System;
using RalsaZo.DataAccess.General;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.Business.Test
{
    public class TestBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TestBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }


        public void TestWebApiAvailability()
        {
            new TestDataAccess(this.installAttributes, this.logger).TestWebApiAvailability();
        }

        public string TestRedis()
        {
            string cacheKey = $"RedisTest";
            // The value is the local time to the millisecond and the key is fixed, so concurrent
            // callers overwrite one another and the string returned is whatever the key holds when
            // it is read.
            string cacheValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

            RedisHelper.SetCacheString(logger, cacheKey, cacheValue, TimeSpan.FromMinutes(30));

            return RedisHelper.GetCacheString(this.logger, cacheKey);
        }
    }
}
