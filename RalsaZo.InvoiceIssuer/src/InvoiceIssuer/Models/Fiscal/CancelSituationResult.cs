/*
 * Describes a cancellation situation with protocol, reason, optional registration date and event
 * description; all setters are private, so outside code can only read them.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public sealed class CancelSituationResult
    {
        public EnumCancelSituation Situation { get; private set; }

        public string Protocol { get; private set; }
        public string Reason { get; private set; }

        public DateTimeOffset? RegistrationDate { get; private set; }
        public string EventDescription { get; private set; }
    }


}
