/*
 * Wraps one user record under a property named usuario.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Tokeen
{
    [IgnoreAngularGenerator]
    public class TokeenUser
    {
        public TokeenUsuario usuario { get; set; }
    }
}
