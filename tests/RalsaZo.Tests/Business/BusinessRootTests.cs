/*
 * Exercises business classes built on a fake install, reaching private helpers through reflection
 * to check how names and queue operations are mapped. SettingsLogger stands in for the logger and
 * carries only settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.Business;
using RalsaZo.Business.Report.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.AccumulatedIndex;
using RalsaZo.Models.Common;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class BusinessRootTests
    {
        /// <summary>
        /// Every write method does nothing; only AppSettings matters, since code such as
        /// RedisHelper.IsEnabled reads settings there before the config file. The B2c tests reuse
        /// this class.
        /// </summary>
        internal class SettingsLogger : ILogger
        {
            public string ApplicationName { get; set; }
            public IRequestInfo RequestInfo { get; set; }
            public Dictionary<string, string> ConnectionStrings { get; set; }
            public Dictionary<string, string> AppSettings { get; set; }
            public void WriteRequestLog(IRequestInfo requestInfo, string details = null) { }
            public void WriteRequestEndLog(IRequestInfo requestInfo, long? elapsedTime, int? httpStatusCode, string details = null) { }
            public void WriteMessage(string message, string details, MethodBase method, long? elapsedTime = null) { }
            public void WriteError(Exception exception, string message, string details, MethodBase method, long? elapsedTime = null) { }
            public void WriteEvent(string message, string details = null, MethodBase method = null, long? elapsedTime = null) { }
            public void WriteDbExecution(string message, string details, MethodBase method, long? elapsedTime = null) { }
            public void WriteBugReport(string message, string details) { }
            public void WriteCacheGet(string message, string details = null, MethodBase method = null, long? elapsedTime = null) { }
            public void WriteCacheSet(string message, string details = null, MethodBase method = null, long? elapsedTime = null) { }
        }

        [Fact]
        public void ContentSearchReadsItsWordListAndMapsAreaNames()
        {
            var business = new ContentSearchBusiness(InstallAttributes.CreateFake(7), null);

            var words = business.GetWordList().WordList;
            // Word holds a comma-separated keyword list, so each keyword is trimmed before
            // comparing; the entry holding "Produto" must point to the "item" URL.
            var product = words.First(w => w.Word.Split(',').Any(k => k.Trim() == "Produto"));
            Assert.Equal("item", product.Url);
            Assert.All(words, w => Assert.False(string.IsNullOrEmpty(w.PageName)));

            // GetContentSearchId is a private instance method; the assertions fix "Bills" to 5,
            // "Person" to 4 and "catalog" to 0.
            var id = typeof(ContentSearchBusiness).GetMethod("GetContentSearchId", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(5, id.Invoke(business, new object[] { "Bills" }));
            Assert.Equal(4, id.Invoke(business, new object[] { "Person" }));
            Assert.Equal(0, id.Invoke(business, new object[] { "catalog" }));
        }

        [Fact]
        public void BirthdayListByDefaultAsksForTheMonthsBirthdays()
        {
            // The logger carries only the Environment setting, set to Development; its other
            // members stay null.
            var logger = new SettingsLogger { AppSettings = new Dictionary<string, string> { { "Environment", "Development" } } };

            // No ERP database here: the call fails naming the stored procedure it ran
            var error = Assert.Throws<InvalidOperationException>(() => new ReportPersonBusiness(InstallAttributes.CreateFake(7), logger).ListReportPersonBirthday(3));
            // Only the procedure name is checked, not the argument 3 or the rest of the message.
            Assert.Contains("ReportPersonBirthdayList", error.Message);
        }

        [Fact]
        public void AccumulatedIndexTakesQueueSettingsFromTheLogger()
        {
            // QueueTestMode and one queue URL per operation are given only through the logger's
            // AppSettings.
            var logger = new SettingsLogger { AppSettings = new Dictionary<string, string> { { "QueueTestMode", "true" }, { "AccumulatedIndexSqsQueueUrlSaleOrder", "sqs/orders" }, { "AccumulatedIndexSqsQueueUrlFinancial", "sqs/financial" } } };

            Assert.True(AccumulatedIndexBusiness.IsQueueTestMode(logger));
            // GetCustomQueueUrl is private and static, so it is invoked with a null target;
            // SaleOrder and Financial each pick their own setting, while None yields an empty
            // string rather than null.
            var url = typeof(AccumulatedIndexBusiness).GetMethod("GetCustomQueueUrl", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal("sqs/orders", url.Invoke(null, new object[] { QueueOperationsEnum.SaleOrder, logger }));
            Assert.Equal("sqs/financial", url.Invoke(null, new object[] { QueueOperationsEnum.Financial, logger }));
            Assert.Equal(string.Empty, url.Invoke(null, new object[] { QueueOperationsEnum.None, logger }));
        }
    }
}
