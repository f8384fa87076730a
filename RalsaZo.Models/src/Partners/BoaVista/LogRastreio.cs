/*
 * Turns a tracking log into one pipe-delimited acceptance-trace line. The constructor copies the
 * log's company, device, IP, location, time, system and navigation fields. GetAsTextLine writes
 * them in that order, followed by a fixed platform name. Only the company name is truncated; the
 * other text fields are written whole.
 */
using Ardalis.SmartEnum;
using System;
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    public class LogRastreio
    {
        /// <summary>
        /// CNPJ da fonte
        /// </summary>
        public long CnpjFonte { get; set; }

        /// <summary>
        /// Razao social da fonte
        /// </summary>
        public string RazaoSocial { get; set; }

        public string AparelhoOrigem { get; set; }
        public string IPOrigem { get; set; }
        public string LocalizacaoIPOrigem { get; set; }
        public DateTime DataHoraAceite { get; set; }
        public string SistemaOperacional { get; set; }
        public string LogNavegacao { get; set; }
        public string Plataforma { get { return "RalsaZo"; } }

        public LogRastreio(TrackingLog trackingLog)
        {
            // Same parse rule as the registration line: Cnpj must hold digits only, or this
            // throws.
            CnpjFonte = long.Parse(trackingLog.Cnpj);
            RazaoSocial = trackingLog.OfficialName;

            AparelhoOrigem = trackingLog.SourceDevice;
            IPOrigem = trackingLog.SourceIP;
            LocalizacaoIPOrigem = trackingLog.SourceIPLocation;
            DataHoraAceite = trackingLog.TrackingLogDate;
            SistemaOperacional = trackingLog.OperationalSystem;
            LogNavegacao = trackingLog.Log;
        }

        /// <summary>
        /// Calls ToString on every text field except the name, so each of those fields must be
        /// non-null before this runs.
        /// </summary>
        public string GetAsTextLine()
        {
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append(CnpjFonte.ToString().PadLeft(14, '0'));
            strReturn.Append("|");
            strReturn.Append(Utils.Left(RazaoSocial, 60));
            strReturn.Append("|");
            strReturn.Append(AparelhoOrigem.ToString());
            strReturn.Append("|");
            strReturn.Append(IPOrigem.ToString());
            strReturn.Append("|");
            strReturn.Append(LocalizacaoIPOrigem.ToString());
            strReturn.Append("|");
            // Date and time run together with no separator; for example, 6 Sep 2011 14:05:09
            // becomes 06092011140509.
            strReturn.Append(DataHoraAceite.ToString("ddMMyyyyHHmmss"));
            strReturn.Append("|");
            strReturn.Append(SistemaOperacional.ToString());
            strReturn.Append("|");
            strReturn.Append(LogNavegacao.ToString());
            strReturn.Append("|");
            strReturn.Append(Plataforma.ToString());

            return strReturn.ToString();
        }
    }
}
