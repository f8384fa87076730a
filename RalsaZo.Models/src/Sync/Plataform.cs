/*
 * Holds a platform's ID, name and ECF alias with lists of excluded aliases, payment types and
 * payment conditions, whose items carry their own PlataformID.
 */
namespace RalsaZo.Models.Sync
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    public class Plataform
    {
        public int PlataformID { get; set; }
        public string Name { get; set; }
        public string ECFAlias { get; set; }

        public List<PlataformExcludedECFAlias> Exclude { get; set; }
        public List<PlataformPaymentType> PaymentTypes { get; set; }
        public List<PlataformPaymentCondition> PaymentConditions { get; set; }
    }
}
