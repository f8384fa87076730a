/*
 * Runs the issue of one fiscal invoice as a modal dialog: the static ShowDialog passes in a
 * request and returns a SendResponse through its out parameter. Load deserializes the JSON payload
 * into requestInvoice, shows the invoice type and picks a route: SAT for an NFC-e whose company
 * address has state code 35, otherwise a certificate-signed send that starts at once when a saved
 * certificate exists. DoAction runs workerSend_DoWork on a BackgroundWorker, which issues the
 * invoice through InvoiceIssuerBusiness or the SAT device and fills ServiceResponse, including a
 * JSON-serialized ZenvoVoHelper.SendResponse. The completion handler stores the result and closes
 * with OK, while the cancel and validation paths close with Cancel.
 */
using CyraRel.Models;
using CyraRel.ZenvoVoHelper;
using CyraRel.Utils;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Text;
using RalsaZo.Interfaces.Security.Certificates;
using System.IO;
using System.Reflection;
using RalsaZo.Library.SAT;
using RalsaZo.Library.SAT.Models;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Business;

namespace CyraRel
{
    public partial class SendForm : Form
    {
        /// <summary>
        /// Caller's request. Load reads its ZenvoVoSendRequest JSON, and btnAction_Click reads its
        /// installId and installationDomain to save the certificate choice.
        /// </summary>
        private Models.SendRequest ServiceRequest { get; set; }
        /// <summary>
        /// Result returned by ShowDialog. It starts as a cancelled response and is replaced or
        /// updated by Load errors, Cancel, the worker and the completion handler. The worker writes
        /// it on the background thread before the completion handler reads e.Result.
        /// </summary>
        private Models.SendResponse ServiceResponse { get; set; }
        /// <summary>
        /// Deserialized invoice request shared by Load and the worker. The worker adds the
        /// certificate or the SAT settings to it, and on the inquiry route replaces its invoice
        /// before calling the issuer again.
        /// </summary>
        private RequestInvoice requestInvoice { get; set; }
        /// <summary>
        /// Set once in Load. Both Load and workerSend_DoWork branch on it, so it must be decided
        /// before DoAction runs.
        /// </summary>
        private bool isSAT { get; set; }

        /// <summary>
        /// Invoice id taken from the payload. Only the SAT branch uses it, and a null becomes 0 in
        /// the response. The other routes take the id from the invoice the issuer returns.
        /// </summary>
        private int? invoiceId { get; set; }

        public SendForm()
        {
            // Must come before the lines below, because they use controls created there.
            InitializeComponent();

            this.Text = appGlobalConfiguration.APPLICATION_TITLE;
            this.Icon = appGlobalConfiguration.APP_ICO;
            this.pictureAppLogo.Image = appGlobalConfiguration.APP_LOGO_BIG;
            this.StartPosition = FormStartPosition.CenterScreen;
            // The status label and progress bar stay empty and hidden until BeforeAction shows
            // them.
            this.lblStatus.Text = string.Empty;
            this.pBarStatus.Visible = false;
        }

        /// <summary>
        /// Wraps the instance ShowDialog so that callers get the response through an out parameter.
        /// DialogResult.OK only means the worker finished without throwing, so the caller must
        /// still check the returned response's success flag.
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, Models.SendRequest serviceRequest, out Models.SendResponse serviceResponse)
        {
            SendForm frmSend = new SendForm();
            frmSend.ServiceRequest = serviceRequest;
            // A preset cancel response. Any close path that does not replace it reports "Processo
            // cancelado" to the caller. The form has no control box, so the window cannot be
            // closed from its title bar.
            frmSend.ServiceResponse = new Models.SendResponse(new Models.BaseResponse(false, "Processo cancelado"));
            frmSend.Focus();
            DialogResult dialogResult = frmSend.ShowDialog(owner);
            serviceResponse = frmSend.ServiceResponse;

            return dialogResult;
        }
        /// <summary>
        /// Field initializers run before the constructor body, so this configuration is ready when
        /// the constructor reads the title, icon and logo.
        /// </summary>
        private CyraRel.Models.AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
        /// <summary>
        /// Certificate for non-SAT sends. It is set from the saved choice in Load or by
        /// SelectCertificate, and is cleared whenever a selection fails.
        /// </summary>
        private RalsaZo.Interfaces.Security.Certificates.ICertificate selectedCertificate = null;

