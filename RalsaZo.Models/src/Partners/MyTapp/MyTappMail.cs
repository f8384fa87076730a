/*
 * Holds a company's Cnpj, names, segment and address as plain strings, with nothing required.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappMail
    {
        public string Cnpj { get; set; }
        public string OfficialName { get; set; }
        public string AltenativeName { get; set; }
        public string Segment { get; set; }
        public string Address { get; set; }
    }
}
