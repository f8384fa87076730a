/*
 * Gives each model that extends BaseModel one Error slot. The Error holds a message and a list of
 * field-level Detail entries.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class BaseModel
    {
        public Error Error { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Error
    {
        public string message { get; set; }
        public System.Collections.Generic.List<Detail> details { get; set; }
        /// <summary>
        /// True only when message is non-empty, so an Error with two details but an empty message
        /// reports false. Error itself may be null on a BaseModel, so check it before reading this.
        /// </summary>
        public bool isError
        {
            get
            {
                return !string.IsNullOrEmpty(message);
            }
        }
    }
    [Common.IgnoreAngularGenerator()]
    public class Detail
    {
        public string code { get; set; }
        public string field { get; set; }
        public string message { get; set; }
    }
}
