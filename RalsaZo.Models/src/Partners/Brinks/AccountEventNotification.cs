/*
 * Models an account event callback. It has a status, a callback type and identifiers at the top,
 * the original and received amounts, and nested objects for the instant payment (sender, recipient
 * and end-to-end id), the recipient account and the financial statement status. No constructor
 * creates the nested objects, so each stays null until assigned.
 */
namespace RalsaZo.Models.Partners.Brinks
{
    public class AccountEventNotification
    {

        public string status { get; set; }
        public string callbackType { get; set; }
        public string transactionId { get; set; }
        public string externalIdentifier { get; set; }
        public Instantpayment instantPayment { get; set; }
        /// <summary>
        /// The amounts are non-nullable float, so an absent amount reads 0.
        /// </summary>
        public float originalAmount { get; set; }
        public float receivedAmount { get; set; }
        public Recipientaccount recipientAccount { get; set; }
        public Financialstatement financialStatement { get; set; }

    }

    public class Instantpayment
    {
        public Sender sender { get; set; }
        public Recipient recipient { get; set; }
        public string endToEndId { get; set; }
    }

    public class Sender
    {
        public Psp psp { get; set; }
        public string name { get; set; }
        public Taxindentifier taxIndentifier { get; set; }
    }

    public class Psp
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Taxindentifier
    {
        public string taxId { get; set; }
        public string country { get; set; }
        public string taxIdMasked { get; set; }
    }

    public class Recipient
    {
        /// <summary>
        /// Psp1 and Taxindentifier1 have the same members as Psp and Taxindentifier but are
        /// separate types. Sender and recipient values therefore cannot be assigned to each other
        /// without copying field by field.
        /// </summary>
        public Psp1 psp { get; set; }
        public string name { get; set; }
        public Taxindentifier1 taxIndentifier { get; set; }
    }

    public class Psp1
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Taxindentifier1
    {
        public string taxId { get; set; }
        public string country { get; set; }
        public string taxIdMasked { get; set; }
    }

    public class Recipientaccount
    {
        public string accountId { get; set; }
    }

    public class Financialstatement
    {
        public string status { get; set; }
    }

}
