/*
 * Wraps one obligation record under a property named obrigacaoFinanceira.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Tokeen
{
    [IgnoreAngularGenerator]
    public class TokeenObligation
    {
        public TokeenObrigacaofinanceira obrigacaoFinanceira { get; set; }
    }
}
