/*
 * Wraps one company record under a property named empresa.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Tokeen
{
    [IgnoreAngularGenerator]
    public class TokeenCompany
    {
        public TokeenEmpresa empresa { get; set; }
    }
}
