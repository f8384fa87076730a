/*
 * Request and reply shapes for Dotz contract terms and opt-in, grouped into posting agreements,
 * reading contract views, and reading or setting opt-in status. Replies pair a data payload with a
 * success flag, and failures arrive as a list of code-and-message errors. None of the types has
 * behavior: callers fill them, and a serializer maps each property by its exact name.
 */
using System.Collections.Generic;


namespace RalsaZo.Models.Partners.Dotz
{
	/// <summary>
	/// Empty class; the working shapes are the ones below.
	/// </summary>
	public class DotzAgreements
	{

    }

    #region Post
    /// <summary>
    /// Agrees to one contract. This shape names its property platform, while the multi-term and
    /// opt-in shapes use plataform, so their JSON keys differ.
    /// </summary>
    public class AgreePostRequest
    {
        public string contractId { get; set; }
        public DeviceType deviceType { get; set; }
        public Plataform platform { get; set; }
        public string model { get; set; }
        public string userId { get; set; }
    }

    public class DefaultResponse
    {
        public string message { get; set; }
        public bool readOnly { get; set; }
    }

    public class DharmaError
    {
        public string code { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Agrees to several contracts at once, and also carries ip and userAgent strings.
    /// </summary>
    public class AgreeMultipleTermsPostRequest
    {
        /// <summary>
        /// Starts as an empty list, so contract IDs can be added without a null check.
        /// </summary>
        public List<string> contractsId { get; set; } = new List<string>();
        public DeviceType deviceType { get; set; }
        public Plataform plataform { get; set; }
        public string model { get; set; }
        public string userId { get; set; }
        public string ip { get; set; }
        public string userAgent { get; set; }        
    }

    /// <summary>
    /// Binds only to a payload key spelled succsess, as in StringResultDataPost.
    /// </summary>
    public class StringResultData
    {
        public bool succsess { get; set; }
    }

    public class StringResultDataPost
    {
        public string data { get; set; }
        public bool succsess { get; set; }
    }

    #endregion

    #region Get    

    public class ContractFilteredView
    {
        public string contractId { get; set; }
        public string termCode { get; set; }
        public string name { get; set; }
        public string startDate { get; set; }
        public string created { get; set; }
        public string updated { get; set; }
        public string contentHtml { get; set; }
        public string contentText { get; set; }        
    }

    public class ContractFilteredViewResultData
    {
        public ContractFilteredView data { get; set; }
        public bool success { get; set; }
    }

    public class ContractFilteredViewArrayResultData
    {        
        public bool success { get; set; }
        /// <summary>
        /// If a reply omits data, this list stays empty instead of null.
        /// </summary>
        public List<ContractFilteredView> data { get; set; } = new List<ContractFilteredView>();        
    }


    #endregion

    #region PutOptIn

    public class optInData
    {
        public bool optInAccept { get; set; }
    }

    /// <summary>
    /// Opt-in status reply: a success flag plus data saying whether the opt-in was accepted.
    /// </summary>
    public class GetOptIn
    {
        public optInData data { get; set; }
        public bool success { get; set; }
    }


    public class GetOptInStatusRequest
    {
        public string contractTermCode { get; set; }
        public string userIdentifier { get; set; }
    }

    public class PutOptInRequest
    {
        public string userIdentifier { get; set; }
        public string telephone { get; set; }
    }

    public class PutOptInResponse
    {
        public StringResultData data { get; set; }
        public bool success { get; set; }
    }


    public class PostOptInRequest
    {
        public string userIdentifier { get; set; }
        public string contractTermCode { get; set; }

        public DeviceType deviceType { get; set; }
        public Plataform plataform { get; set; }
        public string model { get; set; }

    }

    public class PostOptInResponse
    {
        public StringResultDataPost data { get; set; }
        public bool success { get; set; }
    }

    /// <summary>
    /// Failure shape for opt-in posting, carrying a list of code-and-message errors.
    /// </summary>
    public class PostOptInError
    {
        public List<DharmaError> errors { get; set; }
        public bool success { get; set; }
    }

    #endregion
}
