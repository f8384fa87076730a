namespace RalsaZo.Models.Partners.SuperTroco
{
    /// <summary>
    /// All four fields are strings without format rules here.
    /// </summary>
    public class RegisterRequest
    {
        // Brazil Legal Document
        public string Cnpj { get; set; }

        // Official Named for Partner
        public string OfficialName { get; set; }
       
        // Phone number of the Partner
        public string Phone { get; set; }
       
        // Email of the Partner 
        public string Email { get; set; }
    }
}
