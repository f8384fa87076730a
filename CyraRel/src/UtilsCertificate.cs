using CyraRel.Models.Security.Certificates;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.Interoperability.Security.Certificates;
using RalsaZo.InvoiceIssuer.Models.Security.Certificates;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace CyraRel
{
    /// <summary>
    /// Certificado lembrado por instalação ("Lembrar certificado"), guardado no registro
    /// </summary>
    public static class UtilsCertificate
    {
        /// <summary>
        /// PIN do token informado na última escolha de certificado A3 (UtilsDesktop.SelectCertificate)
        /// </summary>
        internal static string PKCS11Pin { get; set; }

        /// <summary>
        /// Certificado salvo para a instalação, carregado de novo do arquivo (A1) ou do token (A3); null quando não há ou não carrega
        /// </summary>
        public static ICertificate GetSavedCertificate(int installID)
        {
            var saved = UtilsConfiguration.GetSavedCertificates().FirstOrDefault(a => a.InstallID == installID);
            if (saved == null)
                return null;

            try
            {
                if (saved.Type == CertificateType.PKCS11)
                    return PKCS11Certificates.GetPKCS11CertificateFromURI(saved.LibraryPath, saved.CertificateURI + "?pin-value=" + System.Uri.EscapeDataString(saved.Password ?? ""), saved.PrivateKeyURI);

                return new PKCS12Certificate { CertificatePath = saved.CertificatePath, Password = saved.Password, X509Certificate = new X509Certificate2(saved.CertificatePath, saved.Password) };
            }
            catch (System.Exception ex)
            {
                Utils.Log.WriteError("Não foi possível carregar o certificado salvo", ex, System.Reflection.MethodBase.GetCurrentMethod());
                return null;
            }
        }

        /// <summary>
        /// Salva o certificado escolhido para a instalação, trocando o que havia
        /// </summary>
        public static void SaveSelectedCertificate(int installID, string installationDomain, ICertificate certificate)
        {
            var savedCertificates = UtilsConfiguration.GetSavedCertificates();
            savedCertificates.RemoveAll(a => a.InstallID == installID);

            var saved = new SavedCertificate { InstallID = installID, InstallationDomain = installationDomain, Thumbprint = certificate.X509Certificate.Thumbprint, Type = certificate.Type };
            if (certificate is IPKCS11Certificate pkcs11Certificate)
            {
                saved.LibraryPath = pkcs11Certificate.LibraryPath;
                saved.CertificateURI = pkcs11Certificate.CertificateURI;
                saved.PrivateKeyURI = pkcs11Certificate.PrivateKeyURI;
                saved.Password = PKCS11Pin;
            }
            else if (certificate is IPKCS12Certificate pkcs12Certificate)
            {
                saved.CertificatePath = pkcs12Certificate.CertificatePath;
                saved.Password = pkcs12Certificate.Password;
            }

            savedCertificates.Add(saved);
            UtilsConfiguration.SaveCertificateCollection(savedCertificates);
        }
    }
}
