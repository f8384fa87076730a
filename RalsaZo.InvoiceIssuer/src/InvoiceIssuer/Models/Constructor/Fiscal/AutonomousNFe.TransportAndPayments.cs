/*
 * Turns the carrier, volume, billing-installment, payment and payment-link data of `_invoice` into
 * flat formatted fields and lists of anonymous objects on this partial `AutonomousNFe`. Each
 * protected virtual setter reads `_invoice` and writes its own group of members, such as
 * `ShippingType`, the `Transport*` fields, the volume fields, `ListDuplicates`, `ListPayments`,
 * `changeValue` and `ListPaymentLinks`. Several setters branch the same way, on
 * `EnumInvoiceModel.NFCe` and on `IsDanfeSimplifiedType2`. `setPayments` also reads `icmsTotvII`,
 * `icmsTotvIPI` and `icmsTotvST`, so those members need their values before it runs.
 */
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility;
using RalsaZo.InvoiceIssuer.Utility.Tools;
//using RalsaZo.InvoiceIssuer.Utility.Validation.Fiscal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    public partial class AutonomousNFe : BaseAutonomous
    {
        protected virtual void setShippingType()
        {
            // With no carrier the method returns early and `ShippingType` keeps whatever value it
            // already had.
            if (_invoice.InvoiceCarrier == null)
                return;

            // NFC-e, or a simplified type-2 DANFE whose consumer presence code is not 4, always
            // gets "9" whatever the carrier's `ShippingTypeID` is.
            if (_invoice.InvoiceModel == EnumInvoiceModel.NFCe || (IsDanfeSimplifiedType2 && InvoiceConsumerPresenceCodeFormatted != 4))
            {
                this.ShippingType = "9";
            }
            else
            {
                // Tipo de transportadora
                switch (_invoice.InvoiceCarrier.ShippingTypeID)
                {
                    // Maps `ShippingTypeID` to the output code; the IDs are not in code order. For
                    // example, 83 gives "3" and 82 gives "9".
                    case 79:
                        this.ShippingType = "0";
                        break;
                    case 80:
                        this.ShippingType = "1";
                        break;
                    case 81:
                        this.ShippingType = "2";
                        break;
                    case 83:
                        this.ShippingType = "3";
                        break;
                    case 84:
                        this.ShippingType = "4";
                        break;
                    case 82:
                        this.ShippingType = "9";
                        break;
                    // An ID outside 79–84 gives an empty `ShippingType`, not an exception.
                    default:
                        this.ShippingType = string.Empty;
                        break;
                }
            }
        }

        protected virtual void setTransport()
        {
            // Only `TransportDocument` is cleared on this path; the other transport fields are
            // left as they were.
            if (_invoice?.InvoiceModel == EnumInvoiceModel.NFCe || _invoice.InvoiceCarrier == null)
            {
                this.TransportDocument = string.Empty;

            }
            else
            {
                // Transportador
                if (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CnpjCpf.CleanDocument()))
                {
                    // A CNPJ is fitted to 14 characters and a CPF to 11. A document that is
                    // neither gives an empty `TransportDocument`. If the cleaned document is
                    // empty, `TransportDocument` is not assigned at all.
                    if (_invoice.InvoiceCarrier.CnpjCpf.IsCnpj())
                        this.TransportDocument = _invoice.InvoiceCarrier.CnpjCpf.FormatMaxLength(14, false);
                    else if (_invoice.InvoiceCarrier.CnpjCpf.IsCpf())
                        this.TransportDocument = _invoice.InvoiceCarrier.CnpjCpf.FormatMaxLength(11, false);
                    else
                        this.TransportDocument = string.Empty;
                }

                // The carrier name is not checked for empty like the fields below it. The name and
                // the address are both cut to 60 characters after special characters are removed.
                this.TransportName = _invoice.InvoiceCarrier.Name.RemoveSpecialCharacters().FormatMaxLength(60, true);
                // The IE is blank when it is missing or `IsIeIsento` is true. Otherwise it is
                // formatted through the carrier's `State`.
                this.TransportIE = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.Ie) && !_invoice.InvoiceCarrier.Ie.IsIeIsento() ? _invoice.InvoiceCarrier.State.FormatIe(_invoice.InvoiceCarrier.Ie, false) : string.Empty;
                this.TransportAddress = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.Address) ? _invoice.InvoiceCarrier.Address.RemoveSpecialCharacters().FormatMaxLength(60, true) : string.Empty;
                this.TransportCity = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.City) ? _invoice.InvoiceCarrier.City.RemoveSpecialCharacters() : string.Empty;
                this.TransportState = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.State) ? _invoice.InvoiceCarrier.State.RemoveSpecialCharacters() : string.Empty;
                this.TransportANTTCode = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.AnttCode) ? _invoice.InvoiceCarrier.AnttCode.RemoveSpecialCharacters() : string.Empty;

                // The vehicle plate and vehicle state are written only as a pair, and only outside
                // the simplified type-2 DANFE. The plate keeps alphanumerics and is upper-cased.
                if (!IsDanfeSimplifiedType2 && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.VehiclePlate) && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.VehicleState))
                {
                    this.TransportVehiclePlate = _invoice.InvoiceCarrier.VehiclePlate.RemoveSpecialCharacters(alphaNumeric: true).ToUpper();
                    this.TransportVehicleState = _invoice.InvoiceCarrier.VehicleState.RemoveSpecialCharacters().ToUpper();
                }
            }
        }

        protected virtual void setVolume()
        {
            // With no carrier the method returns early and `IsVolumeAmount` is not touched.
            if (_invoice.InvoiceCarrier == null)
                return;

            // Dados dos volumes do produto
            if (_invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault() <= 0 &&
                string.IsNullOrEmpty(_invoice.InvoiceCarrier.VolumeType) &&
                string.IsNullOrEmpty(_invoice.InvoiceCarrier.VolumeMark) &&
                string.IsNullOrEmpty(_invoice.InvoiceCarrier.VolumeNumber) &&
                _invoice.InvoiceCarrier.NetWeight.GetValueOrDefault() <= 0 &&
                _invoice.InvoiceCarrier.GrossWeight.GetValueOrDefault() <= 0)
            {
                // The volume group is turned off only when every one of the six volume fields is
                // empty or not positive.
                this.IsVolumeAmount = false;
            }
            else
            {
                // If any one field has data, all of them are written. Missing ones become 0 or
                // empty; for example, a gross weight alone still sets `VolumeAmount` to 0.
                this.IsVolumeAmount = true;
                this.VolumeAmount = _invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault();
                this.VolumeType = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.VolumeType) ? _invoice.InvoiceCarrier.VolumeType.RemoveSpecialCharacters() : string.Empty;
                this.VolumeMark = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.VolumeMark) ? _invoice.InvoiceCarrier.VolumeMark.RemoveSpecialCharacters() : string.Empty;
                this.VolumeNumber = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.VolumeNumber) ? _invoice.InvoiceCarrier.VolumeNumber.RemoveSpecialCharacters() : string.Empty;
                // Weights that are zero or below are left blank. Positive weights are formatted
                // with 3 decimals.
                this.NetWeight = _invoice.InvoiceCarrier.NetWeight.GetValueOrDefault() > 0 ? _invoice.InvoiceCarrier.NetWeight.Value.FormatDecimalEN(15, 3) : string.Empty;
                this.GrossWeight = _invoice.InvoiceCarrier.GrossWeight.GetValueOrDefault() > 0 ? _invoice.InvoiceCarrier.GrossWeight.Value.FormatDecimalEN(15, 3) : string.Empty;
            }
        }

        /// <summary>
        /// Billing is skipped for NFC-e, for the simplified type-2 DANFE, and when `Total` or
        /// `Total + Discount` is zero or less.
        /// </summary>
        protected virtual void setDuplicates()
        {
            // Cobrança
            if (_invoice.InvoiceModel == EnumInvoiceModel.NFCe || IsDanfeSimplifiedType2 || _invoice.Total <= 0 || (_invoice.Total + _invoice.Discount) <= 0)
            {
                this.IsBilling = false;
            }
            else
            {
                this.BillNumberFormatted = _invoice.OriginKey.ToString().RemoveSpecialCharacters();
                // The origin value is rebuilt from the net total plus the discount. For example,
                // `Total` 90 and `Discount` 10 give 100.
                this.OriginValue = ( _invoice.Total + _invoice.Discount ).FormatDecimalEN(15, 2);
                this.DiscountValue = _invoice.Discount.FormatDecimalEN(15, 2);
                this.TotalValue = _invoice.Total.FormatDecimalEN(15, 2);

                var ret = new List<object>();

                if (_invoice.Duplicates != null)
                {
                    var grouped = this.groupEqualPayments();

                    // Installments are listed only when at least one grouped due date is after
                    // `IssueDate`. Otherwise `ListDuplicates` ends up empty while `IsBilling` is
                    // still true.
                    if (grouped.Count > 0 && grouped.Any(x => x.ExpireDate > _invoice.IssueDate))
                    {
                        int i = 1;
                        foreach (var dup in grouped)
                        {
                            // Each entry carries its values twice: an EN-formatted value and a
                            // yyyy-MM-dd date, plus a pt-BR value and a dd/MM/yyyy date.
                            ret.Add(new
                            {
                                DuplicateNumber = i.ToString().PadLeft(3, '0'),
                                ExpireDate = dup.ExpireDate != DateTime.MinValue && dup.ExpireDate.Year > 1 ? dup.ExpireDate.ToString("yyyy-MM-dd") : string.Empty,
                                TotalValue = dup.Value.FormatDecimalEN(15, 2),
                                ExpireDateStr = dup.ExpireDate != DateTime.MinValue && dup.ExpireDate.Year > 1 ? dup.ExpireDate.ToString("dd/MM/yyyy") : string.Empty,
                                TotalValueStr = dup.Value.FormatDecimalPtBr(15, 2)
                            });
                            // The installment number starts at 1 and is zero-padded to three
                            // digits: "001", "002", and so on.
                            i++;
                        }
                    }
                }

                this.ListDuplicates = ret;
                this.IsBilling = true;
            }
        }

        /// <summary>
        /// Merges duplicates that share a due date by summing their values, then sorts them by
        /// date. For example, 100 and 50 due on the same day become one entry of 150. An empty
        /// `Duplicates` gives an empty list.
        /// </summary>
        private List<InvoiceDuplicate> groupEqualPayments()
        {
            return _invoice.Duplicates
                .GroupBy(d => d.ExpireDate)
                .Select(g => new InvoiceDuplicate
                {
                    ExpireDate = g.Key,
                    Value = g.Sum(s => s.Value)
                })
                .OrderBy(o => o.ExpireDate)
                .ToList();
        }

        protected virtual void setPayments()
        {
            if (_invoice.Payments == null)
                return;

            var ret = new List<object>();

            // `flagPix` becomes 1 when the first payment's `PaymentTypeID` is not in this set, and
            // 0 when it is.
            int[] inImmediatePaymentTypeID = new int[] { 1, 5, 14 };

            // This flag for the billing state is passed to both `PayerEstablishment` and
            // `PaymentDate` below.
            bool grupoYaNt2023004 = PaymentGroupRules.IsEnabledForState(this.configuration, _invoice.CompanyFatAddress?.StateUF);

            List<InvoicePayment> pagamentosLocal = _invoice.Payments.Where(x => x.Value >= 0).ToList();

            List<InvoicePayment> locaisDiferentes = pagamentosLocal.Where(x => x.IntegrationType.GetValueOrDefault() == 1).ToList();

            InvoicePayment invoicePaymentCodeOwner = pagamentosLocal.Count == 1 ? pagamentosLocal[0] : locaisDiferentes.Count == 1 ? locaisDiferentes[0] : null;

            // An NF-e with no payments at all gets a single entry with type "90" and value 0.
            if (_invoice.InvoiceModel == EnumInvoiceModel.NFe && _invoice.Payments.Count == 0)
            {
                ret.Add(new
                {
                    PaymentTypeId = "90",
                    PaymentValue = 0
                });
            }
            else
            {
                if (_invoice.InvoiceModel == EnumInvoiceModel.NFe && (_invoice.TargetIssueCode != "3" || _invoice.TargetIssueCode != "4"))
                {
                    // This branch emits only the first payment, including one with a negative
                    // value.
                    var p = _invoice.Payments[0];

                    var flagPix = !inImmediatePaymentTypeID.Contains(p.PaymentTypeID) ? 1 : 0;

                    // `idGrupoEstabPagador` is "1" when `IntegrationType` is 1, otherwise "2" when
                    // `paymentType` is 3 or 4, otherwise empty.
                    string idGrupoEstabPagador = (p.IntegrationType.GetValueOrDefault() == 1) ? "1" : (p.paymentType == 3 || p.paymentType == 4) ? "2" : string.Empty;

                    // NT2023.004 — payer establishment and payment date
                    var estab = PaymentGroupRules.PayerEstablishment(grupoYaNt2023004, p.PaymentEstablishmentCnpj, p.PaymentEstablishmentUF, _invoice.Company?.Cnpj);

                    // `StandardPaymentValue` here is the invoice total plus `icmsTotvII`,
                    // `icmsTotvIPI` and `icmsTotvST`, not the payment's own value.
                    ret.Add(new
                    {
                        PaymentTypeId = p.paymentType.ToString("00"),
                        PaymentTypeDescription = p.paymentType == 99 ? p.Name : string.Empty,
                        StandardPaymentValue = NumericTools.FormatDecimalEN(_invoice.Total + this.icmsTotvII + this.icmsTotvIPI + this.icmsTotvST, 15, 2),
                        PaymentValue = p.Value.FormatDecimalEN(15, 2),
                        FlagInPix = flagPix,

                        // YA01-NT-2023.011
                        CardBrandCode = !string.IsNullOrEmpty(p.CardBrandCode) ? p.CardBrandCode.PadLeft(2, '0') : string.Empty,
                        CardAccreditationIdentifier = !string.IsNullOrEmpty(p.TerminalID) ? p.TerminalID.FormatMaxLength(40, true) : string.Empty,

                        // YA01-NT-2023.004
                        idGrupoEstabPagador = idGrupoEstabPagador,
                        PayerEstablishmentCNPJFormatted = estab.Cnpj,
                        PayerEstablishmentUF = estab.UF,
                        PaymentDate = PaymentGroupRules.PaymentDate(grupoYaNt2023004, _invoice.IssueDate, idGrupoEstabPagador, flagPix),

                        // YA01-NT-2023.005 — CNPJ da instituição detentora do terminal
                        AcquirerCNPJFormatted = formatAcquirerCnpj(p.AcquirerCnpj),
                        AuthorizationCode = p.PaymentCode,
                    });
                }
                else
                {
                    // Every non-negative payment becomes one entry, and its standard value equals
                    // its own value. Here a missing card brand gives null rather than an empty
                    // string.
                    _invoice.Payments.Where(y => y.Value >= 0).ToList().ForEach(p => ret.Add(new
                    {
                        PaymentTypeId = p.paymentType.ToString("00"),
                        PaymentTypeDescription = p.paymentType == 99 ? p.Name : string.Empty,
                        StandardPaymentValue = p.Value.FormatDecimalEN(15, 2),
                        PaymentValue = p.Value.FormatDecimalEN(15, 2),
                        CardBrandCode = !string.IsNullOrEmpty(p.CardBrandCode) ? p.CardBrandCode.PadLeft(2, '0') : null,
                        CardAccreditationIdentifier = !string.IsNullOrEmpty(p.TerminalID) ? p.TerminalID.FormatMaxLength(40, true) : string.Empty,
                    }));
                }
            }

            // Negative payments are treated as change, but only for NFC-e or the simplified type-2
            // DANFE. Their sum is negated; for example, -5.50 and -2.00 give 7.50 before
            // formatting. Otherwise `changeValue` is empty.
            changeValue = _invoice.Payments.Where(x => x.Value < 0).ToList().Count > 0 && (_invoice.InvoiceModel == EnumInvoiceModel.NFCe || _invoice.IsDanfeSimplifiedType2()) ? (_invoice.Payments.Where(x => x.Value < 0).ToList().Sum(x => x.Value) * -1).FormatDecimalEN(15, 2) : string.Empty;

            // `ListPayments` is assigned on every path except the early return when `Payments` is
            // null.
            ListPayments = ret;
        }

        protected virtual void setPaymentLinks()
        {
            var links = _invoice.PaymentTransactionLinks;
            if (links == null || links.Count == 0)
                return;

            // `numbers` is indexed in step with `links`, so `numbers[index]` is the number for the
            // link at the same position.
            var numbers = PaymentTransactionLink.ResolveNPag(links);

            this.ListPaymentLinks = links.Select((link, index) => (object)new
            {
                // The number is zero-padded to three digits, so 7 becomes "007".
                PaymentLinkNumber = numbers[index].ToString().PadLeft(3, '0'),
                TransactionId = link.IdTransacaoFormatted,
                NetworkType = link.TpMeioPgtoFormatted,
                ReceiverCnpj = link.CnpjRecebFormatted,
                PspBaseCnpj = link.CnpjBasePspFormatted,
            }).ToList();

            // `HasPaymentLinks` is set only when at least one link exists. A null or empty list
            // leaves it and `ListPaymentLinks` unchanged.
            this.HasPaymentLinks = true;
        }

        /// <summary>
        /// YA01-NT-2023.005: <c>cnpjInstituicao</c> must be formatted EXACTLY 14 numeric
        /// characters (14 positions, no CPF allowed). Anything else is omitted.
        /// </summary>
        private static string formatAcquirerCnpj(string cnpj)
        {
            // Null becomes empty, and punctuation is dropped so that a masked CNPJ keeps only its
            // digits.
            var digits = new string((cnpj ?? string.Empty).Where(char.IsDigit).ToArray());
            // Exactly 14 digits pass. An 11-digit value, such as a CPF, returns an empty string.
            return digits.Length == 14 ? digits : string.Empty;
        }
    }
}
