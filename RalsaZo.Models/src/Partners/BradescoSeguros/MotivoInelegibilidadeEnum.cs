/*
 * Declares no members, so its default value 0 has no name.
 */
namespace RalsaZo.Models.Partners.BradescoSeguros
{
    public enum MotivoInelegibilidadeEnum
    {
    }
}
