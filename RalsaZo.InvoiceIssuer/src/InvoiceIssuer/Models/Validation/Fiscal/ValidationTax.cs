/*
 * Checks that an invoice's tax matrix gives its items the tax rows and CST codes needed for tax
 * calculation, and returns the collected failures. Each call starts a new ValidationResult held in
 * a field. CT-e invoices take a separate path: it checks the carrier address and, for carriers
 * outside Simples Nacional, an ICMS row, then returns. Other models stop after a failed null
 * assertion. Otherwise each item is matched against the matrix, and the highest-scored row per tax
 * is checked for PIS, COFINS, ISSQN, IPI and ICMS.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal
{
    public class ValidationTax
    {
        private ValidationResult _validationResult;
        public virtual ValidationResult Validation(Invoice invoice)
        {
            _validationResult = new ValidationResult();
            _validationResult.AssertArgumentNotNull(invoice, "Invoice é obrigatório para cálculo de impostos");
            _validationResult.AssertArgumentNotNull(invoice.Items, "Items são obrigatório para cálculo de impostos");
            _validationResult.AssertArgumentNotNull(invoice.taxMatrix, "Matriz fiscal é obrigatório para cálculo de impostos");
            // emissioncode stays 0 except for NFSe, where it takes the company activity code that
            // the row filter compares with TaxCalcID.
            var emissioncode = 0;
            // CST codes accepted for PIS, also used for COFINS; the IPI and ICMS lists follow.
            var pisCstNaoAliquotaValida = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 62, 63, 64, 65, 66, 67, 70, 71, 72, 73, 74, 75, 98, 99 };
            if (invoice.InvoiceModel == EnumInvoiceModel.NFSe)
                emissioncode = invoice.CompanyActivityCodeID;
            var ipiCstNaoAliquotaValida = new[] {0,1,2,3,4,5,49,50,51,52,53,54,55,99};
            var icmsCstNaoAliquotaValida = new[] { 0, 2, 10, 15, 20, 30, 40, 41, 50, 51, 53, 60, 61, 70, 90, 101, 102, 103, 201, 202, 203, 300, 400, 500, 900};
            // For CT-e every carrier address field is asserted with the same message. The ICMS
            // lookup uses only the invoice's default CFOP, billing state and model, not item data,
            // so each item repeats the same lookup.
            if (invoice.InvoiceModel == EnumInvoiceModel.CTe)
            {

                const string message = "Endereço da empresa transportadora é obrigatório para CT-e";

                _validationResult.AssertArgumentNotNull(invoice.InvoiceCarrier.CarrierAddress, message);
                _validationResult.AssertArgumentNotNull(invoice.InvoiceCarrier.CarrierAddress?.Address, message);
                _validationResult.AssertArgumentNotNull(invoice.InvoiceCarrier.CarrierAddress?.Number, message);
                _validationResult.AssertArgumentNotNull(invoice.InvoiceCarrier.CarrierAddress?.Quarter, message);
                _validationResult.AssertArgumentNotNull(invoice.InvoiceCarrier.CarrierAddress?.CityIbgeCode, message);
                _validationResult.AssertArgumentNotNull(invoice.InvoiceCarrier.CarrierAddress?.City, message);
                _validationResult.AssertArgumentNotNull(invoice.InvoiceCarrier.CarrierAddress?.State, message);
                _validationResult.AssertArgumentNotNull(invoice.InvoiceCarrier.CarrierAddress?.Zipcode, message);
                // A carrier with no Crt is treated as Simples Nacional and skips the ICMS check.
                if (invoice.InvoiceCarrier != null)
                    if ((invoice.InvoiceCarrier.Crt ?? (int)EnumCrt.SimplesNacional) != (int)EnumCrt.SimplesNacional)
                    {
                        foreach (var item in invoice.Items)
                        {
                            var matrizIcms = invoice.taxMatrix
                                .Where(x => (x.TaxCfopID == null || x.TaxCfopID == invoice.DefaultCfopID)
                                    && (x.StateName == null
                                        || x.StateName == invoice.BillingAddress.State) && (x.InvoiceModelID == (int)invoice.InvoiceModel)).ToList()
                                .Where(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS).OrderByDescending(x => x.GetScore()).FirstOrDefault();

                            _validationResult.AssertArgumentFalse(matrizIcms == null, "Não existe registro ICMS na matriz fiscal.");
                            if (matrizIcms != null)
                            {
                                _validationResult.AssertArgumentFalse(!int.TryParse(matrizIcms.TaxCstCode, out var icmsCst), "TaxCstCode - ICMS cadastrado sem informar CST");
                                _validationResult.AssertArgumentFalse(!icmsCstNaoAliquotaValida.Contains(icmsCst), "TaxCstCode - ICMS cadastrado sem informar CST");
                            }
                        }
                    }


                // CT-e returns here, so the per-item checks below never run for it.
                return _validationResult;
            }
            // Returning on an earlier failure keeps the loop from enumerating a null Items or
            // taxMatrix.
            if (!_validationResult.isValid)
                return _validationResult;
            // An NFC-e billing address without a state takes the company's state. This changes the
            // invoice passed in and gives the state filter below a value to match.
            if (invoice.InvoiceModel == EnumInvoiceModel.NFCe && invoice.BillingAddress != null && invoice.BillingAddress.State == null)
            {
                invoice.BillingAddress.State = invoice.CompanyFatAddress.StateUF;
            }
            foreach (var item in invoice.Items)
            {
                // A null column in a matrix row acts as a wildcard, so a row whose only filled
                // column is StateName "SP" matches every item billed to SP. CF-e uses NFC-e rows.
                // The item's service flag (null counts as 0) must match whether the row's class is
                // Service. When the company has an activity code, the row's TaxCalcID must equal
                // emissioncode unless RegimeGate.Applies returns true for the company's CRT.
                var matrizFiscal = invoice.taxMatrix
                    .Where(x =>
                        (x.ItemID == null || x.ItemID == item.ItemID)
                        && (x.TaxNcmCodeID == null || x.TaxNcmCodeID == item.NcmID)
                        && (x.ItemTypeID == null || x.ItemTypeID == item.TaxItemTypeID)
                        && (x.TaxCfopID == null || x.TaxCfopID == item.TaxCfopID)
                        && (x.StateName == null || x.StateName == invoice.BillingAddress.State)
                            && (x.InvoiceModelID == (int)(invoice.InvoiceModel == EnumInvoiceModel.CFe ? EnumInvoiceModel.NFCe : invoice.InvoiceModel))
                            && (item.IsService ?? 0) == (x.TaxClassID == (int)EnumTaxClass.Service ? 1 : 0)
                            && (invoice.CompanyActivityCodeID < 1 || x.TaxCalcID == emissioncode || Utility.Tools.RegimeGate.Applies(invoice.CompanyCrt, "ValidationTax.MatrixFilter"))).ToList();

                // Among the matching rows, the one with the highest GetScore wins. A PIS row is
                // required only for non-service items. A CST that fails to parse leaves pisCst as
                // 0, which is not in the list, so both assertions fire.
                var matrizPis = matrizFiscal.Where(x => x.TaxTributeID == (int)EnumTaxTribute.PIS).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                _validationResult.AssertArgumentFalse(matrizPis == null && (item.IsService ?? 0) != 1, "Não existe registro PIS na matriz fiscal.");
                if (matrizPis != null)
                {
                    _validationResult.AssertArgumentFalse(!int.TryParse(matrizPis.TaxCstCode, out var pisCst), "TaxCstCode - PIS cadastrado sem informar CST");
                    _validationResult.AssertArgumentFalse(!pisCstNaoAliquotaValida.Contains(pisCst), "TaxCstCode - PIS cadastrado sem informar CST");
                }

                // COFINS follows the PIS rules and is checked against the PIS list.
                var matrizCofins = matrizFiscal.Where(x => x.TaxTributeID == (int)EnumTaxTribute.COFINS).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                _validationResult.AssertArgumentFalse(matrizCofins == null && (item.IsService ?? 0) != 1, "Não existe registro COFINS na matriz fiscal.");
                if (matrizCofins != null)
                {
                    _validationResult.AssertArgumentFalse(!int.TryParse(matrizCofins.TaxCstCode, out var cofinsCst), "TaxCstCode - COFINS cadastrado sem informar CST");
                    _validationResult.AssertArgumentFalse(!pisCstNaoAliquotaValida.Contains(cofinsCst), "TaxCstCode - COFINS cadastrado sem informar CST");
                }

                // Service items need an ISSQN row and skip the IPI and ICMS checks through
                // continue.
                if ((item.IsService ?? 0) == 1)
                {
                    var issMatrizFiscal = matrizFiscal.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                    _validationResult.AssertArgumentNotNull(issMatrizFiscal, "Não existe registro ISS na matriz fiscal.");
                    continue;
                }
                // IPI is optional; its CST is checked only when a row matches.
                var matrizIpi = matrizFiscal.Where(x => x.TaxTributeID == (int)EnumTaxTribute.IPI).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                if (matrizIpi != null)
                {
                    _validationResult.AssertArgumentFalse(!int.TryParse(matrizIpi.TaxCstCode, out var ipiCst), "TaxCstCode - IPI cadastrado sem informar CST");
                    _validationResult.AssertArgumentFalse(!ipiCstNaoAliquotaValida.Contains(ipiCst), "TaxCstCode - IPI cadastrado sem informar CST");
                }

                // Every non-service item needs an ICMS row. A CST that fails to parse becomes 0,
                // which is in the ICMS list, so only the first assertion reports it.
                var matrizIcms = matrizFiscal.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                _validationResult.AssertArgumentFalse(matrizIcms == null, "Não existe registro ICMS na matriz fiscal.");
                if (matrizIcms != null)
                {
                    _validationResult.AssertArgumentFalse(!int.TryParse(matrizIcms.TaxCstCode, out var icmsCst), "TaxCstCode - ICMS cadastrado sem informar CST");
                    _validationResult.AssertArgumentFalse(!icmsCstNaoAliquotaValida.Contains(icmsCst), "TaxCstCode - ICMS cadastrado sem informar CST");
                }
            }
            return _validationResult;
        }
    }
}
