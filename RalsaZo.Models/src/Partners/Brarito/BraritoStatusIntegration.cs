/*
 * Carries an operation's name, its identification and a detail message, all as free text.
 */
namespace RalsaZo.Models.Partners.Brarito
{
    public class BraritoStatusIntegration
    {
        public string OperationName { get; set; }
        public string OperationIdentification { get; set; }
        public string DetailMessage { get; set; }
    }
}
