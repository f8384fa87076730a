/*
 * One campaign entry from a pre-sale reply, with every value kept as text, including dates and
 * amounts. listavalorsugerido nests further pairs of valorlista and premiolista strings.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class PreSaleQueries
    {
        public string multiplopremio { get; set; }
        public string multiplopontos { get; set; }
        public string nomecampanha { get; set; }
        public string iniciocampanha { get; set; }
        public string finalcampanha { get; set; }
        public string valorminimo { get; set; }
        public string valormaximo { get; set; }
        public string valorsugerido { get; set; }
        public string mensagemdisplay { get; set; }
        public string valorsupertrocosugerido { get; set; }
        public string valortotalpremio { get; set; }
        public string modoapresentaoferta { get; set; }
        /// <summary>
        /// This list may be null when the reply omits it, so check it before iterating.
        /// </summary>
        public List<SuggestedValues> listavalorsugerido { get; set; }
    }

    public class SuggestedValues
    {
        public string valorlista { get; set; }
        public string premiolista { get; set; }
    }
}
