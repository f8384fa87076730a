/*
 * Base dialog for fiscal actions that need a digital certificate: a subclass supplies the document
 * text, the action caption and the body height, and implements Execute. The caller must set
 * ServiceRequest and ServiceResponse before showing the dialog, because certificate lookups read
 * ServiceRequest and Cancel and Fail write into ServiceResponse. Picking or restoring a
 * certificate through ShowCertificate reveals the action button. Clicking it saves the certificate
 * if asked, then DoAction runs BeforeExecute on the UI thread and Execute on a BackgroundWorker. A
 * successful run replaces ServiceResponse and closes with OK, while an error re-enables the form
 * for another try.
 */
using CyraRel.Models;
using CyraRel.Properties;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.InvoiceIssuer.Business;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Base of the fiscal dialogs of CancelForm, SkipNumberForm, NFeForm and GetCertificateInfo, laid out like SendForm:
    /// certificate type (A3/A1), the chosen certificate (the one saved for the installation is used at once), status and
    /// the action run on a worker; the dialog closes with OK and the response once the action ends
    /// </summary>
    public abstract class FiscalDocumentForm : Form
    {
        /// <summary>
        /// Initialized before the constructor body runs, which reads its logo, title and icon.
        /// </summary>
        protected AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
        /// <summary>
        /// Set only through ShowCertificate. Null means nothing is chosen, which keeps btnAction
        /// hidden and makes the worker throw.
        /// </summary>
        protected ICertificate selectedCertificate = null;
        /// <summary>
        /// Cancel and Fail change fields of the existing object instead of assigning a new one, so
        /// it must be non-null before they run. A successful run replaces it with Execute's result.
        /// </summary>
        protected BaseResponse ServiceResponse { get; set; }
        protected BaseRequest ServiceRequest { get; set; }

        protected Label lblNfeType = new Label { Location = new Point(90, 80), AutoSize = true, Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold) };
        /// <summary>
        /// Starts with zero height; the constructor sets it from bodyHeight, and the certificate
        /// box is placed below it.
        /// </summary>
        protected Panel pnlBody = new Panel { Location = new Point(12, 100), Size = new Size(476, 0) };
        protected GroupBox pnlCertificate = new GroupBox { Text = "Tipo de certificado", Size = new Size(472, 150) };
        protected RadioButton radTypeA3 = new RadioButton { Name = "radTypeA3", Text = "A3 (Token)", Checked = true, Location = new Point(24, 24), AutoSize = true };
        protected RadioButton radTypeA1 = new RadioButton { Name = "radTypeA1", Text = "A1 (Arquivo)", Location = new Point(24, 50), AutoSize = true };
        protected Button btnSelectCertificate = new Button { Name = "btnSelectCertificate", Text = "Selecionar certificado...", Location = new Point(156, 28), Size = new Size(142, 34) };
        protected CheckBox chkSaveCertificate = new CheckBox { Name = "chkSaveCertificate", Text = "Lembrar certificado", Location = new Point(310, 36), AutoSize = true };
        protected GroupBox pnlSelectedCertficate = new GroupBox { Text = "Certificado", Location = new Point(24, 76), Size = new Size(428, 60) };
        protected Label lblName = new Label { Name = "lblName", Location = new Point(53, 18), Size = new Size(369, 36) };
        protected Label lblStatus = new Label { Location = new Point(12, 14), Size = new Size(255, 13) };
        protected ProgressBar pBarStatus = new ProgressBar { Location = new Point(15, 33), Size = new Size(211, 11) };
        protected Button btnAction = new Button { Name = "btnAction", Image = Resources.confirm_16x16, ImageAlign = ContentAlignment.MiddleLeft, Location = new Point(273, 15), Size = new Size(109, 28) };
        protected Button btnCancel = new Button { Name = "btnCancel", Text = "Cancelar", Image = Resources.cancel_16x16, ImageAlign = ContentAlignment.MiddleLeft, Location = new Point(388, 15), Size = new Size(99, 28) };

        protected FiscalDocumentForm(string documentType, string actionText, int bodyHeight)
        {
            var pictureAppLogo = new PictureBox { Image = appGlobalConfiguration.APP_LOGO_BIG, Location = new Point(366, 2), Size = new Size(130, 60) };
            var label2 = new Label { Text = "Emissor de Nota Fiscal Eletrônica", Font = new Font("Verdana", 9F, FontStyle.Bold), Location = new Point(12, 47), AutoSize = true };
            var panel1 = new Panel { BackColor = Color.DarkGray, Location = new Point(0, 66), Size = new Size(500, 2) };
            var label1 = new Label { Text = "Tipo de Nota:", Location = new Point(12, 80), AutoSize = true };
            var pnlButtons = new GroupBox { Dock = DockStyle.Bottom, Height = 53 };
            var pictureBox2 = new PictureBox { Image = Resources.certificate_32x32, Location = new Point(6, 19), Size = new Size(39, 32) };

            lblNfeType.Text = documentType;
            btnAction.Text = actionText;
            // Height must be set before the next line, which places the certificate box 8 pixels
            // under pnlBody.Bottom. With bodyHeight 0, pnlBody ends at y 100, pnlCertificate
            // starts at y 108 and, being 150 high, ends at 258.
            pnlBody.Height = bodyHeight;
            pnlCertificate.Location = new Point(15, pnlBody.Bottom + 8);
            pnlSelectedCertficate.Controls.AddRange(new Control[] { lblName, pictureBox2 });
            pnlCertificate.Controls.AddRange(new Control[] { radTypeA3, radTypeA1, btnSelectCertificate, chkSaveCertificate, pnlSelectedCertficate });
            pnlButtons.Controls.AddRange(new Control[] { pBarStatus, lblStatus, btnAction, btnCancel });
            Controls.AddRange(new Control[] { pictureAppLogo, label2, panel1, label1, lblNfeType, pnlBody, pnlCertificate, pnlButtons });

            btnSelectCertificate.Click += (sender, e) => SelectCertificate();
            // Saving happens only on a manual click; the automatic start in UseSavedCertificate
            // goes straight to DoAction.
            btnAction.Click += (sender, e) => { SaveCertificate(); DoAction(); };
            btnCancel.Click += (sender, e) => Cancel();

            BackColor = Color.White;
            // Leaves 70 pixels below the certificate box, room for the 53-pixel docked button bar;
            // with bodyHeight 0 the client area is 500 by 328.
            ClientSize = new Size(500, pnlCertificate.Bottom + 70);
            ControlBox = false;
            MaximizeBox = MinimizeBox = false;
            Text = appGlobalConfiguration.APPLICATION_TITLE;
            Icon = appGlobalConfiguration.APP_ICO;
            StartPosition = FormStartPosition.CenterScreen;
            lblStatus.Text = string.Empty;
            pBarStatus.Visible = false;
            // The action stays hidden until ShowCertificate receives a certificate.
            btnAction.Visible = false;
            pnlSelectedCertficate.Visible = false;
        }

        /// <summary>
        /// Runs on the worker thread and gives the dialog's response
        /// </summary>
        protected abstract BaseResponse Execute(InvoiceIssuerBusiness invoiceIssuerBusiness);

        /// <summary>
        /// Runs on the UI thread before the worker starts: reads what Execute needs from the controls
        /// </summary>
        protected virtual void BeforeExecute()
        {
        }

        /// <summary>
        /// Uses the certificate saved for the installation and starts the action at once, as SendForm does
        /// </summary>
        protected void UseSavedCertificate()
        {
            // Reads ServiceRequest.installId, so the request has to be assigned first. With no
            // saved certificate the dialog waits for a manual choice.
            ICertificate savedCertificate = UtilsCertificate.GetSavedCertificate(ServiceRequest.installId);
            if (savedCertificate == null)
                return;

            ShowCertificate(savedCertificate);
            chkSaveCertificate.Checked = true;
            // Starts the run without a click. Because the remember box is ticked, a later click
            // after an error calls SaveCertificate again.
            DoAction();
        }

        protected void Fail(string message)
        {
            // Marks the current response as failed, shows the message, then closes with Cancel.
            ServiceResponse.success = false;
            ServiceResponse.message = message;
            UtilsDesktop.ShowCriticalError(this, message);
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected void ShowCertificate(ICertificate certificate)
        {
            // Passing null resets the dialog to no certificate: the action button and the
            // certificate panel hide, and the status text clears.
            selectedCertificate = certificate;
            btnCancel.Visible = true;
            btnAction.Visible = certificate != null;
            pnlSelectedCertficate.Visible = certificate != null;
            lblStatus.Text = string.Empty;
            if (certificate != null)
                lblName.Text = new CertificateInfo(certificate.X509Certificate).ShortName;
        }

        private void SelectCertificate()
        {
            // Clearing first means a failed or abandoned choice never leaves the previous
            // certificate selected.
            ShowCertificate(null);
            try
            {
                var certificateType = radTypeA3.Checked ? CertificateTypeEnum.A3 : CertificateTypeEnum.A1;
                // The selector may return null when nothing is picked, and the check below reports
                // that case.
                ShowCertificate(UtilsDesktop.SelectCertificate(this, certificateType, false));
                if (selectedCertificate == null)
                    UtilsDesktop.ShowMessageBoxError(this, "Certificado não selecionado");
            }
            catch (Exception ex)
            {
                ShowCertificate(null);
                UtilsDesktop.ShowCustomErrorOrMessageBoxError(this, ex.Message, ex);
            }
        }

        protected void SaveCertificate()
        {
            // Persists only when the user asked to remember it and a certificate is actually
            // chosen.
            if (chkSaveCertificate.Checked && selectedCertificate != null)
                UtilsCertificate.SaveSelectedCertificate(ServiceRequest.installId, ServiceRequest.installationDomain, selectedCertificate);
        }

        protected void DoAction()
        {
            // BeforeExecute must run here on the UI thread, because Execute runs on the worker and
            // must not touch controls.
            BeforeExecute();
            lblStatus.Text = "Inicializando...";
            // Locks every input, Cancel included, so the dialog cannot be changed or closed while
            // the worker runs.
            pnlBody.Enabled = pnlCertificate.Enabled = btnAction.Enabled = btnCancel.Enabled = false;
            pBarStatus.Value = 0;
            pBarStatus.Visible = true;

            using (BackgroundWorker worker = new BackgroundWorker())
            {
                worker.WorkerReportsProgress = true;
                // BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the thread
                // that called RunWorkerAsync, here the UI thread, so these handlers may update
                // controls. The 50% report carries no state, so it sets the status text to null.
                worker.ProgressChanged += (sender, e) => { pBarStatus.Value = e.ProgressPercentage; lblStatus.Text = e.UserState?.ToString(); };
                worker.RunWorkerCompleted += worker_RunWorkerCompleted;
                worker.DoWork += (sender, e) =>
                {
                    // An exception thrown inside DoWork is not raised here; it reaches
                    // worker_RunWorkerCompleted as e.Error.
                    if (selectedCertificate == null)
                        throw new InvalidOperationException("Certificado não selecionado");

                    ((BackgroundWorker)sender).ReportProgress(50);
                    var loggerInvoiceIssuer = Utils.Log.GetLoggerInvoiceIssuer(0);
                    // Each run builds a fresh issuer business over a SOAP client, with one logger
                    // shared by both, and Execute's return becomes e.Result.
                    e.Result = Execute(new InvoiceIssuerBusiness(new ProviderService(new SoapClient(loggerInvoiceIssuer)), loggerInvoiceIssuer, null));
                    ((BackgroundWorker)sender).ReportProgress(100, "Finalizado");
                };
                worker.RunWorkerAsync();
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error the dialog stays open with inputs re-enabled and ServiceResponse untouched,
            // so the user can pick another certificate and retry.
            if (e.Error != null)
            {
                UtilsDesktop.ShowCustomErrorOrCriticalError(this, string.Format("Erro no processo: {0}", e.Error.Message), e.Error, MethodBase.GetCurrentMethod());
                lblStatus.Text = string.Empty;
                pnlBody.Enabled = pnlCertificate.Enabled = btnAction.Enabled = btnCancel.Enabled = true;
                pBarStatus.Visible = false;
                return;
            }

            // Any run that ends without an exception closes with OK, including one whose response
            // reports failure.
            ServiceResponse = (BaseResponse)e.Result;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel()
        {
            // Reachable only while the controls are enabled, that is, before a run or after a
            // failed one.
            ServiceResponse.success = false;
            ServiceResponse.message = "Processo cancelado";
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Joins the issuer's error list, or its description when there is none
        /// </summary>
        protected static string Message(RalsaZo.InvoiceIssuer.Models.Fiscal.ResponseInvoice response)
        {
            // With errors null or empty the comparison is false and the description is returned;
            // two errors A and B are joined as A, a CRLF, then B.
            return response.errors?.Count > 0 ? string.Join("\r\n", response.errors.ConvertAll(error => error.message)) : response.description;
        }
    }
}
