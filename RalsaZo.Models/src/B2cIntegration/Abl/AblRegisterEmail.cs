/*
 * Plain contact message holder: sender name, email, phone and company, plus subject and message
 * text, with no behaviour.
 */
namespace RalsaZo.Models.B2cIntegration.Abl
{
    public class AblRegisterEmail
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string CompanyName { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
    }
}
