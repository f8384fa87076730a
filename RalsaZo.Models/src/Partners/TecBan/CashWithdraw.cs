/*
 * Data shapes for a cash-withdrawal integration and its settings, with no behavior of their own.
 * CashWithdraw records one withdrawal with its amount, status, Uuid and ResponseCode. Register,
 * Confirm and Verify hold results. The response code is a string in Register and Confirm but a
 * ResponseCodeEnum in Verify, which also nests TransactionData. PixLambdaRequest and
 * PixLambdaResponse wrap a call with string payloads, ParamSaquesPix holds its limits as text, and
 * ValidateParamSaquesPix carries a flag and a message.
 */
using System;

namespace RalsaZo.Models.Partners.TecBan
{
    public class CashWithdraw
    {
        public int CashWithdrawID { get; set; }
        public int InstallID { get; set; }
        public string InternalTransactionId { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Amount is decimal here but int in TransactionData, and an explicit cast between them
        /// truncates, so 10.75 becomes 10.
        /// </summary>
        public decimal Amount { get; set; }
        public CashWithdrawStatusEnum Status { get; set; }
        public string Uuid { get; set; }
        public string ResponseCode { get; set; }
    }

    public class PixLambdaResponse
    {
        public int statusCode { get; set; }

        /// <summary>
        /// body is also raw text and has to be parsed separately from statusCode.
        /// </summary>
        public string body { get; set; }
    }

    public class PixLambdaRequest
    {
        public string eventType { get; set; }

        public string jwtToken { get; set; }

        /// <summary>
        /// jsonRequest carries a JSON document as text. Serializing the wrapper escapes its quotes,
        /// and the receiver has to parse it a second time.
        /// </summary>
        public string jsonRequest { get; set; }
    }

    public class Confirm
    {
        public DateTime dateTime { get; set; }
        public string responseCode { get; set; }
    }

    public class ParamSaquesPix
    {
        /// <summary>
        /// All eight settings are strings, so numbers and times must be parsed before they are
        /// compared, and a malformed value shows up only at that point.
        /// </summary>
        public string saquePixTempoLimite { get; set; }
        public string saquePixValorMinimo { get; set; }
        public string saquePixDiurnoInicio { get; set; }
        public string saquePixDiurnoFim { get; set; }
        public string saquePixDiurnoLimite { get; set; }
        public string saquePixNoturnoInicio { get; set; }
        public string saquePixNoturnoFim { get; set; }
        public string saquePixNoturnoLimite { get; set; }
    }

    public class Register
    {
        public String Uuid { get; set; }
        public String ResponseCode { get; set; }
        public String QrCode { get; set; }
    }

    public class RegisterAccount
    {
        public String TermId { get; set; }
        public String EstablishmentId { get; set; }
        public String IntegratorId { get; set; }
        public String SrcId { get; set; }
    }

    public class TecBanConfig
    {
        public string ApiUrl { get; set; }
        public string PublicRsaKey { get; set; }
    }


    public class TecBanMail
    {
        public string Cnpj { get; set; }
        public string OfficialName { get; set; }
        public string AltenativeName { get; set; }
        public string Segment { get; set; }
        public string Address { get; set; }
        public string Zipcode { get; set; }
        public string Complement { get; set; }
        public string City { get; set; }
        public string StateUF { get; set; }
        public string StreetNumber { get; set; }
        public string Quarter { get; set; }
        public string StreetName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Agency { get; set; }
        public string AgencyDigit { get; set; }
        public string Account { get; set; }
        public string AccountDigit { get; set; }
        public string CnpjFavored { get; set; }
        public string BankAccountPayee { get; set; }
        public string Bank { get; set; }
    }

    public class ValidateParamSaquesPix
    {
        public bool status { get; set; }
        public string message { get; set; }
    }

    public class Verify
    {
        public TransactionData TransactionData { get; set; }
        /// <summary>
        /// ResponseCode is an enum here but a string in Register, Confirm and CashWithdraw, so
        /// mapping between them needs an explicit conversion.
        /// </summary>
        public Enum.ResponseCodeEnum ResponseCode { get; set; }
        public int NsuTecban { get; set; }
        public DateTime DateTime { get; set; }
    }

    public class TransactionData
    {
        public string TransactionType { get; set; }
        public int Amount { get; set; }
    }
}
