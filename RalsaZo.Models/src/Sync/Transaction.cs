/*
 * Holds one payment transaction under an operation: payment type and condition by ID and as loaded
 * objects, value and confirmed value, debit and cancel flags, and TEF data. It also carries a COO
 * or GNF number, a total name, a CPF or CNPJ string and an external code. GetValue reads only
 * Value.
 */
using RalsaZo.Models.Partners;

namespace RalsaZo.Models.Sync
{
    public class Transaction
    {
        public string ID { get; set; }

        public string OperationID { get; set; }

        public long PaymentTypeID { get; set; }

        public long? PaymentConditionID { get; set; }

        public double? Value { get; set; }

        /// <summary>
        /// Valor confirmado da transação.
        /// <para>Utilizado para algumas transações que não possuem uma confirmação imediata de valor</para>
        /// </summary>
        public double? ConfirmValue { get; set; }

        public bool IsDebit { get; set; }

        public bool IsCanceled { get; set; }

        public bool IsTEF { get; set; }

        public string TEFData { get; set; }

        /// <summary>
        /// COO and GNF are both nullable, and nothing in this class requires either to be set.
        /// </summary>
        public int? COO { get; set; }

        public int? GNF { get; set; }

        public string PaymentTotalName { get; set; }

        public string TransactionCpfCnpj { get; set; }

        public string PaymentExternalCode { get; set; }

        public virtual PaymentType PaymentType { get; set; }

        public virtual PaymentCondition PaymentCondition { get; set; }

        /// <summary>
        /// Returns 0 when Value is null, so callers get a plain double; e.g. null gives 0 and 12.5
        /// gives 12.5. ConfirmValue is not consulted.
        /// </summary>
        public double GetValue()
        {
            return Value.GetValueOrDefault();
        }
    }
}
