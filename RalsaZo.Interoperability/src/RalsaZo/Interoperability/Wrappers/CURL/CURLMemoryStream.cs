using System;
using System.Runtime.InteropServices;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// Copies a native memory buffer into a managed array the first time RawData is read.
    /// </summary>
    internal sealed class CURLMemoryStream
    {
        /// <summary>
        /// Native Memory Stream for CURL Response
        /// </summary>
        private readonly CURLNativeMemoryStream _curlNativeMemoryStream;

        /// <summary>
        /// Private field for the response byte array
        /// </summary>
        private byte[] _rawData;

        /// <summary>
        /// Returns the raw data from the internal native memory stream
        /// </summary>
        public byte[] RawData
        {
            get
            {
                // Array computed ?
                if (_rawData != null) return _rawData;
                // The copy is made once and cached. A Size of 0 gives an empty array.
                _rawData = new byte[(int)_curlNativeMemoryStream.Size];
                Marshal.Copy(_curlNativeMemoryStream.DataPointer, _rawData, 0, (int)_curlNativeMemoryStream.Size);
                return _rawData;
            }
        }

        public CURLMemoryStream(CURLNativeMemoryStream curlNativeMemoryStream)
        {
            _curlNativeMemoryStream = curlNativeMemoryStream;
        }
    }
}
