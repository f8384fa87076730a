namespace RalsaZo.Models.Partners.SuperTroco
{
}
