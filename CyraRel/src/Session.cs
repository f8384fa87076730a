using CyraRel.Models;
using System.Collections.Generic;

namespace CyraRel
{
    /// <summary>
    /// Cupons SAT desta execução, por venda: evita emitir de novo uma venda já enviada ao SAT
    /// </summary>
    public static class Session
    {
        private static readonly Dictionary<string, SendSatResponse> satEmissions = new Dictionary<string, SendSatResponse>();

        /// <summary>
        /// Registra o início da emissão da venda (ainda sem resposta do SAT)
        /// </summary>
        public static void AddSatEmission(string pdvID, string operationID)
        {
            lock (satEmissions)
            {
                if (!satEmissions.ContainsKey(operationID))
                    satEmissions.Add(operationID, null);
            }
        }

        public static void UpdateSatEmission(string operationID, SendSatResponse response)
        {
            lock (satEmissions)
                satEmissions[operationID] = response;
        }

        public static bool ExistsSentSatCoupon(string operationID)
        {
            lock (satEmissions)
                return operationID != null && satEmissions.TryGetValue(operationID, out SendSatResponse response) && response != null;
        }

        public static SendSatResponse GetSendSatResponse(string operationID)
        {
            lock (satEmissions)
                return satEmissions.TryGetValue(operationID, out SendSatResponse response) ? response : null;
        }
    }
}
