/*
 * Base request holding only the link string that subclasses extend.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Belvo
{
    [IgnoreAngularGenerator]
    public class BaseRequest
    {
        public string link { get; set; }
    }
}
