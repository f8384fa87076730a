using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        private const string _MSG_invalid_xml = "XML inválido.";
        private const string _MSG_diff_company = "O XML pertence a outra empresa.";
        private const string _MSG_already_imported = "Nota fiscal já importada.";
        private const string _MSG_invoice_not_found = "Nota fiscal não encontrada.";

        /// <summary>
        /// The invoice as stored, without its XMLs (see GetWithXmls).
        /// </summary>
        public Invoice Get(int invoiceID)
        {
            return new InvoiceDataAccess(this.installAttributes, this.logger).Get(invoiceID);
        }

        /// <summary>
        /// ID of a stored invoice with the same key as this one, or 0.
        /// </summary>
        public int CheckExists(Invoice invoice, bool notOnlyIssued = false)
        {
            return new InvoiceDataAccess(this.installAttributes, this.logger).CheckExists(invoice, notOnlyIssued);
        }

        /// <summary>
        /// Saves the invoice: an InvoiceID of zero inserts it, any other updates it. Unless
        /// beforeSave is false, its XMLs are first stored (BeforeSaveInvoice). Returns the invoice.
        /// </summary>
        public Invoice SaveInvoice(Invoice invoice, bool beforeSave = true)
        {
            if (beforeSave)
                this.BeforeSaveInvoice(invoice);

            var invoiceDataAccess = new InvoiceDataAccess(this.installAttributes, this.logger);
            if (invoice.InvoiceID == 0)
                invoiceDataAccess.Insert(invoice);
            else
                invoiceDataAccess.Update(invoice);
            return invoice;
        }
            /// <summary>
        /// ID of an invoice of this model and origin for the key, or 0.
        /// </summary>
        public int ExistAnyInvoice(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, int key)
        {
            return new InvoiceDataAccess(this.installAttributes, this.logger).ExistAnyInvoice(invoiceModel, origin, key);
        }

        /// <summary>
        /// ID of an invoice of this model and origin for the offline (PDV) ID, or 0.
        /// </summary>
        public int ExistAnyInvoice(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, string offlineID)
        {
            return new InvoiceDataAccess(this.installAttributes, this.logger).ExistAnyInvoice(invoiceModel, origin, offlineID);
        }

        /// <summary>
        /// Stores an NF-e received in a distribution consult as a manifest record.
        /// </summary>
        public InvoiceManifest SaveConsultXML(string xml)
        {
            return new InvoiceDataAccess(this.installAttributes, this.logger).SaveConsultXML(xml);
        }

        /// <summary>
        /// Inserts the manifest record, or updates the one with the same key.
        /// </summary>
        public void SaveManifest(InvoiceManifest invoiceManifest)
        {
            var invoiceDataAccess = new InvoiceDataAccess(this.installAttributes, this.logger);
            if (invoiceDataAccess.InvoiceManifestExists(invoiceManifest) == 0)
                invoiceDataAccess.InvoiceManifestInsert(invoiceManifest);
            else
                invoiceDataAccess.InvoiceManifestUpdate(invoiceManifest);
        }

        /// <summary>
        /// A reference XML is read from the stream and imported as an NF-e of the given origin.
        /// </summary>
        private Invoice CreateInvoiceForCte(System.IO.Stream stream, InvoiceOriginEnum origin)
        {
            return ImportInvoiceNFeFromXML(ImportStringFromStream(stream), origin);
        }
    }
}
