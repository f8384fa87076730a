/*
 * Wraps a key whose private half lives on a token as a .NET RSA, so code that expects an RSA
 * object can sign with it. Signing goes to the token through the token's shared session.
 * Public-key export and verification go to the certificate's RSA instead. SignHash builds the
 * PKCS#1 DigestInfo locally and lets the token pad and sign it. DecryptValue passes input that is
 * already formatted straight to raw RSA on the token.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Net.Pkcs11Interop.Common;

namespace RalsaZo.Interoperability.Wrappers.PKCS11
{
    /// <summary>
    /// An RSA key whose private half is on the token: signing runs on it (CKM_RSA_PKCS), the
    /// public half is the certificate's.
    /// </summary>
    internal class PKCS11RSA : RSA
    {
        private readonly PKCS11PrivateKey _privateKey;
        private readonly RSA _publicKey;

        public PKCS11RSA(PKCS11PrivateKey privateKey, RSA publicKey)
        {
            _privateKey = privateKey;
            _publicKey = publicKey;
            // The key size is copied from the public half because the token key is never read, and
            // callers size their buffers and padding from it.
            KeySizeValue = publicKey.KeySize;
            LegalKeySizesValue = publicKey.LegalKeySizes;
        }

        public override RSAParameters ExportParameters(bool includePrivateParameters)
        {
            // Only the public half can be exported; asking for private parameters throws before
            // anything reaches the token.
            if (includePrivateParameters) throw new CryptographicException("A chave privada não sai do token PKCS#11.");
            return _publicKey.ExportParameters(false);
        }

        public override void ImportParameters(RSAParameters parameters)
        {
            throw new NotSupportedException();
        }

        public override byte[] SignHash(byte[] hash, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
        {
            // Only PKCS#1 v1.5 is accepted, so PSS or any other padding throws.
            if (padding != RSASignaturePadding.Pkcs1) throw new NotSupportedException();
            // PKCS#1 v1.5: DigestInfo (DER of the hash's OID and the hash) signed by the token.
            var oid = CryptoConfig.MapNameToOID(hashAlgorithm.Name);
            var encodedOid = CryptoConfig.EncodeOID(oid);
            // DER lengths are written as single short-form bytes. For SHA-256 the encoded OID is
            // 11 bytes, so algorithm is 30 0D, then those 11 bytes, then 05 00: 15 bytes in all.
            // The digest part is 04 20 plus the 32 hash bytes, 34 bytes.
            var algorithm = new byte[] { 0x30, (byte)(encodedOid.Length + 2) }.Concat(encodedOid).Concat(new byte[] { 0x05, 0x00 }).ToArray();
            var digest = new byte[] { 0x04, (byte)hash.Length }.Concat(hash).ToArray();
            // For SHA-256 the outer length is 15 + 34 = 49, which gives a 51-byte DigestInfo. The
            // short form holds while the content stays under 128 bytes, as it does for SHA-512 at
            // 81.
            var digestInfo = new byte[] { 0x30, (byte)(algorithm.Length + digest.Length) }.Concat(algorithm).Concat(digest).ToArray();
            var session = _privateKey.TokenObject.Session;
            return session.Sign(session.Factories.MechanismFactory.Create(CKM.CKM_RSA_PKCS), _privateKey.Handle, digestInfo);
        }

        /// <summary>
        /// Raw RSA with the private key (CKM_RSA_X_509): how Mono's RSAPKCS1SignatureFormatter (SignedXml) signs.
        /// </summary>
        public override byte[] DecryptValue(byte[] rgb)
        {
            var session = _privateKey.TokenObject.Session;
            // The input must already be padded to the modulus size, because CKM_RSA_X_509 adds no
            // padding.
            return session.Sign(session.Factories.MechanismFactory.Create(CKM.CKM_RSA_X_509), _privateKey.Handle, rgb);
        }

        protected override byte[] HashData(byte[] data, int offset, int count, HashAlgorithmName hashAlgorithm)
        {
            // Hashing happens locally, so only the finished hash ever reaches the token.
            using (var hash = HashAlgorithm.Create(hashAlgorithm.Name))
                return hash.ComputeHash(data, offset, count);
        }

        public override bool VerifyHash(byte[] hash, byte[] signature, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
        {
            // Verification uses only the certificate's public key and never touches the token.
            return _publicKey.VerifyHash(hash, signature, hashAlgorithm, padding);
        }
    }
}
