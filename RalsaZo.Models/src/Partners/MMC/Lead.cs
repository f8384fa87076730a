/*
 * A lead's company, contact, place and store count as plain properties.
 */
namespace RalsaZo.Models.Partners.MMC
{
    public class Lead
    {
        public string id { get; set; }
        public string razaosocial { get; set; }
        /// <summary>
        /// A long, so a leading zero in the number is lost.
        /// </summary>
        public long fone { get; set; }
        public string contato { get; set; }
        public string email { get; set; }
        public string cidade { get; set; }
        public string estado { get; set; }
        public int qtdlojas { get; set; }
    }
}
