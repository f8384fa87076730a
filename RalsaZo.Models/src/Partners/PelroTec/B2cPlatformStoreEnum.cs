/*
 * Store choices where 1 is unused; members 2 to 4 carry camelCase Description text and Lorlatix,
 * at 5, carries none.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Partners.PelroTec
{
    public enum B2cPlatformStoreEnum
    {
        None = 0,

        [Description("mundoGeek")]
        CalindraMundoGeek = 2,

        [Description("lorlatixBox")]
        CalindraLorlatix = 3,

        [Description("harryPotter")]
        CalindraHarryPotter = 4,
        Lorlatix = 5,
    }
}
