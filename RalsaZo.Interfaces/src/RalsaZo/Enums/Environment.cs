/*
 * Deployment stages with explicit values 1 to 3, so 0 is not a named member.
 */
namespace RalsaZo.Enums
{
    public enum Environment
    {
        Development = 1,
        Homologation = 2,
        Production = 3
    }
}
