/*
 * Carries an XML string with the certificate name, password and node to sign.
 */
namespace RalsaZo.Models.Fiscal
{
    public class SignXmlRequest
    {
        public string Xml { get; set; }

        public string nameCert { get; set; }

        public string passwordCert { get; set; }

        public string nodeSign { get; set; }
    }
}
