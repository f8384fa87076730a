/*
 * Pairs an install ID with a UseFeature value and a test case number.
 */
using RalsaZo.Models.General;

namespace RalsaZo.Models.Common
{
    public class CanaryTestTarget
    {
        public int InstallID { get; set; }
        public UseFeature FeatureID { get; set; }
        public int TestCaseID { get; set; }
    }
}
