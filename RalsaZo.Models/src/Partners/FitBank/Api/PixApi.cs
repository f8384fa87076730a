/*
 * Holds Pix key response types for creating, cancelling, checking, changing, confirming and
 * claiming keys. It also holds the two request types for replying to an external claim and for
 * looking up key details. Each response extends BaseApiResponse, and most add at most one field,
 * such as a Key string or a nested object. Several add nothing, so their outcome is read only from
 * Success, Message and Validation.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    // Pix Key Endpoints

    public class PixKeyCreateResponse : BaseApiResponse
    {
        public string Key { get; set; }
        public int DocumentNumber { get; set; }
    }

    public class PixKeyCancelResponse : BaseApiResponse
    {
        public string Key { get; set; }
    }

    public class PixKeyStatusGetResponse : BaseApiResponse
    {
        public PixKeyStatus GetPixKeyStatusInfo { get; set; }
    }

    public class PixKeyChangeResponse : BaseApiResponse
    {

    }

    public class PixKeyHoldConfirmResponse : BaseApiResponse
    {

    }

    public class PixKeyTokenResendResponse : BaseApiResponse
    {

    }

    // Pix Key Claim Endpoints

    public class PixKeyClaimCancelResponse : BaseApiResponse
    {

    }

    /// <summary>
    /// PixKeyType is an int that is 0 when unset, and Confirmation defaults to false when not
    /// assigned.
    /// </summary>
    public class PixKeyClaimReplyExternalRequest : BaseApiRequest
    {
        public string PixKey { get; set; }
        public int PixKeyType { get; set; }
        public string TaxNumber { get; set; }
        public bool Confirmation { get; set; }
    }

    public class PixKeyClaimReplyExternalResponse : BaseApiResponse
    {

    }

    // Pix Key Info Endpoints

    public class PixKeyGetInfosRequest : BaseApiRequest
    {
        public string PixKey { get; set; }
        public int PixKeyType { get; set; }
        public string TaxNumber { get; set; }
    }

    public class PixKeyGetInfosResponse : BaseApiResponse
    {
        /// <summary>
        /// SearchProtocol is returned as an int next to the PixKeyInfo details in Infos.
        /// </summary>
        public int SearchProtocol { get; set; }
        public PixKeyInfo Infos { get; set; }
    }

    public class PixKeyGetResponse : BaseApiResponse
    {
        /// <summary>
        /// PixKeys is null until assigned, so code that reads it must allow for a missing list as
        /// well as an empty one.
        /// </summary>
        public List<PixKeyData> PixKeys { get; set; }
    }

    // Pix Key Claim Request
    public class PixKeyClaimResponse : BaseApiResponse
    {
        public string Key { get; set; }
    }
}
