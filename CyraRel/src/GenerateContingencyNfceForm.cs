/*
 * Runs a modal dialog that produces an NFC-e in offline contingency mode and hands the outcome
 * back to the caller. The static ShowDialog seeds a cancelled response. Load then parses the JSON
 * request, checks the offline number and series, and loads the configured certificate file. If all
 * of that succeeds, generation starts at once; otherwise the user can pick a certificate and press
 * the action button. Generation runs on a BackgroundWorker, which builds the invoice, calls the
 * issuer's contingency operation and stores a response that the caller reads through the out
 * parameter.
 */
using RalsaZo.Business;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Sync;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.InvoiceIssuer.Business;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.ZenvoVo;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Sync;
using CyraRel.Models;
using CyraRel.Models.Security.Certificates;
using CyraRel.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using IInvoiceIssuerLogger = RalsaZo.Interfaces.Logging.ILogger;
using InvoiceIssuerBusiness = RalsaZo.InvoiceIssuer.Business.InvoiceIssuerBusiness;

namespace CyraRel
{
    public class GenerateContingencyNfceForm : Form
    {
        private GroupBox pnlButtons;
        private Button btnAction;
        private Button btnCancel;
        private Button btnSelectCertificate;
        private RadioButton radTypeA3;
        private RadioButton radTypeA1;
        private GroupBox pnlCertificate;
        private Label label1;
        private Label lblNfeType;
        private Panel panel1;
        private GroupBox pnlSelectedCertficate;
        private PictureBox pictureBox2;
        private Label lblName;
        private Label lblStatus;
        private Label label2;
        private ProgressBar pBarStatus;
        private PictureBox pictureAppLogo;
        /// <summary>
        /// Replaced in Load by the object parsed from its own RequestString, so the worker reads
        /// the parsed request, not the one the caller passed in.
        /// </summary>
        private GenerateContingencyNfceRequest ServiceRequest { get; set; }
        private GenerateContingencyNfceResponse ServiceResponse { get; set; }
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
        /// <summary>
        /// Set by Load from the configured file or by SelectCertificate, and read later on the
        /// worker thread; DoWork throws if it is still null.
        /// </summary>
        private ICertificate selectedCertificate = null;
        private IContainer components = null;
        /// <summary>
        /// The progress bar covers 0 to 100 and stays hidden until BeforeAction shows it; the
        /// worker only reports 100.
        /// </summary>
        public GenerateContingencyNfceForm()
        {
            InitializeComponent();

            this.Text = appGlobalConfiguration.APPLICATION_TITLE;
            this.Icon = appGlobalConfiguration.APP_ICO;
            pictureAppLogo.Image = appGlobalConfiguration.APP_LOGO_BIG;

            StartPosition = FormStartPosition.CenterScreen;

            lblStatus.Text = string.Empty;
            pBarStatus.Visible = false;
            pBarStatus.Minimum = 0;
            pBarStatus.Maximum = 100;
        }

        /// <summary>
        /// The response starts as "Processo cancelado" so that any path that closes without
        /// assigning one, such as an early return, still yields a failure. DialogResult.OK is set
        /// only when the worker completes without an exception, so callers should still check the
        /// response's success flag.
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, GenerateContingencyNfceRequest serviceRequest, out GenerateContingencyNfceResponse serviceResponse)
        {
            var form = new GenerateContingencyNfceForm();
            form.ServiceRequest = serviceRequest;
            form.ServiceResponse = new GenerateContingencyNfceResponse(new BaseResponse(success: false, message: "Processo cancelado"));
            form.Focus();
            var dialogResult = form.ShowDialog(owner);
            serviceResponse = form.ServiceResponse;
            return dialogResult;
        }

