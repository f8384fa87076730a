/*
 * Holds a PKCS#12 certificate's path, bytes and password, and derives its chain, RSA private key
 * and private-key flag from the loaded X509Certificate2, giving null or false while none is
 * loaded.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using RalsaZo.Interfaces.Security.Certificates;

namespace RalsaZo.InvoiceIssuer.Models.Security.Certificates
{
	public class PKCS12Certificate : IPKCS12Certificate
	{
		private X509Certificate2Collection _certificateChain;

		public CertificateType Type => CertificateType.PKCS12;

		public string CertificatePath { get; set; }
		public byte[] CertificateBytes { get; set; }
		public string Password { get; set; }
		public X509Certificate2 X509Certificate { get; set; }
		public X509Certificate2Collection CertificateChain
		{
			get
			{
                // A chain set explicitly wins; otherwise each read builds a new collection holding
                // only the certificate, or an empty one without it, so changes made to the
                // returned collection are not kept.
                if (this._certificateChain != null)
                    return this._certificateChain;

                if (this.X509Certificate == null)
                    return new X509Certificate2Collection();

                return new X509Certificate2Collection(this.X509Certificate);
            }
			set
			{
				this._certificateChain = value;
			}
		}
		public RSA RSAPrivateKey => this.X509Certificate?.GetRSAPrivateKey();
		public bool HasPrivateKey => this.X509Certificate?.HasPrivateKey == true;
	}
}
