/*
 * Describes one conversion tracker: id, name, category, status, event and global script text, and
 * a default conversion value with a flag to always use it.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsConversionTracker
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public GoogleAdwordsConversionTrackerCategory Category { get; set; }
        public GoogleAdwordsConversionTrackerStatus Status { get; set; }
        public string EventScript { get; set; }
        public string GlobalScript { get; set; }
        /// <summary>
        /// DefaultConversionValue is a double, unlike the decimal money fields in the other types.
        /// </summary>
        public double DefaultConversionValue { get; set; }
        public bool AlwaysUseDefaultConversionValue { get; set; }
    }
}