        #region [ Form ]

        private void SendForm_Load(object sender, EventArgs e)
        {
            Models.SendRequest sendRequest = this.ServiceRequest;

            // The send button and certificate panel stay hidden until a route is confirmed. Only a
            // valid SAT setup or a chosen certificate shows them.
            btnAction.Visible = false;
            pnlSelectedCertficate.Visible = false;

            // sb collects invalid-parameter messages. They are reported together only after
            // routing, at the end of Load.
            StringBuilder sb = new StringBuilder();
            string invoiceType = null;
            // With an empty payload there is nothing to send, so the dialog closes with Cancel and
            // gives the reason as the response.
            if (string.IsNullOrEmpty(sendRequest.ZenvoVoSendRequest))
            {
                ServiceResponse = new Models.SendResponse(new Models.BaseResponse(false, "SendRequest não informado."));
                UtilsDesktop.ShowCriticalError(this, "SendRequest não informado.");
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else
            {
                // The payload supplies requestInvoice, the SAT signature that is copied into it,
                // and the invoice id.
                ZenvoVoHelper.SendRequest rawRequest = JsonConvert.DeserializeObject<ZenvoVoHelper.SendRequest>(sendRequest.ZenvoVoSendRequest);
                requestInvoice = rawRequest.requestInvoice;

                requestInvoice.satSignature = rawRequest.SatSignature;
                this.invoiceId = rawRequest.InvoiceID;

                // An unknown model leaves invoiceType null and adds a line to sb. For example, a
                // model value X yields "InvoiceModel X inválido".
                switch (requestInvoice.invoice.InvoiceModel)
                {
                    case EnumInvoiceModel.NFe:
                        invoiceType = "NF-e (Nota Fiscal Eletrônica)";
                        break;
                    case EnumInvoiceModel.NFCe:
                        invoiceType = "NFC-e (Nota Fiscal Consumidor)";
                        break;
                    case EnumInvoiceModel.NFSe:
                        invoiceType = "NFS-e (Nota Fiscal de Serviços)";
                        break;
                    default:
                        sb.AppendFormat("InvoiceModel {0} inválido\r\n", requestInvoice.invoice.InvoiceModel);
                        break;
                }

                // The null-conditionals make a missing invoice, address or state code give false
                // instead of throwing. Both conditions must hold, so an NFC-e from any other state
                // code takes the certificate route.
                isSAT = requestInvoice?.invoice?.CompanyFatAddress?.StateIbgeCode == 35 && requestInvoice?.invoice?.InvoiceModel == EnumInvoiceModel.NFCe;
                if (isSAT)
                {
                    // These checks run before any button is made visible. Missing SAT settings
                    // close the dialog with Cancel and the reason instead of offering a send.
                    string satError = null;
                    if (string.IsNullOrEmpty(CyraRel.UtilsConfiguration.SatSerialNumber))
                        satError = "O número de série do SAT não está configurado corretamente no Desktop. Faça a configuração e tente emitir novamente.";
                    else if (string.IsNullOrEmpty(CyraRel.UtilsConfiguration.SatActivationCode))
                        satError = "Código de ativação do SAT não está configurado corretamente no Desktop. Faça a configuração e tente emitir novamente.";
                    if (satError != null)
                    {
                        ServiceResponse = new Models.SendResponse(new Models.BaseResponse(false, satError));
                        UtilsDesktop.ShowCriticalError(this, satError);
                        DialogResult = DialogResult.Cancel;
                        Close();
                        return;
                    }

                    // The certificate panel is hidden because the SAT route sends without a
                    // certificate. The user starts the send with btnAction.
                    btnCancel.Visible = true;
                    btnAction.Visible = true;
                    pnlCertificate.Visible = false;
                    this.lblStatus.Text = string.Empty;

                    invoiceType = "SAT";
                }
                // For SAT this shows "SAT" instead of the NFC-e label set by the switch.
                this.lblNfeType.Text = invoiceType;

                //caso não seja Sat emissão do certificado é necessário
                if (!isSAT)
                {
                    // Looks up a certificate saved for the invoice's InstallID. When one is found,
                    // selection is skipped and the send starts right away. The checkbox is also
                    // checked, so a later retry through btnAction saves the choice again.
                    ICertificate savedCertificate = UtilsCertificate.GetSavedCertificate(requestInvoice.invoice.InstallID);
                    if (savedCertificate != null)
                    {
                        this.selectedCertificate = savedCertificate;

                        checkBox1.Checked = true;
                        btnAction.Visible = true;
                        btnCancel.Visible = true;
                        pnlSelectedCertficate.Visible = true;
                        this.lblStatus.Text = string.Empty;
                        CertificateInfo certInfo = new CertificateInfo(selectedCertificate.X509Certificate);
                        lblName.Text = certInfo.ShortName;

                        DoAction();
                    }
                }

                // Adds a header before the collected errors. For example, the full text becomes
                // "Parâmetros inválidos recebidos:\r\nInvoiceModel X inválido\r\n", and the dialog
                // closes with Cancel.
                if (sb.Length > 0)
                {
                    sb.Insert(0, "Parâmetros inválidos recebidos:\r\n");
                    ServiceResponse = new Models.SendResponse(new Models.BaseResponse(false, sb.ToString()));
                    UtilsDesktop.ShowCriticalError(this, sb.ToString());
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }
        }

        #endregion

        #region [ Certificado ]

        /// <summary>
        /// Hides every action control while the picker is open and ends in one of three states.
        /// With no certificate chosen, only Cancel is shown and a message appears. If an exception
        /// is thrown, the result is the same but the error is shown. When a certificate is chosen,
        /// all controls appear along with its short name.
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
                // A3 applies while radTypeA3 is checked, which is the default, and A1 otherwise.
                CyraRel.Models.CertificateTypeEnum certificateType = (radTypeA3.Checked ? CyraRel.Models.CertificateTypeEnum.A3 : CyraRel.Models.CertificateTypeEnum.A1);
                this.selectedCertificate = UtilsDesktop.SelectCertificate(this, certificateType, false);

                // The user closed the picker without choosing. btnAction stays hidden, so a send
                // cannot start without a certificate.
                if (this.selectedCertificate == null)
                {
                    btnCancel.Visible = true;
                    btnAction.Visible = false;
                    pnlSelectedCertficate.Visible = false;

                    lblStatus.Text = string.Empty;

                    UtilsDesktop.ShowMessageBoxError(this, "Certificado não selecionado");
                    return;
                }

                btnCancel.Visible = true;
                btnAction.Visible = true;
                pnlSelectedCertficate.Visible = true;

                lblStatus.Text = string.Empty;

                // The label shows the short name derived from the chosen certificate's X509 data.
                CyraRel.Models.CertificateInfo certInfo = new CyraRel.Models.CertificateInfo(this.selectedCertificate.X509Certificate);
                lblName.Text = certInfo.ShortName;
            }
            catch (Exception ex)
            {
                // Clears any partial selection so that a later send cannot use a certificate that
                // failed to load.
                this.selectedCertificate = null;

                btnCancel.Visible = true;
                btnAction.Visible = false;
                pnlSelectedCertficate.Visible = false;

                lblStatus.Text = string.Empty;

                UtilsDesktop.ShowCustomErrorOrMessageBoxError(this, ex.Message, ex);
            }
        }
        #endregion

