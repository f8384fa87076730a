/*
 * Person kinds: legal entity is 0 and individual is 1.
 */
using System.ComponentModel;

namespace RalsaZo.Enums.Fiscal
{
    public enum PersonType
    {
        [Description("Pessoa Jurídica")] Legal = 0,
        [Description("Pessoa Física")] Individual = 1,
    }
}
