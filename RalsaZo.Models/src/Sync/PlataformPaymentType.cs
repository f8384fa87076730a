/*
 * Describes a platform's payment type by name, ECF alias and code, with an optional PaymentTypeID
 * and its owning PlataformID.
 */
namespace RalsaZo.Models.Sync
{
    using Newtonsoft.Json;
    public class PlataformPaymentType
    {
        public int PlataformPaymentTypeID { get; set; }
        public int PlataformID { get; set; }
        public int? PaymentTypeID { get; set; }
        public string Name { get; set; }
        public string EcfAlias { get; set; }
        public string Code { get; set; }
    }
}
