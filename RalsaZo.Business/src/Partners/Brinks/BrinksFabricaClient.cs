using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brinks;
using RalsaZo.Utils;
using RestSharp;
using System.Security.Cryptography;

namespace RalsaZo.Business.Partners.Brinks
{
}
