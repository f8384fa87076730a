using System;

namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Duplicata a ser cobrada da nota fiscal
    /// </summary>
    public interface IInvoiceDuplicate
    {
        /// <summary>
        /// Together with Value, this forms one instalment of the invoice total.
        /// </summary>
        DateTime ExpireDate { get; }//Data de expiração da duplicata
        double Value { get; }//Valor da duplicata
    }
}
