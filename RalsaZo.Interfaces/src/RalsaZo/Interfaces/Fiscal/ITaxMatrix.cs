/*
 * One tax matrix entry: a tax's rates, codes and tribute data, tied to an invoice model, state,
 * item or item type, and able to report an integer score.
 */
using RalsaZo.Enums;
using RalsaZo.Enums.InvoiceIssuer;

namespace RalsaZo.Interfaces.Fiscal
{
    public interface ITaxMatrix
    {
        string Name { get; }
        InvoiceModel InvoiceModel { get; }
        int? TaxIcmsSTModeID { get; }
        int? TaxIcmsModeID { get; }
        string ActivityCode { get; }
        double? Aliquote { get; }
        double? AliquoteMode { get; }
        double? FixedPrice { get; }
        double? AliquoteSubstitution { get; }
        string TaxationCode { get; }
        string Cnae { get; }
        int? TaxClassID { get; }
        int? ItemID { get; }
        int? ItemTypeID { get; }
        /// <summary>
        /// The state appears twice, as a nullable StateID and as the State enum.
        /// </summary>
        int? StateID { get; }
        State State { get; }
        int TaxTributeID { get; }
        string TaxTributeName { get; }
        string TaxCstCode { get; }
        int? TaxNcmCodeID { get; }
        int? TaxCfopID { get; }
        double? FcpValue { get; }
        double? ReductionPercentual { get; }
        double? AliquotModality { get; }
        int? NotTaxPayer { get; }

        /// <summary>
        /// The interface fixes only an int result; each implementation decides how the score is
        /// computed.
        /// </summary>
        int GetScore();
    }
}
