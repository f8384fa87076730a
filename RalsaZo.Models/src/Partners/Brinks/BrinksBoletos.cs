using System;

namespace RalsaZo.Models.Partners.Brinks
{
    /// <summary>
    /// Payment slip details as returned by a lookup before payment. The amounts are decimal, so
    /// cents stay exact.
    /// </summary>
    public class BrinksBilletDataDetail
    {
        /// <summary>
        /// Uinique Brinks Bank Account payment ID
        /// </summary>
        public string paymentId { get; set; }

        /// <summary>
        /// Structured barcode based on the generic encoding standard
        /// </summary>
        public string brinksBilletCode { get; set; }

        /// <summary>
        /// Bank Account Expiration Date, if the date is not today, we will update the Interest, Fine and Amout
        /// </summary>
        public Nullable<DateTime> dueDate { get; set; }

        /// <summary>
        /// Original value of Bank Account
        /// </summary>
        public decimal brinksBilletPrincipalAmount { get; set; }

        /// <summary>
        /// Total value of interest
        /// </summary>
        public decimal interest { get; set; }

        /// <summary>
        /// Total value of Fine
        /// </summary>
        public decimal fine { get; set; }

        /// <summary>
        /// Total amount of discount
        /// </summary>
        public decimal discount { get; set; }

        /// <summary>
        /// amount to be charged
        /// </summary>
        public decimal totalValue { get; set; }

        /// <summary>
        /// Partial Payment Flag (Options: true/false)
        /// </summary>
        public bool partialPaymentAllowed { get; set; }

        /// <summary>
        /// When the Partial payment is released the Minimum amount to be accepted
        /// </summary>
        public decimal minimumAmount { get; set; }

        /// <summary>
        /// When the Partial paymen is released the Maximum amount to be accepted
        /// </summary>
        public decimal maximumAmount { get; set; }

        /// <summary>
        /// Brinks Bank Account holder name
        /// </summary>
        public string beneficiaryName { get; set; }

        /// <summary>
        /// Concessionaire/pick up partner flag that permits paymentat any banking correspondent location, changing the validation rules that ensure the bank account message consistency (Options: true/false)
        /// </summary>
        public bool isConcessionary { get; set; }
    }

    /// <summary>
    /// Payment slip data sent or echoed when the slip is paid. It adds the payment date,
    /// transaction value and receipt fields to the lookup data.
    /// </summary>
    public class BrinksBilletPaymentDetail
    {
        /// <summary>
        /// 
        ///  paymentId
        ///  Uinique Brinks Bank Account payment ID
        ///  Mandatory
        ///  String
        ///  50 max length
        ///  000087933104112018
        /// 
        /// </summary>
        public string paymentId { get; set; }

        /// <summary>
        ///  brinksBilletCode
        ///  Structured barcode based on the generic encoding standard
        ///  Mandatory
        ///  string
        ///  20-44 characters
        /// </summary>

        public string brinksBilletCode { get; set; }

        /// <summary>
        /// Not nullable, so a missing value becomes DateTime.MinValue instead of null.
        /// </summary>
        public DateTime paymentDate { get; set; }

        /// <summary>
        ///  Bank Account Expiration Date, if the date is not today, we will update the Interest, Fine and Amout
        ///  Mandatory
        ///  YYYY-MM-DD
        /// </summary>

        public Nullable<DateTime> dueDate { get; set; }

        /// <summary>
        /// brinksBilletPrincipalAmount
        ///  Original value of Bank Account
        ///  Mandatory
        ///  number
        ///  Format: XXXXXXX.XX
        ///  20.00
        /// </summary>
        public decimal brinksBilletPrincipalAmount { get; set; }


        /// <summary>
        /// Interest, fine and discount are stored apart, so the makeup of totalValue can be shown.
        /// Example: 20.00 principal + 0.40 interest + 0.40 fine − 0 discount = 20.80.
        /// </summary>
        public decimal interest { get; set; }


        public decimal fine { get; set; }


        public decimal discount { get; set; }


        /// <summary>
        /// Amount due on the slip, while transactionValue is what the payment moved. They can
        /// differ, for example on a partial payment.
        /// </summary>
        public decimal totalValue { get; set; }
        public decimal transactionValue { get; set; }

        public string transactionCode { get; set; }
        /// <summary>
        /// Nullable because it is only known after the bank confirms the payment.
        /// </summary>
        public Nullable<DateTime> paymentTimestamp { get; set; }
        public string beneficiaryName { get; set; }
        public string payerName { get; set; }
    }
}
