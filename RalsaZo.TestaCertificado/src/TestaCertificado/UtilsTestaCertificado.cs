/*
 * Gives the program its log and CA certificate folder paths, both built under the application's
 * base directory, and its error and information message boxes, which share one caption.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RalsaZo.TestaCertificado
{
    public static class UtilsTestaCertificado
    {
        /// <summary>
        /// Caption of both message boxes below.
        /// </summary>
        const string APPLICATION_TITLE = "RalsaZo Testa Certificado";

        public static string GetLogFolder()
        {
            // Only builds the path; the folder is neither created nor checked here.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
        }

        /// <summary>
        /// Folder of the CA certificates (.crt/.cer) shipped beside the program.
        /// </summary>
        public static string GetPathCertificatesCA()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CertificadosCA");
        }

        /// <summary>
        /// Shows message with an OK button and an error icon; passing owner makes the box modal to
        /// that window.
        /// </summary>
        public static void ShowMessageBoxError(IWin32Window owner, string message, Exception exception = null, MethodBase method = null)
        {
            MessageBox.Show(owner, message, APPLICATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowMessageBoxInformation(IWin32Window owner, string message)
        {
            MessageBox.Show(owner, message, APPLICATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
