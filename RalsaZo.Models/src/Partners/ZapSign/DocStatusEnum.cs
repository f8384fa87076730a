/*
 * Document status values pending and signed; each getter returns a fresh instance, so match on
 * Value, not on reference.
 */
using Ardalis.SmartEnum;

namespace RalsaZo.Models.Partners.ZapSign
{
    public class DocStatusEnum
    {
        private DocStatusEnum(string value) { Value = value; }

        public string Value { get; private set; }

        public static DocStatusEnum Pending { get { return new DocStatusEnum("pending"); } }
        public static DocStatusEnum Signed { get { return new DocStatusEnum("signed"); } }
    }//DocStatusEnum
}
