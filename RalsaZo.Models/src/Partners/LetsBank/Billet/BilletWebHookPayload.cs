/*
 * Describes the body of a billet notification: the billet's own numbers, amounts and codes, and
 * nested classes for the payer, the beneficiary, fine, interest, discounts and liquidation. The
 * dates on the top object and on Discount are plain strings, while Fine, Interest and Liquidation
 * use nullable DateTime values, so a caller must parse the string dates itself. Most numeric and
 * boolean fields are nullable, so an absent value binds to null rather than to zero or false.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Billet
{
    public class BilletWebHookPayload
    {
        public string hash { get; set; }

        public string agreementId { get; set; }

        /// <summary>
        /// Nullable int, so a missing number stays null rather than 0.
        /// </summary>
        public int? ourNumber { get; set; }

        public decimal? amount { get; set; }

        public string expireAt { get; set; }

        public string yourNumber { get; set; }

        public string walletType { get; set; }

        public string emissionAt { get; set; }

        public string digitalLine { get; set; }

        public string status { get; set; }

        public string barCode { get; set; }

        public Payer payer { get; set; }

        public BilletBeneficiary beneficiary { get; set; }

        public Fine fine { get; set; }

        public Interest interest { get; set; }
        /// <summary>
        /// An array that stays null unless discounts are set.
        /// </summary>
        public Discount[] discounts { get; set; }

        public string notes { get; set; }

        public string documentType { get; set; }

        public int? abatementAmount { get; set; }

        public bool? anticipated { get; set; }

        public Liquidation liquidation { get; set; }
    }

    public class Payer
    {
        public string cnpjCpf { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string zipcode { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string neighborhood { get; set; }
        public string email { get; set; }
        public string addressNumber { get; set; }
        public string addressComplement { get; set; }
        public string phone { get; set; }
    }

    public class BilletBeneficiary
    {
        public string hash { get; set; }
        public string type { get; set; }
        public string cnpjOrCpf { get; set; }
        public string name { get; set; }
        public string corporateName { get; set; }
        public string fantasyName { get; set; }
    }

    /// <summary>
    /// Fine and Interest have the same shape: a nullable percentage, a nullable amount and a
    /// nullable date.
    /// </summary>
    public class Fine
    {
        public decimal? percentage { get; set; }
        public decimal? amount { get; set; }
        public DateTime? dateFor { get; set; }
    }
    public class Interest
    {
        public decimal? percentage { get; set; }
        public decimal? amount { get; set; }
        public DateTime? dateFor { get; set; }
    }
    public class Liquidation
    {
        public int? captureType { get; set; }
        public int? senderAgency { get; set; }
        public int? receiverISPB { get; set; }
        public decimal? amount { get; set; }
        public DateTime? movementDate { get; set; }
    }
    /// <summary>
    /// Here percentage is text while amount is a decimal, so the two fields need different
    /// handling.
    /// </summary>
    public class Discount
    {
        public string discountDate { get; set; }
        public string percentage { get; set; }
        public decimal? amount { get; set; }
    }
}
