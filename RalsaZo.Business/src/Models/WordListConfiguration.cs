using System.Collections.Generic;

namespace RalsaZo.Models.ContentSearch
{
    /// <summary>
    /// The search word list: each entry maps comma-separated keywords to a page and a help article.
    /// </summary>
    public class WordListConfiguration
    {
        public List<WordListItem> WordList { get; set; }
    }

    public class WordListItem
    {
        public string Word { get; set; }
        public string PageName { get; set; }
        public string Url { get; set; }
        public string FaqText { get; set; }
        public string FaqUrl { get; set; }
    }
}
