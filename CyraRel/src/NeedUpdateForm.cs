using CyraRel.Models;
using System.Drawing;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Aviso de que o aplicativo precisa ser atualizado; enquanto aberto, o serviço recusa as operações
    /// </summary>
    public class NeedUpdateForm : Form
    {
        /// <summary>
        /// The field initializer runs before the constructor body, which reads the title and icon
        /// from it.
        /// </summary>
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        public NeedUpdateForm()
        {
            this.Text = appGlobalConfiguration.APPLICATION_TITLE;
            this.Icon = appGlobalConfiguration.APP_ICO;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ClientSize = new Size(380, 110);

            this.Controls.Add(new Label
            {
                Text = $"{appGlobalConfiguration.APPLICATION_TITLE} precisa ser atualizado. Instale a versão mais recente e abra o aplicativo novamente.",
                Location = new Point(12, 12),
                Size = new Size(356, 50)
            });

            // CancelButton lets Esc give the same Cancel result as the Fechar button.
            var btnClose = new Button { Text = "Fechar", DialogResult = DialogResult.Cancel, Location = new Point(283, 72), Size = new Size(85, 28) };
            this.Controls.Add(btnClose);
            this.CancelButton = btnClose;
        }
    }
}
