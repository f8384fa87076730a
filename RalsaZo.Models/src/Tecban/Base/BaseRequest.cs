/*
 * Declares no members. Request models can derive from it to share a common base type.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Tecban.Base
{
    public class BaseRequest
    {
    }
}
