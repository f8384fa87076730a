/*
 * Lets the user choose the IPv4 address and port of the local server that other points of sale on
 * the network connect to, and then starts that server. The address combo is filled from the
 * machine's IP addresses, and both inputs start from UtilsConfiguration. On OK the address is
 * checked, both values are saved, the main form starts the server when an instance exists, and a
 * success response replaces the cancelled one that ShowDialog sets at the start.
 */
using CyraRel.Models;
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Configura o IP e a porta do servidor local (acesso dos outros PDVs da rede) e o inicia
    /// </summary>
    public class ConfigLocalServerServiceForm : Form
    {
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
        /// <summary>
        /// Result handed back by ShowDialog: a cancelled response until OK succeeds.
        /// </summary>
        private ConfigureLocalServerResponse ServiceResponse { get; set; }
        private ComboBox cboLocalServerIp;
        private NumericUpDown numLocalServerPort;

        public ConfigLocalServerServiceForm()
        {
            this.Text = $"{appGlobalConfiguration.APPLICATION_TITLE} - Servidor local";
            this.Icon = appGlobalConfiguration.APP_ICO;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new Size(360, 120);

            this.Controls.Add(new Label { Text = "IP do servidor local", Location = new Point(12, 15), Size = new Size(140, 20) });
            cboLocalServerIp = new ComboBox { Location = new Point(158, 12), Width = 190 };
            cboLocalServerIp.Items.AddRange(RalsaZo.Library.Net.Util.GetIPAddressList(true, true, false).ToArray());
            // A saved address is used even if it is not in the list. With no saved address, the
            // first listed one is used, or empty text if the list is empty. The combo can be typed
            // in, so any text is possible here and is only checked on OK.
            cboLocalServerIp.Text = UtilsConfiguration.LocalServerIp ?? (cboLocalServerIp.Items.Count > 0 ? (string)cboLocalServerIp.Items[0] : string.Empty);
            this.Controls.Add(cboLocalServerIp);

            this.Controls.Add(new Label { Text = "Porta", Location = new Point(12, 47), Size = new Size(140, 20) });
            // Setting Value throws if the saved port is outside 1 to 65535.
            numLocalServerPort = new NumericUpDown { Location = new Point(158, 44), Width = 190, Minimum = 1, Maximum = 65535, Value = UtilsConfiguration.LocalServerPort };
            this.Controls.Add(numLocalServerPort);

            var btnOK = new Button { Text = "OK", Location = new Point(172, 82), Size = new Size(85, 28) };
            btnOK.Click += btnOK_Click;
            var btnCancel = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(263, 82), Size = new Size(85, 28) };
            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        public static DialogResult ShowDialog(IWin32Window owner, ConfigureLocalServerRequest serviceRequest, out ConfigureLocalServerResponse serviceResponse)
        {
            using (ConfigLocalServerServiceForm form = new ConfigLocalServerServiceForm())
            {
                form.ServiceResponse = new ConfigureLocalServerResponse(new BaseResponse(false, "Processo cancelado"));
                DialogResult dialogResult = form.ShowDialog(owner);
                serviceResponse = form.ServiceResponse;
                return dialogResult;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!IPAddress.TryParse(cboLocalServerIp.Text.Trim(), out IPAddress ip) || ip.AddressFamily != AddressFamily.InterNetwork)
            {
                UtilsDesktop.ShowMessageBoxError(this, "IP inválido");
                return;
            }

            // The parsed address is saved in its normalized text form instead of the raw text that
            // was typed.
            UtilsConfiguration.LocalServerIp = ip.ToString();
            UtilsConfiguration.LocalServerPort = (int)numLocalServerPort.Value;

            // The settings are saved before the server is started. With no main form instance they
            // are still saved, but no server is started.
            var mainForm = UtilsDesktop.GetMainFormInstance();
            if (mainForm != null)
                mainForm.StartLocalServer();

            this.ServiceResponse = new ConfigureLocalServerResponse { success = true, message = "OK" };
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
