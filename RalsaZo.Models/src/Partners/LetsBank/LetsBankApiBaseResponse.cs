/*
 * Base shape for responses, holding code, message and status fields that subclasses such as
 * LetsBankTransactionResponse inherit. Both constructors set every property to null, except that
 * the second stores the given code.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank
{
    public class LetsBankApiBaseResponse
    {
        public LetsBankApiBaseResponse()
        {
            code = null;
            detail = null;
            message = null;
            status = null;
            timestamp = null;
            title = null;
            httpStatus = null;
        }

        /// <summary>
        /// Builds a response that carries only a code: new LetsBankApiBaseResponse("X") gives code
        /// "X" and leaves all else null.
        /// </summary>
        public LetsBankApiBaseResponse(string code)
        {
            this.code = code;
            detail = null;
            message = null;
            status = null;
            timestamp = null;
            title = null;
            httpStatus = null;
        }

        public string code { get; set; }
        /// <summary>
        /// httpStatus and status are separate nullable ints, and neither constructor links one to
        /// the other.
        /// </summary>
        public int? httpStatus { get; set; }
        public string detail { get; set; }
        public string message { get; set; }
        public int? status { get; set; }
        public DateTime? timestamp { get; set; }
        public string title { get; set; }
    }
}
