/*
 * Layout kinds with implicit values: CNAB240 is 0 and CNAB400 is 1.
 */
namespace RalsaZo.Models.Cnab
{
    public enum FileType
    {
        CNAB240, CNAB400
    }
}
