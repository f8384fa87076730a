/*
 * CNAB layout choice; CNAB240 is 0, which makes it the default.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public enum FileType
    {
        CNAB240 = 0,
        CNAB400 = 1
    }
}
