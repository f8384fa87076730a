using RalsaZo.Interfaces.Security.Certificates;

namespace CyraRel.Models.Security.Certificates
{
    /// <summary>
    /// Certificado escolhido para uma instalação, guardado no registro (UtilsConfiguration.SaveCertificateCollection):
    /// A1 pelo arquivo e senha, A3 pela biblioteca PKCS#11 e as URIs do certificado e da chave privada
    /// </summary>
    public class SavedCertificate
    {
        public int InstallID { get; set; }

        public string InstallationDomain { get; set; }

        public string Thumbprint { get; set; }

        public CertificateType Type { get; set; }

        public string CertificatePath { get; set; }

        public string Password { get; set; }

        public string LibraryPath { get; set; }

        public string CertificateURI { get; set; }

        public string PrivateKeyURI { get; set; }
    }
}
