namespace RalsaZo.Models.Partners.Brivato
{
    public class PersonPhoneViewModel
    {
        public string Observation { get; set; }
    }
}
