using System;
using System.Threading;

namespace RalsaZo.InvoiceIssuer.Models.ViewModel
{
    /// <summary>
    /// Tempos limite das requisições: Connect (estabelecer a conexão), Response
    /// (resposta HTTP), Deadline (teto total) e ConsultLimit (consulta pós-timeout).
    /// </summary>
    public static class RequestTimeouts
    {
        public static readonly TimeSpan Connect = TimeSpan.FromSeconds(10);

        public static readonly TimeSpan DefaultResponse = TimeSpan.FromSeconds(100);

        public static readonly TimeSpan LoadBalancerMargin = TimeSpan.FromSeconds(5);

        public static readonly TimeSpan LoadBalancer = TimeSpan.FromSeconds(120);

        /// <summary>
        /// This override is per async flow. When it is unset, Response is 100 s.
        /// </summary>
        private static readonly AsyncLocal<TimeSpan?> responseLimit = new AsyncLocal<TimeSpan?>();

        public static TimeSpan Response => responseLimit.Value ?? DefaultResponse;

        /// <summary>
        /// Variável de ambiente com o limite, em milissegundos, da consulta pós-timeout.
        /// </summary>
        public const string ConsultLimitVariable = "EVENT_CONSULT_TIMEOUT_MS";

        /// <summary>
        /// The 120 s balancer limit minus the 5 s margin gives 115 s.
        /// </summary>
        public static TimeSpan Deadline => LoadBalancer - LoadBalancerMargin;

        /// <summary>
        /// The cast drops fractional milliseconds, e.g. 100 s gives 100000.
        /// </summary>
        public static int ResponseMilliseconds => (int)Response.TotalMilliseconds;

        private static readonly TimeSpan DefaultConsultLimit = TimeSpan.FromSeconds(15);

        private static readonly TimeSpan MinimumConsultLimit = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The variable is read on every access. Unparsable values or values under 1000 ms fall
        /// back to 15 s, e.g. "500" gives 15 s and "2000" gives 2 s.
        /// </summary>
        public static TimeSpan ConsultLimit =>
            Environment.GetEnvironmentVariable(ConsultLimitVariable) is string configured
            && Int32.TryParse(configured, out int ms)
            && TimeSpan.FromMilliseconds(ms) >= MinimumConsultLimit
                ? TimeSpan.FromMilliseconds(ms)
                : DefaultConsultLimit;
    }
}
