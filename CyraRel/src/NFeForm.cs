using CyraRel.Models;
using RalsaZo.InvoiceIssuer.Business;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Consulta da situação (Inquire) e carta de correção (Correction) de uma NF-e/NFC-e pela chave de acesso
    /// </summary>
    public class NFeForm : FiscalDocumentForm
    {
        /// <summary>
        /// MaxLength matches the 44 characters Execute requires. Shorter keys, and keys with
        /// non-digits, are rejected there.
        /// </summary>
        private TextBox txtKey = new TextBox { Name = "txtKey", Location = new Point(110, 4), Size = new Size(360, 20), MaxLength = 44 };
        private CheckBox chkProduction = new CheckBox { Name = "chkProduction", Text = "Ambiente de produção", Location = new Point(110, 30), AutoSize = true };
        private TextBox txtCorrection = new TextBox { Name = "txtCorrection", Location = new Point(110, 56), Size = new Size(360, 60), Multiline = true };
        /// <summary>
        /// The control limits the sequence to 1 through 20, and Execute sends it unchanged as the
        /// event Sequence.
        /// </summary>
        private NumericUpDown numSequence = new NumericUpDown { Name = "numSequence", Location = new Point(110, 122), Size = new Size(60, 20), Minimum = 1, Maximum = 20 };
        private Button btnCorrection = new Button { Name = "btnCorrection", Text = "Enviar correção", Location = new Point(350, 120), Size = new Size(120, 26) };
        private bool correction;
        private string key, correctionText;
        private bool production;
        private int sequence;

        public NFeForm() : base("NF-e / NFC-e", "Consultar", 150)
        {
            pnlBody.Controls.AddRange(new Control[] {
                new Label { Text = "Chave de acesso:", Location = new Point(0, 7), AutoSize = true }, txtKey, chkProduction,
                new Label { Text = "Correção:", Location = new Point(0, 59), AutoSize = true }, txtCorrection,
                new Label { Text = "Sequência:", Location = new Point(0, 125), AutoSize = true }, numSequence, btnCorrection });
            // The flag is set before DoAction so that only this run sends a correction. The
            // certificate is saved first.
            btnCorrection.Click += (sender, e) => { correction = true; SaveCertificate(); DoAction(); };
            // Load runs after ShowDialog has assigned ServiceRequest, so installId is already set
            // when this reads it.
            Load += (sender, e) => ShowCertificate(UtilsCertificate.GetSavedCertificate(ServiceRequest.installId));
        }

        public static DialogResult ShowDialog(IWin32Window owner, BaseRequest serviceRequest, out BaseResponse serviceResponse)
        {
            using (var form = new NFeForm())
            {
                form.ServiceRequest = serviceRequest;
                // Preset failure. Closing the dialog without running an action returns this
                // response.
                form.ServiceResponse = new BaseResponse(false, "Processo cancelado");
                DialogResult dialogResult = form.ShowDialog(owner);
                serviceResponse = form.ServiceResponse;
                return dialogResult;
            }
        }

        /// <summary>
        /// Execute works from these copies. The key is trimmed, but the correction text is not.
        /// </summary>
        protected override void BeforeExecute()
        {
            key = txtKey.Text.Trim();
            production = chkProduction.Checked;
            correctionText = txtCorrection.Text;
            sequence = (int)numSequence.Value;
        }

        protected override BaseResponse Execute(InvoiceIssuerBusiness invoiceIssuerBusiness)
        {
            // Cleared before validation, so a rejected key does not leave the next Consultar run
            // sending a correction.
            bool isCorrection = correction;
            correction = false;
            // Chave: cUF(2) AAMM(4) CNPJ(14) modelo(2) série(3) número(9) tpEmis(1) código(8) DV(1)
            if (key.Length != 44 || !key.All(char.IsDigit))
                throw new ArgumentException("Chave de acesso inválida, informe os 44 dígitos.");

            // The model digits sit at offset 20 (2 + 4 + 14, after cUF, AAMM and CNPJ). Anything
            // other than 65, including malformed digits, is treated as NF-e.
            var model = key.Substring(20, 2) == "65" ? EnumInvoiceModel.NFCe : EnumInvoiceModel.NFe;
            var environment = production ? EnumEnvironment.Production : EnumEnvironment.Homologation;
            // The enum cast does not check the value, so an unlisted two-digit code passes through
            // as a plain number.
            var state = (EnumState)int.Parse(key.Substring(0, 2));
            var request = new RequestInvoice { certificate = selectedCertificate };
            ResponseInvoice response;
            if (isCorrection)
            {
                // The CNPJ is cut from the key at offset 6 (2 + 4), so it always matches the key
                // that was typed.
                request.incident = new Event
                {
                    InvoiceModel = model, Environment = environment, StateCode = state, Type = (int)EnumEventType.Correcao, Cnpj = key.Substring(6, 14), Danfe = key,
                    EventDate = DateTime.Now, Date = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"), Sequence = sequence, Correction = correctionText,
                    InHomologation = environment == EnumEnvironment.Homologation,
                };
                response = invoiceIssuerBusiness.EventAsync(null, request).GetAwaiter().GetResult();
            }
            else
            {
                // The key carries no city: the NF-e services are the state's (provider city -1), the issuer only wants one filled in.
                // The issuer builds the whole invoice before the inquiry: an issued one (its key is kept) with empty parts
                request.invoice = new Invoice
                {
                    InvoiceModel = model, Environment = environment, CompanyFatAddress = new CompanyAddress { StateIbgeCode = (int)state, CityIbgeCode = (int)state * 100000, StateUF = state.ToString() }, Danfe = key,
                    Issued = true, Company = new CompanyConfiguration(), PersonInvoice = new PersonInvoice(), InvoiceCarrier = new InvoiceCarrier(), Items = new System.Collections.Generic.List<InvoiceItem>(),
                };
                response = invoiceIssuerBusiness.ContingencyAsync(null, request, (int)EnumMethodRequest.InquireSituation).GetAwaiter().GetResult();
            }

            // Message(response) is the failure text. On success it is rewritten as "code -
            // description", with the protocol in parentheses only when one is present.
            string message = Message(response);
            if (response.success)
                message = string.Format("{0} - {1}{2}", response.code, response.description, string.IsNullOrEmpty(response.protocol) ? null : " (protocolo " + response.protocol + ")");
            return new BaseResponse(response.success, message);
        }
    }
}
