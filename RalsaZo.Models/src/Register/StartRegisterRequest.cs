/*
 * Carries a registration start: name, email, password, domain, a plain int source ID rather than
 * an enum, two social IDs and a mobile flag.
 */
namespace RalsaZo.Models.Register
{
    public class StartRegisterRequest
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public int SourceID { get; set; }
        public string facebookid { get; set; }
        public string gplusid { get; set; }
        public bool isMobile { get; set; }

    }
}
