/*
 * Turns an arbitrary exception into one of the ZenvoVo exception types by asking each type's
 * IsThisKindException in a fixed order and building the first that matches, filling details from
 * the optional certificate and URL. GetZenvoVoException puts the service-unavailable check in
 * front of GetCertificateException. A null result means no test matched.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public static class ExceptionHelper
    {
        public static ZenvoVoException GetZenvoVoException(Exception ex, X509Certificate2 certificate = default(X509Certificate2), string url = default(string))
        {
            // A null ex throws a NullReferenceException here, when its Message is read.
            if (ServiceUnavailableException.IsThisKindException(ex))
                return new ServiceUnavailableException(url);

            var certificateException = ExceptionHelper.GetCertificateException(ex, certificate, url);
            if (certificateException != null)
                return certificateException;

            return null;
        }

        public static CertificateException GetCertificateException(Exception ex, X509Certificate2 certificate = default(X509Certificate2), string url = default(string))
        {
            // An exception that is already a certificate type is returned as the same instance,
            // not wrapped.
            if (ex is CertificateException)
                return (CertificateException)ex;

            if (CertificateRemovedException.IsThisKindException(ex))
                return new CertificateRemovedException();

            if (CertificateInvalidPassword.IsThisKindException(ex))
                return new CertificateInvalidPassword();

            if (CertificateWithoutPrivateKey.IsThisKindException(ex))
                return new CertificateWithoutPrivateKey(certificate != null ? certificate.SubjectName.Name : null);

            // Without a certificate the date is DateTime.MinValue rather than null, so the expiry
            // message still shows a date.
            if (CertificateExpiredException.IsThisKindException(ex))
                return new CertificateExpiredException(certificate != null ? certificate.NotAfter : DateTime.MinValue);

            if (CertificateSslException.IsThisKindException(ex))
                return new CertificateSslException(url,
                                                   certificate != null ? certificate.SubjectName.Name : null,
                                                   certificate != null ? certificate.IssuerName.Name : null);

            if (CertificateException.IsThisKindException(ex))
                return new CertificateException(ex.Message, ex);

            return null;
        }
    }
}