        #region [ Execucao da acao ]

        /// <summary>
        /// BeforeAction locks the UI first. The handlers are attached before RunWorkerAsync so that
        /// progress and completion reach the UI-thread handlers. If the worker cannot start,
        /// AfterAction(false) unlocks the form for another try.
        /// </summary>
        private void DoAction()
        {
            this.BeforeAction();

            try
            {
                using (BackgroundWorker workerSend = new BackgroundWorker())
                {
                    workerSend.WorkerReportsProgress = true;

                    workerSend.ProgressChanged += new ProgressChangedEventHandler(this.workerSend_ProgressChanged);
                    workerSend.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerSend_RunWorkerCompleted);
                    workerSend.DoWork += workerSend_DoWork;
                    workerSend.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                UtilsDesktop.ShowMessageBoxError(this, string.Format("Erro ao iniciar o processo de envio -- {0}", exception.Message), exception);
                this.AfterAction(false);
            }
        }
        /// <summary>
        /// Disables selection, send and cancel so that a second send or a cancel cannot start
        /// mid-run. The bar restarts at 0 for each attempt.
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
        /// Restores the controls only on failure. After a success the form is about to close. It is
        /// called with false after a start failure, after a worker exception, and when the response
        /// reports failure just before the form closes.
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
        /// Runs on the background thread. Each normal exit sets e.Result to ServiceResponse and
        /// reports 100 with "Finalizado". Exceptions thrown here reach RunWorkerCompleted as
        /// e.Error.
        /// </summary>
        private void workerSend_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            // The route chosen in Load decides whether a certificate is required and attached,
            // so SAT sends go through without one.
            if (!isSAT)
            {
                // A non-SAT send with no certificate throws, and the completion handler shows the
                // message.
                if (selectedCertificate == null)
                    throw new InvalidOperationException("Certificado não selecionado");

                requestInvoice.certificate = selectedCertificate;
            }

