/*
 * Lists certificates held on the tokens of a PKCS#11 vendor library, and finds one certificate
 * paired with its private key from two PKCS#11 URIs. Each method loads a new PKCS11Library from
 * the given path, gets its tokens through ListTokens, and walks the objects on them. Public
 * listing passes null to ListTokens and collects certificates derived from public keys as well as
 * stored certificate objects. Private listing passes the PIN and derives certificates from private
 * keys. URI lookup searches only the first token and matches objects by readable ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.Interoperability.Wrappers.PKCS11;

namespace RalsaZo.Interoperability.Security.Certificates
{
    public static class PKCS11Certificates
    {
        public static IList<IPKCS11Certificate> ListCertificates(string vendorLibraryPath)
        {
            var pkcs11Library = new PKCS11Library(vendorLibraryPath);
            var resultList = new List<IPKCS11Certificate>();
            foreach(var token in pkcs11Library.ListTokens(null))
            {
                foreach(var publicKey in token.ListPublicKeys())
                {
                    var certificate = token.GetPKCS11CertificateFromPKCS11PublicKey(publicKey);
                    // A public key with no matching certificate gives null and is skipped.
                    if (certificate != null)
                        resultList.Add(certificate);
                }
                // Stored certificates are added after the key-derived ones without checking for
                // overlap, so a certificate reached both ways can appear twice.
                foreach (var certificate in token.ListCertificates())
                    resultList.Add(certificate);
            }
            return resultList;
        }

        public static IList<IPKCS11Certificate> ListPrivateCertificates(string vendorLibraryPath, string pinValue)
        {
            var pkcs11Library = new PKCS11Library(vendorLibraryPath);
            var resultList = new List<IPKCS11Certificate>();
            foreach (var token in pkcs11Library.ListTokens(pinValue))
            {
                foreach (var privateKey in token.ListPrivateKeys())
                {
                    var certificate = token.GetPKCS11CertificateFromPKCS11PrivateKey(privateKey);
                    if (certificate != null)
                        resultList.Add(certificate);
                }
            }
            return resultList;
        }

        public static IPKCS11Certificate GetPKCS11CertificateFromURI(string vendorLibraryPath, string certUri, string privateKeyUri)
        {
            var pkcs11CertificateUri = new PKCS11Uri(certUri);
            var pkcs11PrivateKeyUri = new PKCS11Uri(privateKeyUri);
            // Only the certificate URI's PIN is used, and without one the method returns null
            // before the library is loaded.
            if (String.IsNullOrEmpty(pkcs11CertificateUri.PinValue))
                return null;
            // Only the first token returned is searched, so the certificate and the key must both
            // be on it.
            var token = new PKCS11Library(vendorLibraryPath)?.ListTokens(pkcs11CertificateUri.PinValue)?.FirstOrDefault();
            if (token == null)
                return null;
            // Both IDs go through GetReadableID before they are compared, and the first
            // certificate that matches is used.
            var certificate = token
                ?.ListCertificates()
                ?.Where(pkcs11Certificate => PKCS11Object.GetReadableID(pkcs11Certificate.ID) == PKCS11Object.GetReadableID(pkcs11CertificateUri.ID))
                ?.FirstOrDefault();
            if (certificate == null)
                return null;
            var privateKey = token
                ?.ListPrivateKeys()
                ?.Where(pkcs11PrivateKey => PKCS11Object.GetReadableID(pkcs11PrivateKey.ID) == PKCS11Object.GetReadableID(pkcs11PrivateKeyUri.ID))
                ?.FirstOrDefault();
            if (privateKey == null)
                return null;
            // The matched key is attached to the certificate, which is then returned. A missing
            // token, certificate or key gives null, not an exception.
            certificate.InstallPrivateKey(privateKey);
            return certificate;
        }
    }
}
