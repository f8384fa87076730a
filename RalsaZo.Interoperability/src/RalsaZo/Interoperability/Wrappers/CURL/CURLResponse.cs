using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// Built either from a live easy handle or from a native response block, and Dispose frees that
    /// block.
    /// </summary>
    public sealed class CURLResponse : IDisposable
    {
        /// <summary>
        /// Field for the CURL std Client Handle
        /// </summary>
        private readonly CURLEasyHandle _curlClientHandle;

        /// <summary>
        /// Raw Data
        /// </summary>
        private readonly byte[] _responseRawData;

        /// <summary>
        /// CURL Headers Raw Data 
        /// </summary>
        private readonly byte[] _headersRawData;

        /// <summary>
        /// Debug information as TXT
        /// </summary>
        private readonly byte[] _verboseRawData;

        /// <summary>
        /// Response as raw data
        /// </summary>
        public byte[] RawData
        {
            get
            {
                return _responseRawData;
            }
        }

        /// <summary>
        /// Native Response Ptr (Unmanaged Memory)
        /// Must be freed after Marshalling with CURLLibrary.safe_curlresponse_free
        /// </summary>
        private readonly IntPtr _nativeResponsePtr;

        /// <summary>
        /// Set once the native response block has been freed
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Debug information for the outgoing request
        /// </summary>
        public string Debug { get { return Encoding.UTF8.GetString(_verboseRawData); } }

        /// <summary>
        /// CURL Response as UTF-8 string
        /// </summary>
        public string Response { get { return Encoding.UTF8.GetString(_responseRawData); } }

        /// <summary>
        /// HTTP Status Code
        /// </summary>
        public HttpStatusCode HttpStatusCode { get; private set; }

        /// <summary>
        /// CURL Code return by 'curl_easy_perform'
        /// </summary>
        public CURLCode Code { get; private set; }

        /// <summary>
        /// CURL Response Headers as dictionnary
        /// </summary>
        public Dictionary<string, string> Headers
        {
            get
            {
                // Lines are split on CRLF. Lines without a colon are skipped; the rest are split at
                // their first colon, and values keep their leading space. Values of a repeated name
                // are joined with a comma.
                var headers_list = Encoding.UTF8.GetString(_headersRawData)
                                                .Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                Dictionary<string, string> headersDictionnary = new Dictionary<string, string>();
                foreach (var header in headers_list)
                {
                    var header_split = header.Split(new Char[] { ':' }, 2);
                    if (header_split.Length == 2)
                    {
                        string existing;
                        headersDictionnary[header_split[0]] = headersDictionnary.TryGetValue(header_split[0], out existing)
                            ? existing + "," + header_split[1]
                            : header_split[1];
                    }
                }
                return headersDictionnary;
            }
        }

        public CURLResponse(CURLEasyHandle curlClientHandle,
                            CURLCode performCode,
                            byte[] headersRawData,
                            byte[] responseRawData,
                            byte[] verboseRawData)
        {
            _curlClientHandle = curlClientHandle;
            _headersRawData = headersRawData;
            _responseRawData = responseRawData;
            _verboseRawData = verboseRawData;
            this.Code = performCode;
            // The easy handle must still be alive here, because the status code is read from it at
            // construction.
            this.HttpStatusCode = (HttpStatusCode)CURLLibrary.GetInfo(_curlClientHandle, CURLInformation.RESPONSE_CODE);
        }

        public CURLResponse(IntPtr curlNativeResponsePtr)
        {
            _nativeResponsePtr = curlNativeResponsePtr;

            // All data is copied into managed arrays before the constructor returns, so the byte
            // arrays stay valid after Dispose frees the native block.
            CURLNativeResponse nativeResponse = Marshal.PtrToStructure<CURLNativeResponse>(curlNativeResponsePtr);

            this.Code = nativeResponse.CURLPerformCode;
            this.HttpStatusCode = (HttpStatusCode)nativeResponse.HttpStatusCode;

            var curlMemoryStreamDebug = new CURLMemoryStream(Marshal.PtrToStructure<CURLNativeMemoryStream>(nativeResponse.DebugStreamPtr));
            _verboseRawData = curlMemoryStreamDebug.RawData;
            // On failure only the debug stream is read. The response and header arrays stay null,
            // so Response and Headers throw unless Code is OK.
            if (this.Code == CURLCode.CURLE_OK)
            {
                var curlMemoryStreamResponse = new CURLMemoryStream(Marshal.PtrToStructure<CURLNativeMemoryStream>(nativeResponse.ResponseStreamPtr));
                _responseRawData = curlMemoryStreamResponse.RawData;

                var curlMemoryStreamHeaders = new CURLMemoryStream(Marshal.PtrToStructure<CURLNativeMemoryStream>(nativeResponse.HeadersStreamPtr));
                _headersRawData = curlMemoryStreamHeaders.RawData;
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            CURLLibrary.safe_curlresponse_free(_nativeResponsePtr);
        }
    }
}