            // Passes no state text, so the progress handler clears the status label at 50 percent.
            worker.ReportProgress(50);

            // Detailed result, serialized into ServiceResponse.ZenvoVoSendResponse on every path
            // that returns normally.
            ZenvoVoHelper.SendResponse response = new ZenvoVoHelper.SendResponse();

            ResponseInvoice inquireResponse = null;
            ResponseInvoice calcAndSendResponse = null;

            // The issuer client, service and business object are built for each run with the same
            // logger, and both branches share them.
            RalsaZo.InvoiceIssuer.Business.SoapClient invoiceIssuerSoapClient = new RalsaZo.InvoiceIssuer.Business.SoapClient(Utils.Log.GetLoggerInvoiceIssuer(0));
            RalsaZo.InvoiceIssuer.Business.ProviderService invoiceIssuerProviderService = new RalsaZo.InvoiceIssuer.Business.ProviderService(invoiceIssuerSoapClient);
            InvoiceIssuerBusiness invoiceIssuerBusiness = new InvoiceIssuerBusiness(invoiceIssuerProviderService, Utils.Log.GetLoggerInvoiceIssuer(0), null);
            if (isSAT)
            {
                // Builds the SAT driver from the saved activation code, brand and version. A null
                // result means no driver matches those settings.
                var satBase = RalsaZo.Library.SAT.SatBase.Create(CyraRel.UtilsConfiguration.SatActivationCode, CyraRel.UtilsConfiguration.SatBrandEnum, CyraRel.UtilsConfiguration.SatVersion);

                if (satBase == null)
                    throw new ArgumentOutOfRangeException("Não foi possível encontrar um emissor de SAT com base nas configurações salvas.");

                // Device settings and the issuer data read from satBase are copied into the
                // request before the XML is generated. The cashier number is fixed at 1.
                requestInvoice.satBrand = CyraRel.UtilsConfiguration.SatBrand;
                requestInvoice.satSerialNumber = CyraRel.UtilsConfiguration.SatSerialNumber;
                requestInvoice.satActivationCode = CyraRel.UtilsConfiguration.SatActivationCode;
                requestInvoice.satIssuerCNPJ = satBase.IssuerCNPJ;
                requestInvoice.satIssuerIE = satBase.IssuerIE;
                requestInvoice.satSoftwareHouseCNPJ = satBase.SoftwareHouseCNPJ;
                requestInvoice.satLayoutVersion = satBase.LayoutVersion;
                requestInvoice.satCashierNumber = 1;

                var result = invoiceIssuerBusiness.GenerateSatXml(requestInvoice);

                response.Success = result.success;
                response.Message = result.description;

                // Aggregate puts each later message in front. For example, errors a, b, c give
                // "c\r\nb\r\na".
                if (result?.errors?.Count > 0)
                    response.Message = result.errors.Select(error => error.message).Aggregate((errorMessage, message) => message + "\r\n" + errorMessage);

                response.SentXml = result?.file?.request?.xml;
                // XML generation failed, so the failure is returned before the device is called.
                // This branch updates the ServiceResponse preset by ShowDialog instead of creating
                // a new one, so any fields it does not assign keep those initial values.
                if (!result.success)
                {
                    response.Message = result.description;
                    if (result?.errors?.Count > 0)
                        response.Message = result.errors.Select(error => error.message).Aggregate((errorMessage, message) => message + "\r\n" + errorMessage);

                    this.ServiceResponse.success = false;
                    this.ServiceResponse.errorMessage = this.ServiceResponse.message = response.Message;
                    this.ServiceResponse.ZenvoVoSendResponse = JsonConvert.SerializeObject(response);
                    e.Result = this.ServiceResponse;
                    worker.ReportProgress(100, "Finalizado");
                    return;
                }

                // Sends the generated XML to the device.
                var satResponse = satBase.Send(result.file.request.xml);

                // Only the exact code "06000" counts as success. On failure, a code that is not
                // numeric becomes 666.
                bool success = satResponse.ErrorCode == "06000";
                if (!success)
                {
                    response.Message = satResponse.ErrorMessage;
                    response.Code = int.TryParse(satResponse.ErrorCode, out var code) ? code : 666;

                    this.ServiceResponse.success = false;
                    this.ServiceResponse.errorMessage = this.ServiceResponse.message = response.Message;
                    this.ServiceResponse.ZenvoVoSendResponse = JsonConvert.SerializeObject(response);
                    e.Result = this.ServiceResponse;
                    worker.ReportProgress(100, "Finalizado");
                    return;
                }

                // Writes the device result into the invoice: the key goes into Danfe and the
                // session code into Protocol.
                requestInvoice.invoice.Issued = true;
                requestInvoice.invoice.Danfe = satResponse.InvoiceKey;
                requestInvoice.invoice.Protocol = satResponse.SessionCode.ToString();
                // Parses six characters starting at index 31 of the key as the invoice number.
                // long.Parse throws on a shorter or non-numeric key, and that ends the run through
                // e.Error.
                requestInvoice.invoice.InvoiceNumber = long.Parse(requestInvoice.invoice.Danfe.Substring(31, 6));

                response.InvoiceKey = requestInvoice.invoice.Danfe;
                response.InvoiceNumber = long.TryParse(requestInvoice.invoice.Danfe.Substring(31, 6), out var invoiceNumber) ? invoiceNumber : 0L;
                response.Protocol = requestInvoice.invoice.Protocol;
                response.Code = int.TryParse(satResponse.ErrorCode, out var errorCode) ? errorCode : 0;
                response.QRCode = satResponse.QRCode;

                // A separate request for the DANFE that carries the invoice, the issuer data, and
                // the XML and QR code returned by the device.
                RequestInvoice cancellationRequestInvoice = new RequestInvoice();
                cancellationRequestInvoice.invoice = requestInvoice.invoice;
                cancellationRequestInvoice.satIssuerCNPJ = requestInvoice.satIssuerCNPJ;
                cancellationRequestInvoice.satIssuerIE = requestInvoice.satIssuerIE;
                cancellationRequestInvoice.invoice.Xml = satResponse.Xml;
                cancellationRequestInvoice.invoice.QRCode = satResponse.QRCode;
                // The model is set to CFe only for the GenerateDanfeAsync call and set back to
                // NFCe right after it.
                cancellationRequestInvoice.invoice.InvoiceModel = EnumInvoiceModel.CFe;
                // GetAwaiter().GetResult() blocks the worker thread, not the UI thread, until the
                // DANFE is generated.
                var danfeCancellationResult = invoiceIssuerBusiness.GenerateDanfeAsync(null, cancellationRequestInvoice).GetAwaiter().GetResult();
                cancellationRequestInvoice.invoice.InvoiceModel = EnumInvoiceModel.NFCe;

                // If the DANFE fails, the message is replaced only when errors are listed.
                // Otherwise it keeps the description from GenerateSatXml.
                if (!danfeCancellationResult.success)
                {
                    if (danfeCancellationResult?.errors?.Count > 0)
                        response.Message = danfeCancellationResult.errors.Select(error => error.message).Aggregate((errorMessage, message) => message + "\r\n" + errorMessage);

                    this.ServiceResponse.success = false;
                    this.ServiceResponse.errorMessage = this.ServiceResponse.message = response.Message;
                    this.ServiceResponse.ZenvoVoSendResponse = JsonConvert.SerializeObject(response);
                    e.Result = this.ServiceResponse;
                    worker.ReportProgress(100, "Finalizado");
                    return;
                }

                // On success the sent XML becomes the XML returned by the device. InquireResponse
                // is filled from the device's success flag and the parsed number, because no
                // separate inquiry runs.
                response.SentXml = satResponse.Xml;
                response.InquireResponse = new ZenvoVoHelper.InquireResponse();
                response.InquireResponse.Success = success;
                response.InquireResponse.InvoiceNumber = response.InvoiceNumber;

                // Success comes from GenerateSatXml's flag, and Html is the DANFE that was just
                // generated.
                this.ServiceResponse.success = response.Success;
                this.ServiceResponse.InvoiceID = this.invoiceId ?? 0;
                this.ServiceResponse.InvoiceJson = JsonConvert.SerializeObject(requestInvoice.invoice);
                this.ServiceResponse.Html = danfeCancellationResult?.danfe;
                this.ServiceResponse.ZenvoVoSendResponse = JsonConvert.SerializeObject(response);
            }
            else
            {
                // Sends with a third argument of 1 for NFC-e and 0 otherwise, and waits on the
                // worker thread.
                calcAndSendResponse = invoiceIssuerBusiness.CalcAndSendAsync(null, requestInvoice, requestInvoice.invoice.InvoiceModel == EnumInvoiceModel.NFCe ? 1 : 0).GetAwaiter().GetResult();
                worker.ReportProgress(75);

                string msgError = string.Empty;

                // This branch starts from a new response, so nothing from the preset cancel
                // response remains.
                this.ServiceResponse = new Models.SendResponse(new Models.BaseResponse());

                if (calcAndSendResponse.certificateInformation != null)
                    response.CertificateInformation = new CertificateInformation()
                    {
                        Issuer = calcAndSendResponse.certificateInformation.issuer,
                        Subject = calcAndSendResponse.certificateInformation.subject,
                        Type = calcAndSendResponse.certificateInformation.type,
                        ValidityDate = calcAndSendResponse.certificateInformation.validityDate,
                        UsedDesktop = true,
                    };

                response.Success = calcAndSendResponse.success;
                response.Message = calcAndSendResponse.description;
                // The issuer code is parsed as a number. For example, "100" becomes 100, while
                // "E160" cannot be parsed and becomes 666.
                response.Code = int.TryParse(calcAndSendResponse.code, out var code) ? code : 666;
                response.QRCode = calcAndSendResponse.qrcode;

                if (!calcAndSendResponse.success)
                {
                    response.SentXml = calcAndSendResponse.file?.request?.xml;
                    this.ServiceResponse.success = false;

                    // For E160 a guidance text is added to the description before it is copied to
                    // the message. A non-empty errors list replaces that message.
                    if (string.Equals(calcAndSendResponse.code, "E160"))
                    {
                        calcAndSendResponse.description = calcAndSendResponse.description +
                            ".\r\n Verifique os códigos de serviço e sua matriz fiscal.\n Essas informações podem ser obtidas nos documentos de abertura da sua empresa, ou junto ao seu contador";
                    }

                    this.ServiceResponse.errorMessage = this.ServiceResponse.message = calcAndSendResponse.description;
                    if (calcAndSendResponse?.errors?.Count > 0)
                        this.ServiceResponse.errorMessage = this.ServiceResponse.message = calcAndSendResponse.errors.Select(error => error.message).Aggregate((errorMessage, message) => message + "\r\n" + errorMessage);

                    this.ServiceResponse.ZenvoVoSendResponse = JsonConvert.SerializeObject(response);
                    e.Result = this.ServiceResponse;
                    worker.ReportProgress(100, "Finalizado");
                    return;
                }

                response.Protocol = calcAndSendResponse.protocol;
                response.SentXml = calcAndSendResponse.file?.request?.xml;
                response.ReceivedXml = calcAndSendResponse.file?.response?.xml;

                // This route finishes without a separate inquiry and fills InquireResponse from
                // the send result itself.
                if (response.Code == 100 && requestInvoice.invoice.InvoiceModel == EnumInvoiceModel.NFCe) //nfe ok caso: 100 - Autorizado o uso da NF-e
                {
                    //Send inquire response
                    response.InquireResponse = new ZenvoVoHelper.InquireResponse();

                    if (calcAndSendResponse.certificateInformation != null)
                        response.InquireResponse.CertificateInformation = new CertificateInformation()
                        {
                            Issuer = calcAndSendResponse.certificateInformation.issuer,
                            Subject = calcAndSendResponse.certificateInformation.subject,
                            Type = calcAndSendResponse.certificateInformation.type,
                            ValidityDate = calcAndSendResponse.certificateInformation.validityDate,
                            UsedDesktop = true,
                        };

                    response.InquireResponse.Success = calcAndSendResponse.success;
                    response.InquireResponse.Message = calcAndSendResponse.description;
                    response.InquireResponse.Code = int.TryParse(calcAndSendResponse.code, out var calcAndSendCode) ? calcAndSendCode : 666;
                    // A missing invoice number becomes 0.
                    response.InquireResponse.InvoiceNumber = calcAndSendResponse.invoice.InvoiceNumber.HasValue ? calcAndSendResponse.invoice.InvoiceNumber.Value : 0;
                    response.InquireResponse.Protocol = calcAndSendResponse.protocol;
                    response.InquireResponse.SentXml = calcAndSendResponse.file?.request?.xml;
                    response.InquireResponse.ProtocolXml = calcAndSendResponse.file?.response?.xml;
                    this.ServiceResponse.InvoiceID = calcAndSendResponse.invoice.InvoiceID;
                    this.ServiceResponse.InvoiceJson = JsonConvert.SerializeObject(calcAndSendResponse.invoice);
                    this.ServiceResponse.Html = calcAndSendResponse.danfe;
                    this.ServiceResponse.success = true;

                    this.ServiceResponse.ZenvoVoSendResponse = JsonConvert.SerializeObject(response);
                    worker.ReportProgress(100, "Finalizado");
                    // This path returns early, so it logs here because the shared tail at the end
                    // is not reached.
                    OnLog(MethodBase.GetCurrentMethod(), "Send [response]", this.ServiceResponse.ZenvoVoSendResponse);
                    e.Result = this.ServiceResponse;


                    return;
                }

                //Somente caso Nfe e NFSe continua o processo                
                requestInvoice.invoice = calcAndSendResponse.invoice;
                // Other models, and NFC-e sends with any other code, continue here. The returned
                // invoice, with the sent XML, QR code and protocol, becomes the input to
                // InquireAsync.
                requestInvoice.invoice.Xml = calcAndSendResponse.file.request.xml;
                requestInvoice.invoice.QRCode = calcAndSendResponse.qrcode;
                requestInvoice.invoice.Protocol = calcAndSendResponse.protocol;

                inquireResponse = invoiceIssuerBusiness.InquireAsync(null, requestInvoice).GetAwaiter().GetResult(); 

                response.InquireResponse = new ZenvoVoHelper.InquireResponse();

                if (inquireResponse.certificateInformation != null)
                    response.InquireResponse.CertificateInformation = new CertificateInformation()
                    {
                        Issuer = inquireResponse.certificateInformation.issuer,
                        Subject = inquireResponse.certificateInformation.subject,
                        Type = inquireResponse.certificateInformation.type,
                        ValidityDate = inquireResponse.certificateInformation.validityDate,
                        UsedDesktop = true,
                    };

                response.InquireResponse.Success = inquireResponse.success;
                response.InquireResponse.Message = inquireResponse.description;
                response.InquireResponse.Code = int.TryParse(inquireResponse.code, out var inquireCode) ? inquireCode : 666;

                // The inquiry failed. Its description or its joined errors become the message, and
                // the invoice fields stay unset.
                if (!inquireResponse.success)
                {
                    this.ServiceResponse.success = false;
                    this.ServiceResponse.errorMessage = this.ServiceResponse.message = inquireResponse.description;
                    if (inquireResponse?.errors?.Count > 0)
                        this.ServiceResponse.errorMessage = this.ServiceResponse.message = inquireResponse.errors.Select(error => error.message).Aggregate((errorMessage, message) => message + "\r\n" + errorMessage);

                    this.ServiceResponse.ZenvoVoSendResponse = JsonConvert.SerializeObject(response);
                    e.Result = this.ServiceResponse;
                    worker.ReportProgress(100, "Finalizado");
                    return;
                }

                // When the inquiry returns a number, it is written to the inquiry's invoice and to
                // the send's invoice, which feeds InvoiceID and InvoiceJson below.
                if (inquireResponse.invoiceNumber.HasValue && inquireResponse.invoice != null)
                    inquireResponse.invoice.InvoiceNumber = inquireResponse.invoiceNumber.Value;
                if (inquireResponse.invoiceNumber.HasValue)
                {
                    calcAndSendResponse.invoice.InvoiceNumber = inquireResponse.invoiceNumber.Value;
                    response.InquireResponse.InvoiceNumber = inquireResponse.invoiceNumber.Value;
                }

                response.InquireResponse.Protocol = inquireResponse.protocol;
                response.InquireResponse.SentXml = inquireResponse.file?.request?.xml;
                response.InquireResponse.ProtocolXml = inquireResponse.file?.response?.xml;
                this.ServiceResponse.InvoiceID = calcAndSendResponse.invoice.InvoiceID;
                this.ServiceResponse.InvoiceJson = JsonConvert.SerializeObject(calcAndSendResponse.invoice);
                // Html comes from the inquiry's DANFE here, while the NFC-e route above takes it
                // from the send result.
                this.ServiceResponse.Html = inquireResponse.danfe;
                this.ServiceResponse.success = true;

                this.ServiceResponse.ZenvoVoSendResponse = JsonConvert.SerializeObject(response);
            }

