using Ardalis.SmartEnum;

namespace RalsaZo.Models.Partners.ZapSign
{
    /// <summary>
    /// Compare by Value. The strings are matched exactly as written.
    /// </summary>
    public class SignerStatusEnum
    {
        private SignerStatusEnum(string value) { Value = value; }

        public string Value { get; private set; }

        public static SignerStatusEnum New { get { return new SignerStatusEnum("new"); } }
        public static SignerStatusEnum LinkOpened { get { return new SignerStatusEnum("link-opened"); } }
        public static SignerStatusEnum Signed { get { return new SignerStatusEnum("signed"); } }
    }//SignerStatusEnum
}
