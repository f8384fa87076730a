/*
 * Keyword record linked to its ad group by GroupId; SearchVolume and CpcAverage are nullable, so
 * metrics that were not supplied stay null instead of reading as zero.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsAdKeyword
    {
        public long Id { get; set; }
        public string Text { get; set; }
        public long GroupId { get; set; }
        public GoogleAdwordsKeywordMatchType MatchType { get; set; }
        public string Url { get; set; }
        public long? SearchVolume { get; set; }
        public decimal? CpcAverage { get; set; }   
    }
}
