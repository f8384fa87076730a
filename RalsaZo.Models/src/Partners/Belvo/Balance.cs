/*
 * Current and available amounts as nullable floats; either can be null.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class Balance
    {
        public float? current { get; set; }
        public float? available { get; set; }
    }
}
