/*
 * Closed set of signing authentication modes, each exposed as a static property with a string
 * Value.
 */
using Ardalis.SmartEnum;

namespace RalsaZo.Models.Partners.ZapSign
{
    public class AuthModeEnum
    {
        /// <summary>
        /// The private constructor means instances come only from the static properties below.
        /// </summary>
        private AuthModeEnum(string value) { Value = value; }

        public string Value { get; private set; }

        /// <summary>
        /// Each getter builds a new instance on every read, so two reads are never the same
        /// reference; compare Value instead.
        /// </summary>
        public static AuthModeEnum ScreenSign { get { return new AuthModeEnum("assinaturaTela"); } }
        public static AuthModeEnum EmailToken { get { return new AuthModeEnum("tokenEmail"); } }
        public static AuthModeEnum ScreenSignEmailToken { get { return new AuthModeEnum("assinaturaTela-tokenEmail"); } }
        public static AuthModeEnum SmsToken { get { return new AuthModeEnum("tokenSms"); } }
        public static AuthModeEnum ScreenSignSmsToken { get { return new AuthModeEnum("assinaturaTela-tokenSms"); } }
        public static AuthModeEnum WhatsappToken { get { return new AuthModeEnum("tokenWhatsapp"); } }
        public static AuthModeEnum ScreenSignWhatsappToken { get { return new AuthModeEnum("assinaturaTela-tokenWhatsapp"); } }
        public static AuthModeEnum Certificate { get { return new AuthModeEnum("certificadoDigital"); } }
    }//AuthModeEnum
}
