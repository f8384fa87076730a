/*
 * Base for response models: a success flag plus message and errorMessage. Both setters pass each
 * value through checkErrorMesssage before storing it. That check swaps a message that carries the
 * marker with error code 1 for a fixed notice and keeps any other text as given. Because of this,
 * a getter can return different text from what was set.
 */
using System;
using System.Linq;

namespace RalsaZo.Models.Tecban.Base
{
    public class BaseResponse
    {
        #region Properties
        public bool success { get; set; }

        private string _message;
        public string message
        {
            get { return _message; }
            set { this._message = checkErrorMesssage(value); }
        }

        private string _errorMessage;
        public string errorMessage
        {
            get { return _errorMessage; }
            set { this._errorMessage = checkErrorMesssage(value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Never throws: if either stage raises an exception, the input is returned unchanged.
        /// </summary>
        string checkErrorMesssage(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                    return value;

                if (!value.Contains("FENNOVIO_ERROR_CODE_"))
                    return value;
            }
            catch
            {
                return value;
            }

            try
            {
                // For "x FENNOVIO_ERROR_CODE_1 busy", the part after the marker is "1 busy" and its
                // first word is "1".
                string[] value2 = value.Split(new string[] { "FENNOVIO_ERROR_CODE_" }, StringSplitOptions.None);
                // Only code 1 is mapped. Other codes keep the original text, and so does a marker
                // at the very end, which leaves an empty part.
                if (value2[1].Split(' ')[0].Trim() == "1")
                {
                    return "Local de estoque de ORIGEM/DESTINO em INVENTARIO.<br>Tente novamente mais tarde.";
                }

                return value;
            }
            catch
            {
                return value;
            }
        }
        #endregion
    }
}
