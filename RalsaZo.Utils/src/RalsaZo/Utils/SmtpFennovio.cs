/*
 * Declares SmtpFennovio, a public class with no members.
 */
namespace RalsaZo.Utils
{
    public class SmtpFennovio
    {
    }
}
