using System;
using System.Collections.Generic;
using System.Text;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace RalsaZo.Interoperability.Wrappers.PKCS11
{
    /// <summary>
    /// An object of a token (certificate or key), with its CKA_ID and CKA_LABEL.
    /// </summary>
    public abstract class PKCS11Object
    {
        internal PKCS11Token TokenObject { get; private set; }
        internal IObjectHandle Handle { get; private set; }

        public byte[] ID { get; private set; }
        public string Label { get; private set; }

        protected PKCS11Object(PKCS11Token token, IObjectHandle handle)
        {
            TokenObject = token;
            Handle = handle;
            var attributes = token.Session.GetAttributeValue(handle, new List<CKA> { CKA.CKA_ID, CKA.CKA_LABEL });
            ID = attributes[0].CannotBeRead ? new byte[0] : attributes[0].GetValueAsByteArray() ?? new byte[0];
            Label = attributes[1].CannotBeRead ? null : attributes[1].GetValueAsString();
        }

        /// <summary>
        /// The ID in the percent-encoded form of a pkcs11: URI (RFC 7512), e.g. "%01%a2".
        /// </summary>
        public static string GetReadableID(byte[] id)
        {
            var readableID = new StringBuilder();
            foreach (var idByte in id ?? new byte[0])
                readableID.AppendFormat("%{0:x2}", idByte);
            return readableID.ToString();
        }

        /// <summary>
        /// pkcs11: URI of this object, of the given type (cert, public, private).
        /// </summary>
        protected string GetURI(string type)
        {
            return String.Format("pkcs11:token={0};object={1};id={2};type={3}",
                Uri.EscapeDataString(TokenObject.Label?.Trim() ?? ""), Uri.EscapeDataString(Label ?? ""), GetReadableID(ID), type);
        }
    }

    public class PKCS11PublicKey : PKCS11Object
    {
        internal PKCS11PublicKey(PKCS11Token token, IObjectHandle handle) : base(token, handle) { }
    }

    public class PKCS11PrivateKey : PKCS11Object
    {
        internal PKCS11PrivateKey(PKCS11Token token, IObjectHandle handle) : base(token, handle) { }
    }
}