        private void GenerateContingencyNfceForm_Load(object sender, EventArgs e)
        {
            var request = this.ServiceRequest;
            btnAction.Visible = false;
            pnlSelectedCertficate.Visible = false;

            // Without a request string there is nothing to parse, so the dialog closes with Cancel
            // and the reason in the response.
            if (string.IsNullOrEmpty(request.RequestString))
            {
                this.ServiceResponse = new GenerateContingencyNfceResponse(new BaseResponse(success: false, message: "RequestString não informado"));
                UtilsDesktop.ShowCriticalError(this, "RequestString não informado.", null, MethodBase.GetCurrentMethod());
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }

            // Dates in the JSON must use the day-first format dd/MM/yyyy HH:mm:ss; a value such as
            // 05/03/2024 14:30:00 is read as 5 March.
            var parsedRequest = JsonConvert.DeserializeObject<GenerateContingencyNfceRequest>(request.RequestString, new IsoDateTimeConverter() { DateTimeFormat = "dd/MM/yyyy HH:mm:ss" });
            this.ServiceRequest = parsedRequest;

            // Obtém as configurações para emissão de nota em modo offline
            lblNfeType.Text = "NFC-e (Nota Fiscal Consumidor)";
            // The user may enable offline emission in ConfigForm from here. The settings are read
            // again on the next check, so a fix made in that form lets the process continue.
            if (!UtilsConfiguration.NFceOfflineEnabled)
            {
                if (UtilsDesktop.ShowQuestionOKCancel(this, "A emissão de NFC-e no modo offline não está habilitada, deseja configura-la?"))
                    ConfigForm.ShowDialog(this, ConfigForm.Modes.Normal);
            }
            // A stored number or series of zero counts as unconfigured, even when offline mode is
            // on.
            if (!UtilsConfiguration.NFceOfflineEnabled || UtilsConfiguration.NfceOfflineNumber == 0 || UtilsConfiguration.NfceOfflineSerie == 0)
            {
                this.ServiceResponse = new GenerateContingencyNfceResponse(new BaseResponse(success: false, message: $"A emissão de NFC-e não está configurada no {this.appGlobalConfiguration.APPLICATION_TITLE}, o processo foi cancelado"));
                UtilsDesktop.ShowMessageBoxError(this, "A emissão de NFC-e não está configurada corretamente, o processo será cancelado", null, MethodBase.GetCurrentMethod());
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }

            var filepath = UtilsConfiguration.NfceOfflineCertificatePath;
            var password = UtilsConfiguration.NfceOfflineCertificatePassword;

            // With no configured path or a missing file, Load stops here with the action button
            // and certificate panel hidden. The user then has to choose a certificate through the
            // selector button, and nothing starts automatically.
            if (filepath == null) return;
            if (!System.IO.File.Exists(filepath)) return;

            // The configured file is loaded as an A1 certificate, and the A1 radio is checked to
            // match. A wrong password or unreadable file closes the dialog with Cancel and the reason.
            try
            {
                selectedCertificate = new RalsaZo.InvoiceIssuer.Models.Security.Certificates.PKCS12Certificate { X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(filepath, password), Password = password, CertificatePath = filepath };
            }
            catch (Exception ex)
            {
                this.ServiceResponse = new GenerateContingencyNfceResponse(new BaseResponse(success: false, message: ex.Message));
                UtilsDesktop.ShowCriticalError(this, ex.Message, ex, MethodBase.GetCurrentMethod());
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }
            // Keeps the radio buttons consistent with the loaded file, so a later manual selection
            // defaults to A1.
            radTypeA1.Checked = true;

            btnCancel.Visible = true;
            btnAction.Visible = true;
            pnlSelectedCertficate.Visible = true;
            lblStatus.Text = string.Empty;

            var certificateInfo = new CertificateInfo(selectedCertificate.X509Certificate);
            lblName.Text = certificateInfo.ShortName;

            // Starts generation straight away; the user is not asked to confirm when the
            // configured certificate loads.
            DoAction();
        }