            // Shared tail for a SAT success and a successful inquiry.
            worker.ReportProgress(100, "Finalizado");
            OnLog(MethodBase.GetCurrentMethod(), "Send [response]", this.ServiceResponse.ZenvoVoSendResponse);
            e.Result = this.ServiceResponse;
        }
        /// <summary>
        /// Runs on the UI thread. A null UserState clears the label, so the 50 and 75 steps show no
        /// text and 100 shows "Finalizado".
        /// </summary>
        private void workerSend_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pBarStatus.Value = e.ProgressPercentage;
            lblStatus.Text = e.UserState?.ToString();
        }
        /// <summary>
        /// On an exception, the error is shown and the form unlocks and stays open for a retry.
        /// Otherwise the result is stored and the form closes with OK, even when the response
        /// reports failure.
        /// </summary>
        private void workerSend_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                UtilsDesktop.ShowCustomErrorOrCriticalError(this, string.Format("Erro no processo de envio: {0}", e.Error.Message), e.Error);
                this.AfterAction(false);
            }
            else
            {
                Models.SendResponse response = (Models.SendResponse)e.Result;
                this.AfterAction(response.success);
                ServiceResponse = response;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        #endregion

        #region [ Metodos ]

        /// <summary>
        /// Writes an information log entry with the given message and details.
        /// </summary>
        private void OnLog(MethodBase method, string message, string details)
        {
            Utils.Log.WriteInformation(message, MethodBase.GetCurrentMethod(), details);
        }
        private void OnLogEvent(string message, string details, long elapsedTime)
        {
            Utils.Log.WriteInformation(message, MethodBase.GetCurrentMethod(), details);
        }

        private void WebserviceComunicationProblemEvent(string url, X509Certificate2 certificate)
        {
            string certificateCA = RalsaZo.Library.IO.GetFullPathFromRelative(System.Reflection.Assembly.GetExecutingAssembly(), @"ResourcesZenvoVo\CertificatesCA", false);
        }
        /// <summary>
        /// Replaces the response with a cancel and closes with Cancel. It is reached only through
        /// btnCancel, which BeforeAction disables while a send runs.
        /// </summary>
        private void Cancel()
        {
            this.ServiceResponse = new Models.SendResponse(new Models.BaseResponse(false, "Processo cancelado"));
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region [ Eventos ]

        /// <summary>
        /// Saves the choice before sending when the checkbox is checked. Load looks the saved
        /// certificate up by the invoice's InstallID, while this saves it under the request's
        /// installId and domain, so both must identify the same installation for the choice to be
        /// found next time.
        /// </summary>
        private void btnAction_Click(object sender, EventArgs e)
        {
            if (checkBox1.Checked)
                UtilsCertificate.SaveSelectedCertificate(this.ServiceRequest.installId, this.ServiceRequest.installationDomain, this.selectedCertificate);
            DoAction();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Opens the picker for the certificate type chosen by the radio buttons.
        /// </summary>
        private void btnSelectCertificate_Click(object sender, EventArgs e)
        {
            SelectCertificate();
        }

        #endregion
    }
}
