using RalsaZo.Models.Common;
namespace RalsaZo.Business.Partners.Brinks
{
}
