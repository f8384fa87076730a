/*
 * Error entry naming the field concerned, with a code and a message.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class SuperTrocoDharmaError
    {
        public string fieldName { get; set; }

        public string code { get; set; }

        public string message { get; set; }
    }
}
