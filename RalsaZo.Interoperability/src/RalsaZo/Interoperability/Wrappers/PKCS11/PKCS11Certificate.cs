/*
 * Wraps a certificate object found on a PKCS#11 token. The constructor reads the object's
 * CKA_VALUE bytes through the token's session and parses them into an X509Certificate2. A private
 * key is attached later with InstallPrivateKey. Until then, HasPrivateKey is false and
 * RSAPrivateKey and PrivateKeyURI return null. Once a key is set, RSAPrivateKey pairs it with the
 * certificate's public key in a PKCS11RSA.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using RalsaZo.Interfaces.Security.Certificates;

namespace RalsaZo.Interoperability.Wrappers.PKCS11
{
    /// <summary>
    /// A certificate object of a token; its private key stays on the token.
    /// </summary>
    public class PKCS11Certificate : PKCS11Object, IPKCS11Certificate
    {
        private PKCS11PrivateKey _privateKey;

        public CertificateType Type { get { return CertificateType.PKCS11; } }
        public X509Certificate2 X509Certificate { get; private set; }
        /// <summary>
        /// The collection holds only this certificate, and no issuers are looked up.
        /// </summary>
        public X509Certificate2Collection CertificateChain { get { return new X509Certificate2Collection(X509Certificate); } }
        /// <summary>
        /// A new PKCS11RSA is built on every read of this property.
        /// </summary>
        public RSA RSAPrivateKey { get { return _privateKey == null ? null : new PKCS11RSA(_privateKey, X509Certificate.GetRSAPublicKey()); } }
        public bool HasPrivateKey { get { return _privateKey != null; } }

        public string CertificateURI { get { return GetURI("cert"); } }
        public string PrivateKeyURI { get { return _privateKey == null ? null : GetURI("private"); } }
        public string PublicKeyURI { get { return GetURI("public"); } }
        public string LibraryPath { get { return TokenObject.Library.LibraryPath; } }
        public IPKCS11TokenInformation Token { get { return TokenObject; } }

        internal PKCS11Certificate(PKCS11Token token, IObjectHandle handle) : base(token, handle)
        {
            // Asks for one attribute and takes element 0 of the result. The token's session must
            // still be open when this runs.
            var value = token.Session.GetAttributeValue(handle, new List<CKA> { CKA.CKA_VALUE })[0];
            X509Certificate = new X509Certificate2(value.GetValueAsByteArray());
        }

        /// <summary>
        /// Replaces any earlier key. Passing null makes HasPrivateKey false again.
        /// </summary>
        public void InstallPrivateKey(PKCS11PrivateKey privateKey)
        {
            _privateKey = privateKey;
        }
    }
}
