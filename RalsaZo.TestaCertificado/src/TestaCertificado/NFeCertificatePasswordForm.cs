/*
 * Shows a small modal dialog asking for the password of a named certificate file. The constructor
 * is private, so the static ShowDialog is the only entry point. It builds the form, shows it over
 * the owner, reads the password box and then disposes the form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RalsaZo.TestaCertificado
{
    public class NFeCertificatePasswordForm : Form
    {
        TextBox txtPassword;

        NFeCertificatePasswordForm(string fileName)
        {
            var lblPassword = new Label() { Text = string.Format("Senha do certificado {0}", fileName), Location = new Point(12, 12), Size = new Size(300, 16) };
            txtPassword = new TextBox() { Name = "txtPassword", PasswordChar = '*', Location = new Point(12, 34), Size = new Size(300, 20) };
            var btnOk = new Button() { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(156, 64) };
            var btnCancel = new Button() { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(237, 64) };

            Controls.AddRange(new Control[] { lblPassword, txtPassword, btnOk, btnCancel });
            // Enter triggers OK and Escape triggers Cancel; each button closes the dialog through
            // its DialogResult.
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(324, 98);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Certificado A1";
        }

        public static DialogResult ShowDialog(IWin32Window owner, string fileName, out string password)
        {
            using (var form = new NFeCertificatePasswordForm(fileName))
            {
                var result = form.ShowDialog(owner);
                // Read before the using block disposes the form. The typed text is returned on
                // Cancel as well, so callers must check the result.
                password = form.txtPassword.Text;
                return result;
            }
        }
    }
}
