/*
 * Lalamove sign-up data: the person's name, occupation and contacts, the company name and segment,
 * and what is transported, all as strings.
 */
namespace RalsaZo.Models.Partners.Lalamove
{
    public class Register
    {
        public string Name { get; set; }
        public string Occupation { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string CompanySegment { get; set; }
        public string TransportItem { get; set; } 
    }
}
