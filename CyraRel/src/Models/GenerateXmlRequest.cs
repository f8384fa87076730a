/*
 * Holds invoice and incident objects, two text fields, a sign-XML flag and a method code, with no
 * validation.
 */
using RalsaZo.Models.Fiscal;
using System;

namespace CyraRel.Models
{
    public class GenerateXmlRequest
    {
        public Invoice invoice { get; set; }
        public Incident incident { get; set; }
        public String invoiceData { get; set; }
        public String invoiceControlData { get; set; }
        public Boolean signXml { get; set; }
        public int methodRequest { get; set; }
    }
}
