/*
 * Platforms numbered 1 to 6, with Other last; 0 is undefined.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public enum Plataform
    {
        Android = 1,
        iOS = 2,
        Linux = 3,
        macOS = 4,
        Windowns = 5,
        Other = 6
    }
}
