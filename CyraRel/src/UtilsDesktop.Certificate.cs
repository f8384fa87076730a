using CyraRel.Models;
using CyraRel.Utils;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.Interoperability.Security.Certificates;
using RalsaZo.InvoiceIssuer.Models.Security.Certificates;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace CyraRel
{
    public static partial class UtilsDesktop
    {
        /// <summary>
        /// Escolha do certificado de assinatura: A1 (arquivo .pfx e senha) ou A3 (token pela biblioteca PKCS#11 da
        /// configuração "PKCS11LibraryPath" e o PIN); null quando o usuário desiste ou nenhum é encontrado
        /// </summary>
        public static ICertificate SelectCertificate(IWin32Window owner, CertificateTypeEnum type, bool flagExportable)
        {
            // For A3 the PIN is asked first, because listing the token's private certificates uses
            // it.
            if (type == CertificateTypeEnum.A3)
            {
                Log.WriteInformation("Usuário escolheu tipo de Certificado A3 (Token)", MethodBase.GetCurrentMethod());

                var libraryPath = RalsaZo.Library.Configuration.GetString("PKCS11LibraryPath");
                string pin;
                if (PasswordForm.ShowDialog(owner, "PIN do token", out pin) != DialogResult.OK)
                    return null;

                var certificates = PKCS11Certificates.ListPrivateCertificates(libraryPath, pin).Cast<ICertificate>().ToList();
                if (certificates.Count == 0)
                {
                    ShowMessageBoxError(owner, "Nenhum certificado do tipo A3 encontrado no seu computador\r\n\r\n1- Verifique se o dispositivo do certificado está corretamente conectado no seu computador\r\n\r\n2- Verifique se o certificado foi instalado corretamente");
                    return null;
                }

                // A single certificate is taken without showing the list. SelectionForm is only
                // reached with two or more.
                var selected = certificates.Count == 1 ? certificates[0] : SelectionForm.Select(owner, certificates);
                // The PIN is stored only when a certificate was actually chosen. Cancelling the
                // list leaves UtilsCertificate.PKCS11Pin unchanged.
                if (selected != null)
                    UtilsCertificate.PKCS11Pin = pin;
                return selected;
            }

            if (type == CertificateTypeEnum.A1)
            {
                using (var openFileDialog = new OpenFileDialog { CheckFileExists = true, Filter = "Personal Information Exchange (*.pfx)|*.pfx" })
                {
                    if (openFileDialog.ShowDialog(owner) != DialogResult.OK)
                        return null;

                    Log.WriteInformation(string.Format("Usuário escolheu tipo de Certificado A1 (Arquivo): {0}", openFileDialog.FileName), MethodBase.GetCurrentMethod());
                    // The password is asked again until the file loads or the user cancels. Only
                    // CryptographicException is caught, so any other failure leaves this method.
                    while (true)
                    {
                        string password;
                        if (PasswordForm.ShowDialog(owner, string.Format("Senha do certificado {0}", Path.GetFileName(openFileDialog.FileName)), out password) != DialogResult.OK)
                            return null;

                        try
                        {
                            // MachineKeySet is always used. Exportable is added only when
                            // flagExportable is true.
                            var flags = flagExportable ? X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable : X509KeyStorageFlags.MachineKeySet;
                            return new PKCS12Certificate { CertificatePath = openFileDialog.FileName, Password = password, X509Certificate = new X509Certificate2(openFileDialog.FileName, password, flags) };
                        }
                        catch (System.Security.Cryptography.CryptographicException ex)
                        {
                            ShowMessageBoxError(owner, "Senha do certificado inválida", ex, MethodBase.GetCurrentMethod());
                        }
                    }
                }
            }

            // Any type other than A1 or A3 returns null.
            return null;
        }

        /// <summary>
        /// Erro do emissor (exceções do RalsaZo) mostrado como aviso com a própria mensagem; os demais como erro
        /// </summary>
        public static void ShowCustomErrorOrMessageBoxError(IWin32Window owner, string message, Exception exception = null, MethodBase method = null)
        {
            if (!ShowCustomError(owner, message, exception, method))
                ShowMessageBoxError(owner, message, exception, method);
        }

        /// <summary>
        /// This behaves like ShowCustomErrorOrMessageBoxError but falls back to the Stop icon of
        /// ShowCriticalError.
        /// </summary>
        public static void ShowCustomErrorOrCriticalError(IWin32Window owner, string message, Exception exception = null, MethodBase method = null)
        {
            if (!ShowCustomError(owner, message, exception, method))
                ShowCriticalError(owner, message, exception, method);
        }

        private static bool ShowCustomError(IWin32Window owner, string message, Exception exception, MethodBase method)
        {
            // Only exceptions whose type namespace starts with "RalsaZo." count as custom. No
            // exception, or a type with no namespace, falls back to the caller's box.
            if (exception == null || exception.GetType().Namespace == null || !exception.GetType().Namespace.StartsWith("RalsaZo."))
                return false;

            // The caller's message only goes to the log. The user sees the exception's own
            // message.
            Log.WriteError(message, exception, method);
            MessageBox.Show(owner, exception.Message, GetAppGlobalConfiguration().APPLICATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return true;
        }

        /// <summary>
        /// Pede a senha do arquivo ou o PIN do token
        /// </summary>
        private class PasswordForm : Form
        {
            TextBox txtPassword;

            PasswordForm(string text)
            {
                var lblPassword = new Label() { Text = text, Location = new Point(12, 12), Size = new Size(300, 16) };
                txtPassword = new TextBox() { Name = "txtPassword", PasswordChar = '*', Location = new Point(12, 34), Size = new Size(300, 20) };
                var btnOk = new Button() { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(156, 64) };
                var btnCancel = new Button() { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(237, 64) };

                Controls.AddRange(new Control[] { lblPassword, txtPassword, btnOk, btnCancel });
                // Enter confirms and Esc cancels.
                AcceptButton = btnOk;
                CancelButton = btnCancel;
                ClientSize = new Size(324, 98);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = MinimizeBox = false;
                StartPosition = FormStartPosition.CenterParent;
                Text = GetAppGlobalConfiguration().APPLICATION_TITLE;
            }

            public static DialogResult ShowDialog(IWin32Window owner, string text, out string password)
            {
                using (var form = new PasswordForm(text))
                {
                    var result = form.ShowDialog(owner);
                    // The text is read after the dialog closes but before disposal. It is returned
                    // even on Cancel, so callers must check the result first.
                    password = form.txtPassword.Text;
                    return result;
                }
            }
        }

        /// <summary>
        /// Lista dos certificados do token para escolher um
        /// </summary>
        private class SelectionForm : Form
        {
            ListBox lstCertificates;

            SelectionForm(System.Collections.Generic.IList<ICertificate> certificates)
            {
                lstCertificates = new ListBox() { Name = "lstCertificates", Location = new Point(12, 12), Size = new Size(400, 120) };
                foreach (var certificate in certificates)
                    lstCertificates.Items.Add(new CertificateInfo(certificate.X509Certificate).ShortName);
                // Index 0 needs at least one item. An empty list would throw here.
                lstCertificates.SelectedIndex = 0;
                var btnOk = new Button() { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(256, 140) };
                var btnCancel = new Button() { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(337, 140) };

                Controls.AddRange(new Control[] { lstCertificates, btnOk, btnCancel });
                // Enter confirms and Esc cancels.
                AcceptButton = btnOk;
                CancelButton = btnCancel;
                ClientSize = new Size(424, 174);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = MinimizeBox = false;
                StartPosition = FormStartPosition.CenterParent;
                Text = "Por favor selecione um certificado";
            }

            public static ICertificate Select(IWin32Window owner, System.Collections.Generic.IList<ICertificate> certificates)
            {
                using (var form = new SelectionForm(certificates))
                    return form.ShowDialog(owner) == DialogResult.OK ? certificates[form.lstCertificates.SelectedIndex] : null;
            }
        }
    }
}
