/*
 * Invoice XML kinds numbered 1 to 5; only Issue and Cancel carry Description attributes.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Fiscal
{
    public enum NfXmlTypeEnum
    {
        [Description("Issue")]
        Issue = 1,
        [Description("Cancel")]
        Cancel = 2,
        AnswerEnvelope = 3,
        Envelope = 4,
        Nf = 5,
    }
}
