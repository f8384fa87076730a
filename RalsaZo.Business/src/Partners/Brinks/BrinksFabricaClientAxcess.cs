using System.Security.Cryptography;
using JWT.Algorithms;
using JWT.Builder;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brinks;
using RalsaZo.Utils;
using RestSharp;

namespace RalsaZo.Business.Partners.Brinks
{
}
