namespace RalsaZo.Models.Partners
{
    /// <summary>
    /// Cnae carries the activity code as text.
    /// </summary>
    public class MoipMainActivity
    {
        public string Cnae { get; set; }
        public string Description { get; set; }
    }
}
