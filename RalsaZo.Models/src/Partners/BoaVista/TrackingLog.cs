/*
 * Records one tracking entry for an install: company CNPJ as text, name, device, IP and its
 * location, time, system and log, plus the Sended flag, a type and a message.
 */
using Ardalis.SmartEnum;
using System;

namespace RalsaZo.Models.Partners.BoaVista
{
    public class TrackingLog
    {
        public long InstallID { get; set; }
        public string Cnpj { get; set; }
        public string OfficialName { get; set; }
        public string SourceDevice { get; set; }
        public string SourceIP { get; set; }
        public string SourceIPLocation { get; set; }
        public DateTime TrackingLogDate { get; set; }
        public string OperationalSystem { get; set; }
        public string Log { get; set; }
        public bool Sended { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }
}
