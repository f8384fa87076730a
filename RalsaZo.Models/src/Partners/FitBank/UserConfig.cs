/*
 * Stores one installation's account settings: identity and keys, account info, the linked
 * FinancialAccount, Pix and billet sub-configurations, the InviteForm and the DocumentsSended and
 * UserCreated flags. The smaller classes below are the nested parts of this object, plus a
 * standalone key-to-list pair.
 */
using System.Collections.Generic;
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners.FitBank
{
    public class UserConfig
    {
        public int InstallID { get; set; }
        public string CompanyName { get; set; }
        public string TaxNumber { get; set; }
        public string AccountKey { get; set; }
        public int AccountType { get; set; }
        public string Hash { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Source is nullable, so null is kept apart from the enum's default member.
        /// </summary>
        public SourceTypeEnum? Source { get; set; }
        public AccountInfo AccountInfo { get; set; }
        public FinancialAccount FinancialAccount { get; set; }
        public PixConfig PixConfig { get; set; }
        public BilletConfig BilletConfig { get; set; }
        public InviteForm InviteForm { get; set; }
        public string KYCPath { get; set; }
        public bool DocumentsSended { get; set; }
        public bool UserCreated { get; set; }
        public string RequestIdentifier { get; set; }
    }

    /// <summary>
    /// Pairs an on/off flag with a PaymentType; PixConfig below adds a PixKeyData key to the same
    /// two members.
    /// </summary>
    public class BilletConfig
    {
        public bool Active { get; set; }
        public PaymentType PaymentType { get; set; }
    }

    public class PixConfig
    {
        public bool Active { get; set; }
        public PixKeyData Key { get; set; }
        public PaymentType PaymentType { get; set; }
    }

    /// <summary>
    /// Maps one string key to a list of strings; nothing here keeps Value non-null or its entries
    /// unique.
    /// </summary>
    public class Validation
    {
        public string Key { get; set; }
        public List<string> Value { get; set; }
    }
}
