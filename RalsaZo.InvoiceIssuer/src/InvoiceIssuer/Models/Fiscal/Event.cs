/*
 * Keeps the data of one fiscal event tied to an invoice, deriving part of it from other
 * properties. Assigning Type fills Description and blanks those of Protocol, Justification and
 * Correction that this kind of event does not use, so Type must be set before them or their values
 * are lost. Key is rebuilt on each read, Cnpj is padded on read and Correction is cleaned on
 * write.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    using System;
    using System.Collections.Generic;
    using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
    using RalsaZo.InvoiceIssuer.Utility.Tools;
    using Base;

    /// <summary>
    /// Este tipo é utilizado para identificar os Eventos da NFe e manter armazenado os dados dos mesmos.
    /// </summary>
    public class Event : BaseFiscal
    {
        #region MyRegion

        /// <summary>
        /// Backing fields: type feeds Key directly, correction holds the already processed text,
        /// and cnpj holds the raw value the Cnpj getter pads on every read.
        /// </summary>
        private int type;
        private string correction;
        private string cnpj;

        #endregion

        #region Propriedades da Tabela

        public int InstallID { get; set; }

        public int InvoiceID { get; set; }

        public string Description { get; private set; }

        public int Type
        {
            get { return type; }

            set
            {
                // Cancelamento keeps Protocol and Justification, Correcao keeps only Correction,
                // NaoRealizada and Desacordo keep Justification, VinculacaoPagamento keeps
                // Protocol, and the other cases clear all three. A value matching no case leaves
                // Description and those fields as they were.
                switch (value)
                {
                    case (int)EnumEventType.Cancelamento: Description = EnumTools.GetDescription(EnumEventType.Cancelamento); this.Correction = string.Empty; break;
                    case (int)EnumEventType.Correcao: Description = EnumTools.GetDescription(EnumEventType.Correcao); this.Protocol = string.Empty; this.Justification = string.Empty; break;
                    case (int)EnumEventType.Confirmacao: Description = EnumTools.GetDescription(EnumEventType.Confirmacao); this.Protocol = string.Empty; this.Justification = string.Empty; this.Correction = string.Empty; break;
                    case (int)EnumEventType.Ciencia: Description = EnumTools.GetDescription(EnumEventType.Ciencia); this.Protocol = string.Empty; this.Justification = string.Empty; this.Correction = string.Empty; break;
                    case (int)EnumEventType.Desconhecimento: Description = EnumTools.GetDescription(EnumEventType.Desconhecimento); this.Protocol = string.Empty; this.Justification = string.Empty; this.Correction = string.Empty; break;
                    case (int)EnumEventType.NaoRealizada: Description = EnumTools.GetDescription(EnumEventType.NaoRealizada); this.Protocol = string.Empty; this.Correction = string.Empty; break;
                    case (int)EnumEventType.Desacordo: Description = EnumTools.GetDescription(EnumEventType.Desacordo); this.Protocol = string.Empty; this.Correction = string.Empty; break;
                    case (int)EnumEventType.VinculacaoPagamento: Description = EnumTools.GetDescription(EnumEventType.VinculacaoPagamento); this.Justification = string.Empty; this.Correction = string.Empty; break;
                    case (int)EnumEventType.ConciliacaoFinanceira: Description = EnumTools.GetDescription(EnumEventType.ConciliacaoFinanceira); this.Protocol = string.Empty; this.Justification = string.Empty; this.Correction = string.Empty; break;
                }

                // Stored after the switch, so the raw number is kept even when no case matched.
                type = value;
            }
        }

        public string Key
        {
            get
            {
                // The int type concatenates as its decimal digits, then Danfe, then Sequence run
                // through FormatLength with width 3 for CTe and 2 for any other model; a null
                // Danfe adds nothing.
                if (InvoiceModel == EnumInvoiceModel.CTe)
                    return this.type + this.Danfe + this.Sequence.FormatLength(3);
                else
                    return this.type + this.Danfe + this.Sequence.FormatLength(2);
            }
        }

        /// <summary>
        /// Only reads are normalised: null or empty gives empty, up to 11 characters pads left with
        /// zeros to 11 ("123" becomes "00000000123"), 12 to 14 pads to 14, and anything longer
        /// returns empty.
        /// </summary>
        public string Cnpj { get { return string.IsNullOrEmpty(cnpj) ? string.Empty : cnpj.Length <= 11 ? cnpj.PadLeft(11, '0') : cnpj.Length > 11 && cnpj.Length <= 14 ? cnpj.PadLeft(14, '0') : string.Empty; } set { cnpj = value; } }

        public string Danfe { get; set; }

        public DateTime EventDate { get; set; }

        public string Date { get; set; }

        public int Sequence { get; set; }

        public string Protocol { get; set; }

        public string Justification { get; set; }

        /// <summary>
        /// Null or empty is stored as empty; other text goes through RemoveSpecialCharacters with
        /// the list ":.,;$/-" and then FormatMaxLength with 4900, and the getter returns that
        /// processed text.
        /// </summary>
        public string Correction { get { return this.correction; } set { this.correction = !string.IsNullOrEmpty(value) ? value.RemoveSpecialCharacters(false, true, false, false, ":.,;$/-").FormatMaxLength(4900, true) : string.Empty; } }

        public string CorrectionField { get; set; }

        public string CorrectionGroup { get; set; }

        public string CompanyIM { get; set; }

        public string StateUf { get; set; }

        public bool? InHomologation { get; set; }

        public bool? InRuralProducer { get; set; }

        public List<EventPayment> Payments { get; set; }

        public string VerAplic { get; set; }

        public int? AuthorType { get; set; }

        public PaymentTransactionLink PaymentLink { get; set; }

        #endregion
    }
}
