/*
 * Request kinds numbered explicitly from 1 to 6, so 0 matches no member.
 */
namespace CyraRel.Models
{
    public enum RequestTypeEnum
    {
        Send = 1,
        Cancel = 2,
        SkipNumber = 3,
        GenerateContingencyNfce = 4,
        Correction = 5,
        Inquire = 6,
    }
}
