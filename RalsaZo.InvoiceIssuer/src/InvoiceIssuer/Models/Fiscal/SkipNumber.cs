/*
 * Holds a request to skip a range of invoice numbers and builds its Key from these fields plus the
 * inherited StateUFCode and InvoiceModel. Setters normalize input when it is stored. Cnpj, Model
 * and Key are recomputed on every read, so Key follows the current values.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    using RalsaZo.InvoiceIssuer.Models.Fiscal.Base;
    using System;

    public class SkipNumber : BaseFiscal
    {
        #region Private Fields

        private string year;
        private string cnpj;
        private string justification;

        #endregion Private Fields

        #region Properties

        public string Year
        {
            get
            {
                return year;
            }
            set
            {
                // Drops the first two characters, so "2024" is stored as "24"; null or empty
                // becomes null.
                year = !String.IsNullOrEmpty(value) ? value.Substring(2) : null;
            }
        }

        public string Cnpj
        {
            get
            {
                // Stripping happens on each read, so the backing field keeps the value as it was
                // set.
                return cnpj.RemoveSpecialCharacters(false, true, false, false, "");
            }
            set
            {
                cnpj = value;
            }
        }

        public string Model
        {
            get
            {
                return InvoiceModel.GetDescription();
            }
        }

        public string InvoiceSerie { get; set; }
        public string StartNumber { get; set; }
        public string EndNumber { get; set; }

        public string Justification
        {
            get
            {
                return justification;
            }
            set
            {
                // Special characters are removed before the text is cut to 255 characters; null or
                // empty stays null.
                justification = !String.IsNullOrEmpty(value) ? StringTools.FormatMaxLength(value.RemoveSpecialCharacters(false, true, false, true, ""), 255, false) : null;

            }
        }

        public string Key
        {
            get
            {
                return getKey();
            }
        }

        public bool? IsHomologSkipNumber { get; set; }

        #endregion Properties

        #region Private Methods

        private string getKey()
        {
            try
            {
                // Series is padded to 3 digits and each bound to 9, so series "1" with range 15 to
                // 20 ends the key with "001000000015000000020".
                return String.Concat(this.StateUFCode, this.Year, this.Cnpj.RemoveSpecialCharacters(false, true, false, false, ""),
                this.Model, this.InvoiceSerie.PadLeft(3, '0'), this.StartNumber.PadLeft(9, '0'), this.EndNumber.PadLeft(9, '0'));
            }
            catch
            {
                // Any exception, such as a null series or bound reaching PadLeft, yields an empty
                // key.
                return string.Empty;
            }
        }

        #endregion Private Methods
    }
}
