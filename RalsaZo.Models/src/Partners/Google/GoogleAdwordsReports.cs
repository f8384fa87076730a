/*
 * Parses an XML report into typed objects: a report root holding a date-range element and a table
 * of rows, with each row carrying its columns as XML attributes. The DeserializeObject string
 * extension runs the parse through XmlSerializer and turns both empty input and any parse failure
 * into a freshly constructed object, so callers get no exception and cannot tell a bad document
 * from an empty one. Numeric columns are typed as long, int or decimal and most others kept as raw
 * strings, and these types decide which values the whole parse accepts.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalsaZo.Models.Partners.Google
{
    [IgnoreAngularGenerator]
    public static class GoogleAdwordsReports
    {
        #region "Extension Methods"

        /// <summary>
        /// T needs a public parameterless constructor, which both fallback paths use. For example,
        /// DeserializeObject&lt;Report&gt;() on an empty string returns a Report whose Daterange
        /// and Table are both null, since Report sets neither.
        /// </summary>
        public static T DeserializeObject<T>(this string xml) where T : new()
        {
            if (string.IsNullOrEmpty(xml))
                return new T();
            try
            {
                // The using block disposes the StringReader whether Deserialize returns or throws.
                using (var stringReader = new System.IO.StringReader(xml))
                {
                    // The serializer is built from the static type T, so the document's root
                    // element must match T's XmlRoot, e.g. "report" for Report; any other root
                    // makes Deserialize throw, which lands in the catch.
                    var serial = new XmlSerializer(typeof(T));
                    return (T)serial.Deserialize(stringReader);
                }
            }
            catch
            {
                // Any exception, whether a root mismatch or an attribute that does not parse into
                // its property type, is swallowed here, and the whole document is replaced by an
                // empty T.
                return new T();
            }
        }
        #endregion

        #region "Classes"
        /// <summary>
        /// Holds the report's date range as one unparsed string attribute.
        /// </summary>
        [IgnoreAngularGenerator]
        [XmlRoot(ElementName="date-range")]
        public class Daterange
        {
            [XmlAttribute(AttributeName="date")]
            public string Date { get; set; }
        }
        /// <summary>
        /// One table row; an attribute missing from the XML leaves its property at the default,
        /// such as 0 for numbers and null for strings.
        /// </summary>
        [IgnoreAngularGenerator]
        [XmlRoot(ElementName="row")]
        public class Row
        {
            [XmlAttribute(AttributeName="budgetPeriod")]
            public string BudgetPeriod { get; set; }
            [XmlAttribute(AttributeName="customParameter")]
            public string CustomParameter { get; set; }
            [XmlAttribute(AttributeName="currency")]
            public string Currency { get; set; }
            [XmlAttribute(AttributeName="account")]
            public string Account { get; set; }
            [XmlAttribute(AttributeName="timeZone")]
            public string TimeZone { get; set; }
            /// <summary>
            /// Budget, AvgCost, AvgCPC, Cost and CostConv are integers, so a value with a decimal
            /// point or a grouping separator fails the parse, and through the catch above the
            /// entire report comes back empty.
            /// </summary>
            [XmlAttribute(AttributeName="budget")]
            public long Budget { get; set; }
            [XmlAttribute(AttributeName="avgCost")]
            public long AvgCost { get; set; }
            [XmlAttribute(AttributeName="avgCPC")]
            public long AvgCPC { get; set; }
            [XmlAttribute(AttributeName="baseCampaignID")]
            public string BaseCampaignID { get; set; }
            [XmlAttribute(AttributeName="bidStrategyID")]
            public string BidStrategyID { get; set; }
            [XmlAttribute(AttributeName="bidStrategyName")]
            public string BidStrategyName { get; set; }
            [XmlAttribute(AttributeName="bidStrategyType")]
            public string BidStrategyType { get; set; }
            [XmlAttribute(AttributeName="budgetID")]
            public long BudgetID { get; set; }
            [XmlAttribute(AttributeName="campaignGroupID")]
            public long CampaignGroupID { get; set; }
            [XmlAttribute(AttributeName="campaignID")]
            public long CampaignID { get; set; }
            [XmlAttribute(AttributeName="campaign")]
            public string Campaign { get; set; }
            [XmlAttribute(AttributeName="campaignState")]
            public string CampaignState { get; set; }
            [XmlAttribute(AttributeName="clicks")]
            public long Clicks { get; set; }
            /// <summary>
            /// Rate-style columns such as ConvRate and Ctr stay strings, so they accept any
            /// formatting and are left for the caller to interpret.
            /// </summary>
            [XmlAttribute(AttributeName="convRate")]
            public string ConvRate { get; set; }
            /// <summary>
            /// Conversions and TotalConvValue are decimal, so fractional values parse here.
            /// </summary>
            [XmlAttribute(AttributeName="conversions")]
            public decimal Conversions { get; set; }
            [XmlAttribute(AttributeName="totalConvValue")]
            public decimal TotalConvValue { get; set; }
            [XmlAttribute(AttributeName="cost")]
            public long Cost { get; set; }
            [XmlAttribute(AttributeName="costConv")]
            public long CostConv { get; set; }
            [XmlAttribute(AttributeName="ctr")]
            public string Ctr { get; set; }
            [XmlAttribute(AttributeName="convValueCurrentModel")]
            public string ConvValueCurrentModel { get; set; }
            [XmlAttribute(AttributeName="clientName")]
            public string ClientName { get; set; }
            [XmlAttribute(AttributeName="day")]
            public string Day { get; set; }
            [XmlAttribute(AttributeName="endDate")]
            public string EndDate { get; set; }
            [XmlAttribute(AttributeName="engagementRate")]
            public string EngagementRate { get; set; }
            [XmlAttribute(AttributeName="engagements")]
            public string Engagements { get; set; }
            [XmlAttribute(AttributeName="enhancedCPCEnabled")]
            public string EnhancedCPCEnabled { get; set; }
            /// <summary>
            /// Impressions is long while Interactions is int, so an interactions value above
            /// 2147483647 fails the parse.
            /// </summary>
            [XmlAttribute(AttributeName="impressions")]
            public long Impressions { get; set; }
            [XmlAttribute(AttributeName="interactions")]
            public int Interactions { get; set; }
            [XmlAttribute(AttributeName="interactionTypes")]
            public string InteractionTypes { get; set; }
            [XmlAttribute(AttributeName="budgetExplicitlyShared")]
            public string BudgetExplicitlyShared { get; set; }
            [XmlAttribute(AttributeName="month")]
            public string Month { get; set; }
            [XmlAttribute(AttributeName="monthOfYear")]
            public string MonthOfYear { get; set; }
            [XmlAttribute(AttributeName="quarter")]
            public string Quarter { get; set; }
            [XmlAttribute(AttributeName="recommendedBudgetAmount")]
            public string RecommendedBudgetAmount { get; set; }
            /// <summary>
            /// Of the date columns only StartDate is parsed as a DateTime; EndDate, Day and the
            /// others stay strings and never fail on their format.
            /// </summary>
            [XmlAttribute(AttributeName="startDate")]
            public System.DateTime StartDate { get; set; }
            [XmlAttribute(AttributeName="totalBudgetAmount")]
            public string TotalBudgetAmount { get; set; }
            [XmlAttribute(AttributeName="trackingTemplate")]
            public string TrackingTemplate { get; set; }
            [XmlAttribute(AttributeName="valueAllConv")]
            public string ValueAllConv { get; set; }
            [XmlAttribute(AttributeName="valueConv")]
            public string ValueConv { get; set; }
            [XmlAttribute(AttributeName="week")]
            public string Week { get; set; }
            /// <summary>
            /// Year is an int, so a blank year attribute fails the parse instead of giving 0.
            /// </summary>
            [XmlAttribute(AttributeName="year")]
            public int Year { get; set; }
            [XmlAttribute(AttributeName="itemId")]
            public string ItemID { get; set; }
        }
        /// <summary>
        /// Each row element becomes one entry in Row.
        /// </summary>
        [IgnoreAngularGenerator]
        [XmlRoot(ElementName="table")]
        public class Table
        {
            [XmlElement(ElementName="row")]
            public List<Row> Row { get; set; }
        }
        /// <summary>
        /// Root of the report document; pass this type to DeserializeObject to read a whole report.
        /// </summary>
        [IgnoreAngularGenerator]
        [XmlRoot(ElementName="report")]
        public class Report
        {
            [XmlElement(ElementName="date-range")]
            public Daterange Daterange { get; set; }
            [XmlElement(ElementName="table")]
            public Table Table { get; set; }
        }
        #endregion
    }
}
