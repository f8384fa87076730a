/*
 * Holds three small data shapes: a titled Message with an optional priority, an Operation listing
 * sales channels with enabled flags, and a Config of type id, alias and client credentials. None
 * of them extends BaseModel, so none carries an Error slot.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class Message
    {
        public string title { get; set; }
        public string subtitle { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Nullable, so an unset priority stays null rather than reading as 0.
        /// </summary>
        public int? priority { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Operation
    {
        public string name { get; set; }
        public Saleschannel[] salesChannels { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Saleschannel
    {
        public string name { get; set; }
        public bool enabled { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Config
    {
        public int DeliveryTypeID { get; set; }
        public string ECFAlias { get; set; }
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
    }
}
