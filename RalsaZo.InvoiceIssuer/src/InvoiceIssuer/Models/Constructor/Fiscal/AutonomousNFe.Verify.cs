/*
 * Collects item tax entries, normalizes document numbers and item names, decides whether a
 * total-tax value is written, and builds the 44-character access key stored in Danfe. The three
 * tax-list helpers split items by the IsCfopST flag: ICMS entries for non-ST and ST items
 * separately, and ISSQN entries for non-ST items. Every member reads the shared _invoice, and
 * FixDocument and generateNewInvoiceKey rewrite its fields in place.
 */
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    public partial class AutonomousNFe : BaseAutonomous
    {
        #region Verify
        /// <summary>
        /// Returns null, not an empty list, when Items is null. Items whose IsCfopST is false or
        /// null count as non-ST, and each adds exactly one entry, which is null when the item has
        /// no ICMS tax.
        /// </summary>
        private List<InvoiceItemTax> getListIcms()
        {
            if (_invoice.Items == null)
                return null;

            List<InvoiceItemTax> icms = new List<InvoiceItemTax>();
            _invoice.Items.Where(x => x.IsCfopST != true).ToList().ForEach(x =>
            {
                icms.Add(x.InvoiceItemTaxList.FirstOrDefault(y => y.TaxTributeID == (int)EnumTaxTribute.ICMS));
            });

            return icms;
        }

        private List<InvoiceItemTax> getListIssqn()
        {
            if (_invoice.Items == null)
                return null;

            List<InvoiceItemTax> issqn = new List<InvoiceItemTax>();
            _invoice.Items.Where(x => x.IsCfopST != true).ToList().ForEach(x =>
            {
                // Unlike the ICMS helpers, this adds every ISSQN entry of an item and nothing when
                // it has none, so the list holds no nulls.
                issqn.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ISSQN));
            });

            return issqn;
        }

        private List<InvoiceItemTax> getListIcmsSt()
        {
            if (_invoice.Items == null)
                return null;

            List<InvoiceItemTax> icms = new List<InvoiceItemTax>();
            // Takes only items whose IsCfopST is exactly true, the complement of the filter in
            // getListIcms.
            _invoice.Items.Where(x => x.IsCfopST == true).ToList().ForEach(x =>
            {
                icms.Add(x.InvoiceItemTaxList.FirstOrDefault(y => y.TaxTributeID == (int)EnumTaxTribute.ICMS));
            });

            return icms;
        }

        /// <summary>
        /// Returns the value with two decimals for NFC-e. For NF-e it does so only when
        /// OperationTypeID is 2, TargetIssueCode parses to 1 and the nature name contains "venda"
        /// in any letter case. Otherwise it returns an empty string.
        /// </summary>
        private string ValidateTotalTax(double value)
        {
            int targetIssueCode;
            // A non-numeric TargetIssueCode leaves 0 here, which fails the NF-e branch.
            int.TryParse(_invoice.TargetIssueCode, out targetIssueCode);

            if (_invoice.InvoiceModel == EnumInvoiceModel.NFCe ||
               (_invoice.InvoiceModel == EnumInvoiceModel.NFe &&
                _invoice.OperationTypeID == 2 &&
                targetIssueCode == 1 &&
                _invoice.TransactionNature != null &&
                _invoice.TransactionNature.Name.ToLower().IndexOf("venda") > -1))
            {
                return NumericTools.FormatDecimalEN(value, 15, 2);
            }

            return string.Empty;
        }

        private void FixDocument()
        {
            if (_invoice.InvoiceCarrier != null)
                _invoice.InvoiceCarrier.CnpjCpf = DocumentValidation.FixCnpjCpf(_invoice.InvoiceCarrier?.CnpjCpf);
            _invoice.Company.Cnpj = DocumentValidation.FixCnpjCpf(_invoice.Company.Cnpj);
            if (_invoice.PersonInvoice != null)
            {
                // For a foreign recipient the Cnpj is kept as entered instead of passing through
                // FixCnpjCpf.
                _invoice.PersonInvoice.Cnpj = _invoice.IsExterior ? _invoice.PersonInvoice?.Cnpj : DocumentValidation.FixCnpjCpf(_invoice.PersonInvoice?.Cnpj);
                _invoice.PersonInvoice.Cpf = _invoice.IsExterior ? _invoice.PersonInvoice?.Cnpj : DocumentValidation.FixCnpjCpf(_invoice.PersonInvoice?.Cpf);
            }
            _invoice.DeliveryCnpjCpf = DocumentValidation.FixCnpjCpf(_invoice.DeliveryCnpjCpf);
            _invoice.RemoveCnpjCpf = DocumentValidation.FixCnpjCpf(_invoice.RemoveCnpjCpf);
            _invoice.Items?.ForEach(x =>
            {
                if (!string.IsNullOrEmpty(x.Item?.Name))
                    x.Item.Name = x.Item.Name.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
            });
        }

        private void generateNewInvoiceKey()
        {
            string mod = _invoice.InvoiceModel == EnumInvoiceModel.NFCe ? "65" : "55";
            string cUF = _invoice.CompanyFatAddress.StateIbgeCode.ToString().PadLeft(2, '0'); // UF
            string dh = _invoice.IssueDate.Value.ToString("yyMM"); // AAMM DATA DE EMISSÃO
            string cnpj = StringTools.RemoveSpecialCharacters(_invoice.Company.Cnpj, false, true, false, false, "").ToUpperInvariant().PadLeft(14, '0');
            string serie = _invoice.InvoiceSerie.PadLeft(3, '0');
            string numeroNf = _invoice.InvoiceNumber.ToString().PadLeft(9, '0');
            int tpEmis = EmissionTypeID;
            // The largest CRC32 value divided by 43 is 99,882,960, so cod never needs more than
            // eight digits. The same serie and number always give the same cod.
            string cod = (CRC32.Compute(Encoding.UTF8.GetBytes($"{_invoice.InvoiceSerie}{_invoice.InvoiceNumber}")) / 43u).ToString().PadLeft(8, '0');

            if (_invoice.InInquireDanfe)
                cod = $"{_invoice.OriginID.ToString().Substring(0, 1)}{_invoice.OriginKey.ToString().PadLeft(7, '0')}";

            // The widths 2+4+14+2+3+9+1+8 give 43 characters only when every part fits its
            // padding. PadLeft never truncates, so a longer part shifts every later position.
            string key = $"{cUF}{dh}{cnpj}{mod}{serie}{numeroNf}{tpEmis}{cod}";

            int soma = 0;
            // Weights run 4,3,2,9,…,2 from left to right over the first 43 characters; every
            // character must be a digit, or digito falls outside 0–9.
            for (int i = 0; i < 43; i++)
            {
                int digito = key[i] - '0';

                int fator = Parser.ToInt32("4329876543298765432987654329876543298765432"[i]);

                soma += digito * fator;
            }

            // This is a modulo-11 check digit. For example, soma 105 leaves remainder 6, so cDV is
            // 5. Remainders 0 and 1 would give 11 or 10, so they become 0 instead.
            int cDV = 11 - (soma % 11);

            if (soma % 11 < 2)
                cDV = 0;

            _invoice.Danfe = $"{cUF}{dh}{cnpj}{mod}{serie}{numeroNf}{tpEmis}{cod}{cDV}";
        }
        #endregion
    }
}
