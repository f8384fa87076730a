/*
 * Edits the application settings kept in UtilsConfiguration: the service port, the SAT device data
 * and the offline NFC-e options. The constructor builds every control in code and places each
 * label and input pair with AddField, which moves a shared vertical offset down for the next row.
 * Each input starts from the current setting. Only the OK button writes back: it copies every
 * field to UtilsConfiguration and closes with DialogResult.OK, while Cancel closes without writing
 * anything. ShowDialog creates the form, shows it and disposes it.
 */
using CyraRel.Models;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Configurações do aplicativo gravadas no registro (UtilsConfiguration)
    /// </summary>
    public class ConfigForm : Form
    {
        public enum Modes
        {
            Normal
        }

        /// <summary>
        /// Brand names offered in the SAT combo, after an empty first entry that means no brand.
        /// </summary>
        private static readonly string[] satBrands = { "Sweda", "Bematech", "Bematech Sat Go", "Elgin SAT I", "Elgin SAT II", "Elgin Smart Sat", "Elgin MFE", "Gertec", "Kryptus", "Urano", "Dimep", "Tanca", "Nitere", "Daruma", "Epson", "Control iD", "CS Devices" };

        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
        private Modes mode;
        private NumericUpDown numServicePort;
        private ComboBox cboSatBrand;
        private TextBox txtSatSerialNumber;
        private TextBox txtSatActivationCode;
        private TextBox txtSatVersion;
        private CheckBox chkNfceOfflineEnabled;
        private NumericUpDown numNfceOfflineSerie;
        private NumericUpDown numNfceOfflineNumber;
        private TextBox txtNfceOfflineCertificatePath;
        private TextBox txtNfceOfflineCertificatePassword;

        public ConfigForm(Modes mode)
        {
            this.mode = mode;

            this.Text = $"{appGlobalConfiguration.APPLICATION_TITLE} - Configurações";
            this.Icon = appGlobalConfiguration.APP_ICO;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new Size(420, 394);

            // Vertical offset shared by every AddField call; each call uses the current value for
            // its row and then adds 32.
            int top = 12;
            // Setting Value outside Minimum and Maximum throws ArgumentOutOfRangeException, so a
            // saved port outside 1 to 65535 would stop the form from being built.
            numServicePort = AddField(new NumericUpDown { Minimum = 1, Maximum = 65535, Value = UtilsConfiguration.ServicePort }, "Porta do serviço", ref top);
            cboSatBrand = AddField(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "Marca do SAT", ref top);
            cboSatBrand.Items.Add(string.Empty);
            cboSatBrand.Items.AddRange(satBrands);
            // A saved brand that is not in the list leaves nothing selected, and saving then
            // writes null. A null setting selects the empty entry.
            cboSatBrand.SelectedItem = UtilsConfiguration.SatBrand ?? string.Empty;
            txtSatSerialNumber = AddField(new TextBox { Text = UtilsConfiguration.SatSerialNumber }, "Número de série do SAT", ref top);
            txtSatActivationCode = AddField(new TextBox { Text = UtilsConfiguration.SatActivationCode }, "Código de ativação do SAT", ref top);
            txtSatVersion = AddField(new TextBox { Text = UtilsConfiguration.SatVersion }, "Versão do SAT", ref top);
            chkNfceOfflineEnabled = AddField(new CheckBox { Checked = UtilsConfiguration.NFceOfflineEnabled }, "NFC-e offline habilitada", ref top);
            // Minimum keeps its default of 0, so the offline series accepts 0 to 999, and the last
            // number accepts 0 to 999999999.
            numNfceOfflineSerie = AddField(new NumericUpDown { Maximum = 999, Value = UtilsConfiguration.NfceOfflineSerie }, "Série da NFC-e offline", ref top);
            numNfceOfflineNumber = AddField(new NumericUpDown { Maximum = 999999999, Value = UtilsConfiguration.NfceOfflineNumber }, "Último número da NFC-e offline", ref top);
            txtNfceOfflineCertificatePath = AddField(new TextBox { Name = "txtNfceOfflineCertificatePath", Text = UtilsConfiguration.NfceOfflineCertificatePath }, "Certificado da NFC-e offline", ref top);
            // The password is shown masked, is loaded as it is, and is saved without trimming so
            // that spaces are kept.
            txtNfceOfflineCertificatePassword = AddField(new TextBox { Name = "txtNfceOfflineCertificatePassword", Text = UtilsConfiguration.NfceOfflineCertificatePassword, UseSystemPasswordChar = true }, "Senha do certificado", ref top);

            // The buttons sit 8 pixels below the last row. With 10 rows, top ends at 12 + 320 =
            // 332, so the buttons start at 340 and end at 368, inside the 394-pixel client height.
            var btnOK = new Button { Text = "OK", Location = new Point(232, top + 8), Size = new Size(85, 28) };
            btnOK.Click += btnOK_Click;
            // Because this button has DialogResult.Cancel, clicking it closes the modal form
            // directly without any handler.
            var btnCancel = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(323, top + 8), Size = new Size(85, 28) };
            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
            // Enter triggers OK, which saves. Esc triggers Cancel, which does not save.
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        public static DialogResult ShowDialog(IWin32Window owner, Modes mode)
        {
            using (ConfigForm configForm = new ConfigForm(mode))
                return configForm.ShowDialog(owner);
        }

        /// <summary>
        /// Places the label at x 12 and the control at x 208 with a width of 200, adds both to the
        /// form, and moves top down by one 32-pixel row. The control is returned with its type
        /// intact, so the caller can keep it in a typed field.
        /// </summary>
        private T AddField<T>(T control, string label, ref int top) where T : Control
        {
            this.Controls.Add(new Label { Text = label, Location = new Point(12, top + 3), Size = new Size(190, 20) });
            control.Location = new Point(208, top);
            control.Width = 200;
            this.Controls.Add(control);
            top += 32;
            return control;
        }

        /// <summary>
        /// Settings are written one by one. If a setter throws, the ones already written stay
        /// saved, the error is shown, and the form stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The numeric values come back as decimal and are cast to the setting types: the
                // port and series to int, the last number to long.
                UtilsConfiguration.ServicePort = (int)numServicePort.Value;
                UtilsConfiguration.SatBrand = (string)cboSatBrand.SelectedItem;
                UtilsConfiguration.SatSerialNumber = txtSatSerialNumber.Text.Trim();
                UtilsConfiguration.SatActivationCode = txtSatActivationCode.Text.Trim();
                UtilsConfiguration.SatVersion = txtSatVersion.Text.Trim();
                UtilsConfiguration.NFceOfflineEnabled = chkNfceOfflineEnabled.Checked;
                UtilsConfiguration.NfceOfflineSerie = (int)numNfceOfflineSerie.Value;
                UtilsConfiguration.NfceOfflineNumber = (long)numNfceOfflineNumber.Value;
                UtilsConfiguration.NfceOfflineCertificatePath = txtNfceOfflineCertificatePath.Text.Trim();
                UtilsConfiguration.NfceOfflineCertificatePassword = txtNfceOfflineCertificatePassword.Text;

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                UtilsDesktop.ShowMessageBoxError(this, $"Erro ao gravar as configurações -- {ex.Message}", ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
    }
}
