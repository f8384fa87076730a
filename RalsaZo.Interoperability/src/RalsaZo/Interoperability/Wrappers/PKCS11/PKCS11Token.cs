/*
 * Reads a token's descriptive info and opens a read-only session on its slot, logging in as user
 * when a PIN is given. That one session then serves every object search and attribute read, and,
 * through the objects, signing too. The listing methods search by object class and wrap each
 * handle they find. Certificates are paired with keys by equal CKA_ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using RalsaZo.Interfaces.Security.Certificates;

namespace RalsaZo.Interoperability.Wrappers.PKCS11
{
    /// <summary>
    /// A token in a slot of a <see cref="PKCS11Library"/>, with the session its objects are read in.
    /// </summary>
    public class PKCS11Token : IPKCS11TokenInformation
    {
        /// <summary>
        /// Every object this token creates shares this session, and PKCS11RSA signs through it by
        /// way of the private key's TokenObject.
        /// </summary>
        internal ISession Session { get; private set; }
        internal PKCS11Library Library { get; private set; }

        public string SerialNumber { get; private set; }
        public string Model { get; private set; }
        public string ManufacturerId { get; private set; }
        public string Label { get; private set; }
        public string UtcTimeString { get; private set; }
        public DateTime? UtcTime { get; private set; }
        public ulong MinPinLen { get; private set; }
        public ulong MaxPinLen { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string HardwareVersion { get; private set; }
        public PKCS11TokenFlag Flags { get; private set; }

        internal PKCS11Token(PKCS11Library library, ISlot slot, string pinValue)
        {
            Library = library;
            var tokenInfo = slot.GetTokenInfo();
            SerialNumber = tokenInfo.SerialNumber;
            Model = tokenInfo.Model;
            ManufacturerId = tokenInfo.ManufacturerId;
            Label = tokenInfo.Label;
            UtcTimeString = tokenInfo.UtcTimeString;
            // Any failure while converting the token clock is swallowed and stored as null, so the
            // token still lists; UtcTimeString keeps the raw text.
            try { UtcTime = tokenInfo.UtcTime; } catch { UtcTime = null; }
            MinPinLen = tokenInfo.MinPinLen;
            MaxPinLen = tokenInfo.MaxPinLen;
            FirmwareVersion = tokenInfo.FirmwareVersion;
            HardwareVersion = tokenInfo.HardwareVersion;
            Flags = (PKCS11TokenFlag)tokenInfo.TokenFlags.Flags;

            Session = slot.OpenSession(SessionType.ReadOnly);
            // Without a PIN the session stays public. Under PKCS#11, private objects, private keys
            // among them, are then usually not found.
            if (pinValue == null) return;
            try
            {
                // A CKR_USER_ALREADY_LOGGED_IN result is ignored, since login state is shared
                // across the application's sessions on a token, as when the same slot is listed
                // twice. A wrong PIN or any other error still propagates.
                Session.Login(CKU.CKU_USER, pinValue);
            }
            catch (Pkcs11Exception exception) when (exception.RV == CKR.CKR_USER_ALREADY_LOGGED_IN) { }
        }

        public IList<PKCS11Certificate> ListCertificates()
        {
            // Each call runs a new search and builds new wrappers, and each wrapper reads its
            // CKA_ID and CKA_LABEL again.
            return FindObjects(CKO.CKO_CERTIFICATE).Select(handle => new PKCS11Certificate(this, handle)).ToList();
        }

        public IList<PKCS11PublicKey> ListPublicKeys()
        {
            return FindObjects(CKO.CKO_PUBLIC_KEY).Select(handle => new PKCS11PublicKey(this, handle)).ToList();
        }

        public IList<PKCS11PrivateKey> ListPrivateKeys()
        {
            return FindObjects(CKO.CKO_PRIVATE_KEY).Select(handle => new PKCS11PrivateKey(this, handle)).ToList();
        }

        /// <summary>
        /// The certificate of the same ID as the public key, or null.
        /// </summary>
        public PKCS11Certificate GetPKCS11CertificateFromPKCS11PublicKey(PKCS11PublicKey publicKey)
        {
            // IDs are compared as percent strings, which are equal exactly when the bytes match.
            // An object with no readable ID matches another such object, and the first match in
            // search order wins.
            return ListCertificates().FirstOrDefault(certificate => PKCS11Object.GetReadableID(certificate.ID) == PKCS11Object.GetReadableID(publicKey.ID));
        }

        /// <summary>
        /// The certificate of the same ID as the private key, with that key installed, or null.
        /// </summary>
        public PKCS11Certificate GetPKCS11CertificateFromPKCS11PrivateKey(PKCS11PrivateKey privateKey)
        {
            var certificate = ListCertificates().FirstOrDefault(pkcs11Certificate => PKCS11Object.GetReadableID(pkcs11Certificate.ID) == PKCS11Object.GetReadableID(privateKey.ID));
            // The key is installed only when a certificate matched; otherwise null is returned
            // untouched.
            certificate?.InstallPrivateKey(privateKey);
            return certificate;
        }

        private List<IObjectHandle> FindObjects(CKO objectClass)
        {
            // The template holds only CKA_CLASS, so every object of that class visible to the
            // session comes back.
            var template = new List<IObjectAttribute> { Session.Factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, objectClass) };
            return Session.FindAllObjects(template);
        }
    }
}
