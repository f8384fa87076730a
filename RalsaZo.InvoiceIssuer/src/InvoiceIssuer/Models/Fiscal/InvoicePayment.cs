/*
 * Holds one payment of an invoice and translates its internal PaymentTypeID into two outputs.
 * paymentType is a numeric code that falls back to matching the payment name for unknown IDs.
 * paymentTypeDescription is the description of an EnumPaymentType member. readableValue formats
 * the amount for display. The two translations cover different ID sets, so they can disagree for
 * the same payment.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoicePayment
    {
        public int InvoicePaymentID { get; set; }
        public string Name { get; set; }
        public int InvoiceID { get; set; }
        public int PaymentTypeID { get; set; }
        public Double Value { get; set; }
        public string PaymentCode { get; set; }
        public int? IntegrationType { get; set; }
        public string CardBrandCode { get; set; }
        public string TerminalID { get; set; }
        public string AcquirerCnpj { get; set; }
        public string PaymentEstablishmentCnpj { get; set; }
        public string PaymentEstablishmentUF { get; set; }

        /// <summary>
        /// Maps fixed IDs directly: for example, 4 gives 2, 5 gives 4, and both 9 and 11 give 18.
        /// Any other ID falls back to the name, which is passed through RemoveSpecialCharacters,
        /// upper-cased and compared with four fixed labels; a name that comes out as Cartao de
        /// Credito yields 3. An unmatched, null or empty name yields 99.
        /// </summary>
        public int paymentType
        {
            get
            {
                // Starts at 0, but every branch reassigns it, so the getter never returns 0.
                int output = 0;
                switch (this.PaymentTypeID)
                {
                    case 1: output = 1; break;
                    case 2: output = 99; break;
                    case 3: output = 3; break;
                    case 4: output = 2; break;
                    case 5: output = 4; break;
                    case 201: output = 5; break;
                    case 202: output = 10; break;
                    case 203: output = 11; break;
                    case 204: output = 12; break;
                    case 205: output = 13; break;
                    case 11: output = 18; break;
                    case 9: output = 18; break;
                    case 8: output = 16; break;

                    default:
                        if(!string.IsNullOrEmpty(this.Name))
                        {
                            switch (this.Name.RemoveSpecialCharacters().ToUpper())
                            {
                                case "CARTAO DE CREDITO": output = 3; break;
                                case "CARTAO DE DEBITO": output = 4; break;
                                case "PAGAMENTO INSTANTANEO PIX": output = 17; break;
                                case "PROGRAMA DE FIDELIDADE CASHBACK CREDITO VIRTUAL": output = 19; break;
                                
                                default: output = 99; break;
                            }
                        }
                        else
                            output = 99;
                        break;
                }
                
                return output;
            }
        }
        public string paymentTypeDescription
        {
            get
            {
                EnumPaymentType output = EnumPaymentType.Other;
                // Covers only IDs 1 to 5 and 201 to 205. IDs 8, 9 and 11, which paymentType maps
                // to their own codes, land on Other here.
                switch (this.PaymentTypeID)
                {
                    case 1: output = EnumPaymentType.Money; break;
                    case 2: output = EnumPaymentType.Other; break;
                    case 3: output = EnumPaymentType.CreditCard; break;
                    case 4: output = EnumPaymentType.Check; break;
                    case 5: output = EnumPaymentType.DebitCard; break;
                    case 201: output = EnumPaymentType.StoreCredit; break;
                    case 202: output = EnumPaymentType.ValeAlimentacao; break;
                    case 203: output = EnumPaymentType.ValeRefeicao; break;
                    case 204: output = EnumPaymentType.ValePresente; break;
                    case 205: output = EnumPaymentType.ValeCombustivel; break;
                    default:
                        output = EnumPaymentType.Other;
                        break;
                }
                // The text comes from the GetDescription extension on the chosen enum member.
                return output.GetDescription();
            }
        }

        public string readableValue
        {
            get
            {
                // Formats Value through the FormatDecimalEN extension; the stored double is not
                // changed.
                return this.Value.FormatDecimalEN();
            }
        }
    }
}