        /// <summary>
        /// Hides the action controls while the picker is open, so a half-finished selection cannot
        /// be submitted. On a null result or an exception, only Cancel stays visible and the
        /// certificate is cleared.
        /// </summary>
        private void SelectCertificate()
        {
            btnCancel.Visible = false;
            btnAction.Visible = false;
            pnlSelectedCertficate.Visible = false;
            lblStatus.Text = string.Empty;
            this.selectedCertificate = null;
            try
            {
                // The certificate kind comes from the radio buttons: A3 when that option is
                // checked, A1 otherwise.
                var certificateType = radTypeA3.Checked ? CertificateTypeEnum.A3 : CertificateTypeEnum.A1;
                
                selectedCertificate = UtilsDesktop.SelectCertificate(this, certificateType, false);
                if (selectedCertificate == null)
                {
                    btnCancel.Visible = true;
                    btnAction.Visible = false;
                    pnlSelectedCertficate.Visible = false;
                    lblStatus.Text = string.Empty;
                    UtilsDesktop.ShowMessageBoxError(this, "Certificado não selecionado", null, MethodBase.GetCurrentMethod());
                    return;
                }

                btnCancel.Visible = true;
                btnAction.Visible = true;
                pnlSelectedCertficate.Visible = true;
                lblStatus.Text = string.Empty;

                var certificateInfo = new CertificateInfo(selectedCertificate.X509Certificate);
                lblName.Text = certificateInfo.ShortName;
            }
            catch (Exception ex)
            {
                selectedCertificate = null;
                btnCancel.Visible = true;
                btnAction.Visible = false;
                pnlSelectedCertficate.Visible = false;
                lblStatus.Text = string.Empty;
                UtilsDesktop.ShowCustomErrorOrMessageBoxError(this, ex.Message, ex, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// The catch only covers failures in setting up and starting the worker. Exceptions thrown
        /// inside DoWork reach RunWorkerCompleted as e.Error instead.
        /// </summary>
        private void DoAction()
        {
            BeforeAction();
            try
            {
                // RunWorkerAsync returns at once, so the using block ends while the work is still
                // queued. Results come back only through the attached handlers.
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.WorkerReportsProgress = true;
                    worker.ProgressChanged += workerGenerateContingencyNfce_ProgressChanged;
                    worker.RunWorkerCompleted += workerGenerateContingencyNfce_RunWorkerCompleted;
                    worker.DoWork += workerGenerateContingencyNfce_DoWork;
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                UtilsDesktop.ShowMessageBoxError(this, $"Erro ao iniciar o processo de envio -- {ex.Message}", ex, MethodBase.GetCurrentMethod());
                AfterAction(success: false);
            }
        }

        /// <summary>
        /// Locks the certificate panel and both buttons so that a second run cannot start while one
        /// is in progress.
        /// </summary>
        private void BeforeAction()
        {
            lblStatus.Text = "Inicializando...";
            pnlCertificate.Enabled = false;
            btnAction.Enabled = false;
            btnCancel.Enabled = false;
            pBarStatus.Value = 0;
            pBarStatus.Visible = true;
        }

        /// <summary>
        /// Controls are restored only on failure, so the user can retry or cancel. On success the
        /// completed handler closes the form, so nothing needs re-enabling.
        /// </summary>
        private void AfterAction(bool success)
        {
            if (!success)
            {
                lblStatus.Text = string.Empty;
                pnlCertificate.Enabled = true;
                btnAction.Enabled = true;
                btnCancel.Enabled = true;
                pBarStatus.Visible = false;
            }
        }

        /// <summary>
        /// Runs on a worker thread, so it must not touch controls. Progress goes through
        /// ReportProgress, and the response is returned in e.Result for the completed handler.
        /// </summary>
        private void workerGenerateContingencyNfce_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;

            if (selectedCertificate == null)
                throw new InvalidOperationException("Certificado não selecionado");


            var operation = ServiceRequest.Operation;
            var pdv = ServiceRequest.Pdv;
            // The install attributes, logger and both business objects are built from the
            // request's own data rather than from form state.
            var attributes = InstallAttributes.CreateFake(this.ServiceRequest.OmegaID);
            var logger = Utils.Log.GetLogger(attributes.ClientId);
            var business = new InvoiceBusiness(attributes, logger);

            var client = operation.Client;
            var company = this.ServiceRequest.Company;
            var address = company.BillingAddressInvoice;
            var syncBusiness = new SyncBusiness(attributes, logger);
            // Turns the POS operation into a coupon using the billing address of the request's
            // company.
            Coupon coupon = syncBusiness.ConvertOperationToCoupon(operation, pdv, address);

            // O coupon é um OrderNfe (interface ZenvoVo)
            Order order = (Order)coupon;

            // Dados da nota gerada, deve ser uma nota generica (NFC-e ou NF-e)
            var invoiceNumber = UtilsConfiguration.NfceOfflineNumber + 1;
            // The series is passed on as text, for example series 1 becomes "1", while the stored
            // number is incremented.
            var invoiceSerie = UtilsConfiguration.NfceOfflineSerie;
            var emissionCode = ServiceRequest.EmissionCode;
            var additionalInformation = ServiceRequest.AdditionalInformation;
            var contingencyDate = ServiceRequest.ContigencyDate;
            var contingencyReason = ServiceRequest.ContigencyReason;
            var isProduction = ServiceRequest.IsProduction;
            var modelId = InvoiceModelEnum.NFCe;
            // The tax, IBPT and transaction-nature lists from the request are converted into the
            // interface types that BuildInvoiceAutonomus expects.
            IList<ITaxCalcInvoice> taxCalcInvoice = business.CastITaxCalculationInvoice(ServiceRequest.ListTaxCalc);
            IList<ITaxIBPTInvoice> taxIBPTInvoice = business.CastITaxIBPTInvoice(ServiceRequest.ListTaxIBPT);
            var tnatInvoice = business.CastITransactionNatureInvoice(ServiceRequest.ListTransactionNature);
            var tnatCfopInvoice = business.CastITransactionNatureTaxCfopInvoice(ServiceRequest.ListTransactionNatureTaxCFOP);
            var tnatCfopItemInvoice = business.CastITransactionNatureTaxCfopItemInvoice(ServiceRequest.ListTransactionNatureTaxCFOPItem);

            // Both issuer loggers are requested with 0, unlike the business logger, which uses the
            // client id.
            var issuerApi = new SoapClient(Utils.Log.GetLoggerInvoiceIssuer(0));
            var issuer = new ProviderService(issuerApi);
            var issuerBus = new InvoiceIssuerBusiness(issuer, Utils.Log.GetLoggerInvoiceIssuer(0));

            // Cria a nota - com dados da operação recebidos
            var invoice = business.BuildInvoiceAutonomus(InvoiceGenerationModeEnum.New, modelId, InvoiceOriginEnum.Pos, order,
                invoiceNumber, invoiceSerie.ToString(), client, company, taxCalcInvoice, tnatCfopInvoice,
                tnatInvoice, tnatCfopItemInvoice, taxIBPTInvoice, emissionCode, null, additionalInformation: additionalInformation,
                contingencyDateTime: contingencyDate, contingencyReason: contingencyReason);

            // A nota recebida no contingência recebe a data de emissão igual ao da contingência, dessa forma, vai cair
            // na SEFAZ da contingência mesmo que o link offline tenha queda de energia ou da máquina
            invoice.IssueDate = invoice.ContingencyDate;

            // take the last id and increase, when emit the series will be increased
            UtilsConfiguration.NfceOfflineNumber = invoiceNumber;

            // The NFC-e QR code token id and CSC come from the request's company and are copied
            // onto the invoice before it is serialized.
            invoice.QRCodeTokenID = company.QRCodeNfceTokenID;
            invoice.QRCodeTokenCsc = company.QRCodeNfceTokenCsc;

            var invoiceRequest = new RequestInvoice();
            // Deserializa o invoice to RalsaZo.InvoiceIssuer.Models.Fiscal.Invoice, pois estavam com problema de tipagem na mesma classe
            invoiceRequest.invoice = JsonConvert.DeserializeObject<RalsaZo.InvoiceIssuer.Models.Fiscal.Invoice>(JsonConvert.SerializeObject(invoice));
            // The tax matrix is filled by the same JSON round trip, so only properties whose names
            // match between the two types carry values.
            invoiceRequest.invoice.taxMatrix = JsonConvert.DeserializeObject<List<TaxMatrix>>(JsonConvert.SerializeObject(taxCalcInvoice));

            // The request's IsProduction flag picks production; otherwise the homologation
            // environment is used.
            invoiceRequest.invoice.Environment = isProduction ? RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration.EnumEnvironment.Production : RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration.EnumEnvironment.Homologation;

            invoiceRequest.certificate = selectedCertificate;


            
            // Blocking on the async call is acceptable here because this runs on the worker
            // thread, not the UI thread.
            var soapResponse = issuerBus.GenerateContingencyAsync(null, invoiceRequest).GetAwaiter().GetResult();
            var response = new GenerateContingencyNfceResponse();

            // The returned XML is stored in base64 on the local invoice, which is then serialized
            // into InvoiceJson.
            var strXml = soapResponse.invoice.Xml;
            invoice.Xml = Parser.ToBase64(strXml);

            response.success = soapResponse.success;
            // InvoiceID is left at 0. InvoiceNumber is taken from the SOAP result, falling back to
            // 0 when it is null, while the message shows the locally computed number and series.
            response.InvoiceID = 0;
            response.InvoiceModelID = (int)modelId;
            response.InvoiceNumber = soapResponse.invoiceNumber.GetValueOrDefault();
            response.InvoiceSerie = invoice.InvoiceSerie;
            response.InvoiceJson = JsonConvert.SerializeObject(invoice);
            response.Html = soapResponse.danfe;
            response.message = $"NFCe gerada em contingência no modo offline -- Invoice: (número={invoiceNumber}, série={invoiceSerie})";

            // Raised on the UI thread, where it fills the bar and shows "Finalizado" just before
            // completion.
            worker.ReportProgress(100, "Finalizado");

            e.Result = response;
        }

        private void workerGenerateContingencyNfce_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pBarStatus.Value = e.ProgressPercentage;
            // A null UserState clears the label instead of showing text.
            lblStatus.Text = e.UserState == null ? null : e.UserState.ToString();
        }

        private void workerGenerateContingencyNfce_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On an exception the dialog stays open with the controls re-enabled, and
            // ServiceResponse keeps its earlier cancelled value, so the user can retry or cancel.
            if (e.Error != null)
            {
                UtilsDesktop.ShowCustomErrorOrCriticalError(this, $"Erro de geração da nota em modo offline: {e.Error.Message}", e.Error, MethodBase.GetCurrentMethod());
                AfterAction(success: false);
                return;
            }

            var serviceResponse = (GenerateContingencyNfceResponse)e.Result;
            // The form closes with OK whether or not the SOAP result reported success; the
            // caller's response carries that flag.
            AfterAction(success: serviceResponse.success);
            this.ServiceResponse = serviceResponse;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Writes the message and details to the information log, tagged with this method.
        /// </summary>
        private void OnLog(MethodBase method, string message, string details)
        {
            Utils.Log.WriteInformation(message, MethodBase.GetCurrentMethod(), details);
        }

        /// <summary>
        /// Stores the same cancelled response that ShowDialog starts with, then closes with Cancel.
        /// </summary>
        private void Cancel()
        {
            this.ServiceResponse = new GenerateContingencyNfceResponse(new BaseResponse(success: false, message: "Processo cancelado"));
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #region Form actions

        private void btnAction_Click(object sender, EventArgs e)
        {
            DoAction();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        private void btnSelectCertificate_Click(object sender, EventArgs e)
        {
            SelectCertificate();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout starts with A3 checked and the status label holding placeholder text, which
        /// the constructor clears. With ControlBox off there is no title-bar close, so the dialog
        /// ends only through Cancel or the code paths that call Close.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlButtons = new System.Windows.Forms.GroupBox();
            this.pBarStatus = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnAction = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSelectCertificate = new System.Windows.Forms.Button();
            this.radTypeA3 = new System.Windows.Forms.RadioButton();
            this.radTypeA1 = new System.Windows.Forms.RadioButton();
            this.pnlCertificate = new System.Windows.Forms.GroupBox();
            this.pnlSelectedCertficate = new System.Windows.Forms.GroupBox();
            this.lblName = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblNfeType = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureAppLogo = new System.Windows.Forms.PictureBox();
            this.pnlButtons.SuspendLayout();
            this.pnlCertificate.SuspendLayout();
            this.pnlSelectedCertficate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureAppLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.pBarStatus);
            this.pnlButtons.Controls.Add(this.lblStatus);
            this.pnlButtons.Controls.Add(this.btnAction);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 330);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(500, 53);
            this.pnlButtons.TabIndex = 5;
            this.pnlButtons.TabStop = false;
            // 
            // pBarStatus
            // 
            this.pBarStatus.Location = new System.Drawing.Point(15, 33);
            this.pBarStatus.Name = "pBarStatus";
            this.pBarStatus.Size = new System.Drawing.Size(211, 11);
            this.pBarStatus.TabIndex = 3;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.Location = new System.Drawing.Point(12, 14);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(255, 13);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "[status]";
            // 
            // btnAction
            // 
            this.btnAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAction.Image = Resources.confirm_16x16;
            this.btnAction.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAction.Location = new System.Drawing.Point(273, 15);
            this.btnAction.Name = "btnAction";
            this.btnAction.Size = new System.Drawing.Size(109, 28);
            this.btnAction.TabIndex = 1;
            this.btnAction.Text = "Gerar nota";
            this.btnAction.UseVisualStyleBackColor = true;
            this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Image = Resources.cancel_16x16;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(388, 15);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(99, 28);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancelar";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSelectCertificate
            // 
            this.btnSelectCertificate.Location = new System.Drawing.Point(156, 56);
            this.btnSelectCertificate.Name = "btnSelectCertificate";
            this.btnSelectCertificate.Size = new System.Drawing.Size(142, 34);
            this.btnSelectCertificate.TabIndex = 6;
            this.btnSelectCertificate.Text = "Selecionar certificado...";
            this.btnSelectCertificate.UseVisualStyleBackColor = true;
            this.btnSelectCertificate.Click += new System.EventHandler(this.btnSelectCertificate_Click);
            // 
            // radTypeA3
            // 
            this.radTypeA3.AutoSize = true;
            this.radTypeA3.Checked = true;
            this.radTypeA3.Location = new System.Drawing.Point(24, 31);
            this.radTypeA3.Name = "radTypeA3";
            this.radTypeA3.Size = new System.Drawing.Size(78, 17);
            this.radTypeA3.TabIndex = 7;
            this.radTypeA3.TabStop = true;
            this.radTypeA3.Text = "A3 (Token)";
            this.radTypeA3.UseVisualStyleBackColor = true;
            // 
            // radTypeA1
            // 
            this.radTypeA1.AutoSize = true;
            this.radTypeA1.Location = new System.Drawing.Point(24, 65);
            this.radTypeA1.Name = "radTypeA1";
            this.radTypeA1.Size = new System.Drawing.Size(83, 17);
            this.radTypeA1.TabIndex = 7;
            this.radTypeA1.Text = "A1 (Arquivo)";
            this.radTypeA1.UseVisualStyleBackColor = true;
            // 
            // pnlCertificate
            // 
            this.pnlCertificate.Controls.Add(this.pnlSelectedCertficate);
            this.pnlCertificate.Controls.Add(this.radTypeA3);
            this.pnlCertificate.Controls.Add(this.btnSelectCertificate);
            this.pnlCertificate.Controls.Add(this.radTypeA1);
            this.pnlCertificate.Location = new System.Drawing.Point(15, 125);
            this.pnlCertificate.Name = "pnlCertificate";
            this.pnlCertificate.Size = new System.Drawing.Size(472, 192);
            this.pnlCertificate.TabIndex = 8;
            this.pnlCertificate.TabStop = false;
            this.pnlCertificate.Text = "Tipo de certificado";
            // 
            // pnlSelectedCertficate
            // 
            this.pnlSelectedCertficate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSelectedCertficate.Controls.Add(this.lblName);
            this.pnlSelectedCertficate.Controls.Add(this.pictureBox2);
            this.pnlSelectedCertficate.Location = new System.Drawing.Point(24, 107);
            this.pnlSelectedCertficate.Name = "pnlSelectedCertficate";
            this.pnlSelectedCertficate.Size = new System.Drawing.Size(428, 66);
            this.pnlSelectedCertficate.TabIndex = 8;
            this.pnlSelectedCertficate.TabStop = false;
            this.pnlSelectedCertficate.Text = "Certificado";
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblName.Location = new System.Drawing.Point(53, 18);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(369, 44);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "[name]";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Resources.certificate_32x32;
            this.pictureBox2.Location = new System.Drawing.Point(6, 19);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(39, 32);
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Tipo de Nota:";
            // 
            // lblNfeType
            // 
            this.lblNfeType.AutoSize = true;
            this.lblNfeType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNfeType.Location = new System.Drawing.Point(90, 91);
            this.lblNfeType.Name = "lblNfeType";
            this.lblNfeType.Size = new System.Drawing.Size(41, 13);
            this.lblNfeType.TabIndex = 10;
            this.lblNfeType.Text = "label2";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.DarkGray;
            this.panel1.Location = new System.Drawing.Point(0, 66);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(500, 2);
            this.panel1.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 47);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(226, 14);
            this.label2.TabIndex = 13;
            this.label2.Text = "Emissor de Nota Fiscal Eletrônica";
            // 
            // pictureAppLogo
            // 
            this.pictureAppLogo.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.pictureAppLogo.Image = Resources.placeholder_130x60;
            this.pictureAppLogo.Location = new System.Drawing.Point(366, 2);
            this.pictureAppLogo.Name = "pictureAppLogo";
            this.pictureAppLogo.Size = new System.Drawing.Size(130, 60);
            this.pictureAppLogo.TabIndex = 14;
            this.pictureAppLogo.TabStop = false;
            // 
            // GenerateContingencyNfceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(500, 383);
            this.ControlBox = false;
            this.Controls.Add(this.pictureAppLogo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblNfeType);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlCertificate);
            this.Controls.Add(this.pnlButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GenerateContingencyNfceForm";
            this.Text = "Emissor de Nota Fiscal Eletrônica";
            this.Load += new System.EventHandler(this.GenerateContingencyNfceForm_Load);
            this.pnlButtons.ResumeLayout(false);
            this.pnlCertificate.ResumeLayout(false);
            this.pnlCertificate.PerformLayout();
            this.pnlSelectedCertficate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureAppLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
