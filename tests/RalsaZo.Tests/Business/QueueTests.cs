using System.Text.RegularExpressions;
using RalsaZo.Business.Queue;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class QueueTests
    {
        [Fact]
        public void NewQueueIdCarriesTimeAndInstallAndIsUnique()
        {
            var queue = new BackgroundQueueBusiness(null, null, default, null, true);

            string first = queue.GetNewQueueID(42);

            Assert.Matches(new Regex(@"^\d{8}_\d{6}_42_[0-9a-f]{32}$"), first);
            Assert.NotEqual(first, queue.GetNewQueueID(42));
        }
    }
}
