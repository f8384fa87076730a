using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Tokeen;
using RalsaZo.Utils;
using RestSharp;

namespace RalsaZo.Business.Partners.Tokeen
{
}
