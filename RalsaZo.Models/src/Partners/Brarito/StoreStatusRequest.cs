/*
 * Request shape that wraps one StatusOperacaoLoja object, which holds siglaLoja and codigoLoja
 * strings, a DateTime event date and a status string.
 */
using System;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class StoreStatusRequest
    {
        public StatusOperacaoLoja statusOperacaoLoja { get; set; }

        /// <summary>
        /// Unlike the outer class, this nested class has no IgnoreAngularGenerator attribute.
        /// </summary>
        public class StatusOperacaoLoja
        {
            public string siglaLoja { get; set; }
            public string codigoLoja { get; set; }
            public DateTime dataEvento { get; set; }
            public string statusOperacao { get; set; }
        }

    }
}
