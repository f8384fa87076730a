/*
 * Holds payment and transfer record shapes: DARF and GPS payments, a BankTransfer, and PaymentAll,
 * which groups lists of each payment kind. The records share a common set of return fields
 * (ReturnMessage, ReturnCode, Returns), identifiers (ProtocolId, DocumentNumber), a creation
 * timestamp, Tags and Description, next to their own amounts and dates. The types contain no
 * logic. DateTime fields default to DateTime.MinValue, and int Status fields default to 0, until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Several fields come in two forms: CalculationPeriod and PeriodCalculation, ReferenceNumber
    /// and NumberReference, and GrossRevenuePercentage (string) and
    /// PercentageRecipeGrossAccumulated (decimal). The class does not keep them in step, so each
    /// must be set and read on its own.
    /// </summary>
    public class PaymentDARF
    {
        public string TaxNumber { get; set; }
        public int DarfType { get; set; }
        public DateTime CalculationPeriod { get; set; }
        public string ReferenceNumber { get; set; }
        public DateTime DueDate { get; set; }
        public decimal GrossRevenueValue { get; set; }
        public string GrossRevenuePercentage { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal FineValue { get; set; }
        public decimal InterestValue { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// WasAuthorized defaults to false and PaymentDate to DateTime.MinValue until assigned.
        /// </summary>
        public bool WasAuthorized { get; set; }
        public DateTime PaymentDate { get; set; }
        public string CodeRevenue { get; set; }
        public string NumberCompanyInscription { get; set; }
        public DateTime PeriodCalculation { get; set; }
        public string NumberReference { get; set; }
        public decimal ValueInterestCharges { get; set; }
        public string NameContributor { get; set; }
        public decimal ValueRecipeGrossAccumulated { get; set; }
        public decimal PercentageRecipeGrossAccumulated { get; set; }
        public string PaymentAuthentication { get; set; }
        public string ReceiptUrl { get; set; }
        public string ReturnMessage { get; set; }
        public string ReturnCode { get; set; }
        /// <summary>
        /// The sender fields identify the paying bank and account as strings, unlike the int fields
        /// of DDAAccount.
        /// </summary>
        public string SenderNameBank { get; set; }
        public string SenderCodeBank { get; set; }
        public string SenderBranch { get; set; }
        public string SenderAccount { get; set; }
        public string SenderAccountDigit { get; set; }
        public List<string> Returns { get; set; }
        public string ProtocolId { get; set; }
        public int DocumentNumber { get; set; }
        public DateTime CreationDate { get; set; }
        public List<string> Tags { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// ReferenceNumber is an int here but a string in PaymentDARF. TotalValue is stored rather than
    /// computed, so nothing ties it to PrincipalValue, FineInterestValue, InterestValue and
    /// OtherValues. For example, setting 100 principal and 2 interest leaves TotalValue at 0 unless
    /// it is also set.
    /// </summary>
    public class PaymentGPS
    {
        public string TaxNumber { get; set; }
        public int ReferenceNumber { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal FineInterestValue { get; set; }
        public decimal InterestValue { get; set; }
        public decimal TotalValue { get; set; }
        public decimal OtherValues { get; set; }
        public int Status { get; set; }
        public bool WasAuthorized { get; set; }
        public DateTime PaymentDate { get; set; }
        public string ContributorTaxNumber { get; set; }
        public string NameContributor { get; set; }
        public string PaymentAuthentication { get; set; }
        public string ReceiptUrl { get; set; }
        public string ReturnMessage { get; set; }
        public string ReturnCode { get; set; }
        public string SenderNameBank { get; set; }
        public string SenderCodeBank { get; set; }
        public string SenderBranch { get; set; }
        public string SenderAccount { get; set; }
        public string SenderAccountDigit { get; set; }
        public List<string> Returns { get; set; }
        public string ProtocolId { get; set; }
        public int DocumentNumber { get; set; }
        public DateTime CreationDate { get; set; }
        public List<string> Tags { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Groups payments by kind, one list per kind, each null until assigned. TEDs and
    /// INTERNALTRANSFERs hold plain strings rather than typed records, and BOLETOs holds
    /// PaymentBillet entries.
    /// </summary>
    public class PaymentAll
    {
        public List<PaymentGARE> GAREs { get; set; }
        public List<PaymentDARJ> DARJs { get; set; }
        public List<PaymentDARF> DARFs { get; set; }
        public List<PaymentBillet> BOLETOs { get; set; }
        public List<PaymentGPS> GPSs { get; set; }
        public List<PaymentFGTS> FGTSs { get; set; }
        public List<string> TEDs { get; set; }
        public List<string> INTERNALTRANSFERs { get; set; }
    }

    public class BankTransfer
    {
        public decimal PrincipalValue { get; set; }
        public string BankNumber { get; set; }
        public string BankAgency { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// PaymentDate is a string here, unlike the DateTime PaymentDate of the DARF and GPS
        /// records. RateValue is a separate decimal beside PrincipalValue and is not added to it.
        /// </summary>
        public string PaymentDate { get; set; }
        public decimal RateValue { get; set; }
        public string PaymentAuthentication { get; set; }
        public string ToTaxNumber { get; set; }
        public string ToName { get; set; }
        public string Receipturl { get; set; }
        /// <summary>
        /// There are two pairs of return fields, ReturnErrorMessage/ReturnErrorCode and
        /// ReturnMessage/ReturnCode, besides the Returns list and the per-entry details in Entries.
        /// </summary>
        public string ReturnErrorMessage { get; set; }
        public string ReturnErrorCode { get; set; }
        public string ReturnMessage { get; set; }
        public string ReturnCode { get; set; }
        public List<string> Returns { get; set; }
        public List<PaymentEntries> Entries { get; set; }
        public string ProtocolId { get; set; }
        public int DocumentNumber { get; set; }
        public string OurNumber { get; set; }
        public DateTime CreationDatel { get; set; }
        public List<string> Tags { get; set; }
        public string Description { get; set; }
    }
}
