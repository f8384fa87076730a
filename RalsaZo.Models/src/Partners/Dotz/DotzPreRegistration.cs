/*
 * Shapes for registering Dotz partners ahead of time: reusable address, contact and error pieces,
 * a paged listing reply, and the bodies sent to create or update a partner. Reads return a fuller
 * address than requests accept, since a request carries only zip code, number and complement.
 * Nullable flags let a body leave a value unset instead of forcing false.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Dotz
{
    /// <summary>
    /// No access modifier, so this empty class is internal to its assembly.
    /// </summary>
    class DotzPreRegistration
    {
    }

    #region Complementos

    public class DotzAddressRequest
    {
        public string zipCode { get; set; }
        public string number { get; set; }
        public string complement { get; set; }
    }

    public class DotzAddressResponse
    {
        public string zipCode { get; set; }
        public string street { get; set; }
        public string number { get; set; }
        public string complement { get; set; }
        public string neighborhood { get; set; }
        public string city { get; set; }
        public string state { get; set; }
    }

    public class DotzContactRequestAndResponse
    {
        public string name { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Area code and phone number are ints, so leading zeros are lost and values above
        /// 2,147,483,647 do not fit.
        /// </summary>
        public int areaCode { get; set; }
        public int phoneNumber { get; set; }
    }

    /// <summary>
    /// Error reply: a success flag plus field-level errors, each naming the field, a code and a
    /// message.
    /// </summary>
    public class DotzDefaultPreRegistrationControllerErrorsErrorData
    {
        public List<DotzDharmaError> errors { get; set; }
        public bool success { get; set; }
    }

    public class DotzDharmaError
    {
        public string fieldName { get; set; }
        public string code { get; set; }
        public string message { get; set; }
    }
    #endregion

    #region Get
    public class DotzPreRegistrationGetResponse
    {
        public int PartnerId { get; set; }
        public string Acronym { get; set; }
        /// <summary>
        /// ContractId is a string in this reply but a nullable int in
        /// DotzPreRegistrationPostRequest, so callers must convert between the two.
        /// </summary>
        public string ContractId { get; set; }
        public string LegalDocument { get; set; }
        public string Name { get; set; }
        public string TradeName { get; set; }
        public DotzAddressResponse Address { get; set; }
        public DotzContactRequestAndResponse Contact { get; set; }
        /// <summary>
        /// Null here means the reply left the flag unset, which is distinct from false.
        /// </summary>
        public bool? Enabled { get; set; }
        public bool? ShowPartnerActive { get; set; }
    }

    public class DotzPreRegistrationGetResponsePaginationResponse
    {
        /// <summary>
        /// Paging counters: page size, page index and total, next to the page's items.
        /// </summary>
        public int _pageSize { get; set; }
        public int _page { get; set; }
        public int _total { get; set; }
        public List<DotzPreRegistrationGetResponse> Items { get; set; }
    }

    public class DotzPreRegistrationGetResponsePaginationResponseResultData
    {
        public DotzPreRegistrationGetResponsePaginationResponse data { get; set; }
        public bool success { get; set; }
    }
    #endregion

    #region Put
    public class DotzPreRegistrationPostRequest
    {
        public string acronym { get; set; }
        /// <summary>
        /// Nullable, so a body can omit the contract ID entirely.
        /// </summary>
        public int? contractId { get; set; }
        public string legalDocument { get; set; }
        public string name { get; set; }
        public string tradeName { get; set; }
        public DotzAddressRequest address { get; set; }
        public DotzContactRequestAndResponse contact { get; set; }
        public bool? enabled { get; set; }
    }

    public class DotzPreRegistrationRequest
    {
        public string contractId { get; set; }
        public string legalDocument { get; set; }
        public string name { get; set; }
        public string tradeName { get; set; }
        public DotzAddressRequest address { get; set; }
        public DotzContactRequestAndResponse contact { get; set; }
        /// <summary>
        /// A plain bool, unlike the nullable enabled above, so an unset value is sent as false.
        /// </summary>
        public bool enabled { get; set; }
        /// <summary>
        /// Mostra o provedor como ativo dentro da integração
        /// </summary>
        public bool? ShowPartnerActive { get; set; }
    }

    public class DotzResultData
    {
        /// <summary>
        /// Public setter, so the usual deserializer settings can fill it.
        /// </summary>
        public bool success { get; set; }
    }

    #endregion
}
