/*
 * Ties one excluded ECF alias string to a platform by PlataformID.
 */
namespace RalsaZo.Models.Sync
{
    using Newtonsoft.Json;
    public class PlataformExcludedECFAlias
    {
        public int PlataformID { get; set; }
        public string ExcludedECFAlias { get; set; }
    }
}
