/*
 * Holds a single string, next, with no behaviour.
 */
namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    public class Meta
    {
        public string next { get; set; }
    }
}
