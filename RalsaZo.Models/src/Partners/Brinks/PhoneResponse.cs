/*
 * Recharge result wrapped under data, plus an error response wrapping a code and description.
 */
namespace RalsaZo.Models.Partners.Brinks
{
    public class MobilePhoneRechargeData
    {
        public string transactionId { get; set; }
        public string externalIdentifier { get; set; }
        public string status { get; set; }
        public string receipt { get; set; }
        public string authenticationCode { get; set; }
    }

    public class MobilePhoneRechargeResponse
    {
        /// <summary>
        /// data and error are public fields, not properties, so property-only serializers such as
        /// System.Text.Json with default options skip them.
        /// </summary>
        public MobilePhoneRechargeData data;
    }

    public class Error
    {
        public string code { get; set; }
        public string description { get; set; }

        public override string ToString()
        {
            // A code of E1 with a null description renders as {code=E1, description=}, because
            // interpolation writes null as empty.
            return "{"+$"code={code}, description={description}"+"}";
        }
    }

    public class MateraErrorResponse
    {
        public Error error;
    }
}
