/*
 * Groups a partner account with its contestations, its remittance files and a lookup from
 * contestation occurrence codes to their descriptions. The constructor fills only the occurrence
 * list. The account and the other two lists stay null until they are assigned.
 */
using Ardalis.SmartEnum;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BoaVista
{
    public class BaseData
    {
        public Account Account { get; set; }

        public List<RemittanceContestation> Contestations { get; set; }

        public List<RemittanceFile> Files { get; set; }

        public List<RemittanceContestationOcurrency> Ocurrencies { get; set; }

        /// <summary>
        /// Seeds the four known occurrence codes: 0, 5, 7 and 8.
        /// </summary>
        public BaseData()
        {
            Ocurrencies = new List<RemittanceContestationOcurrency>();
            Ocurrencies.Add(new RemittanceContestationOcurrency() { ContestationCode = 0, Ocurrency = "Em análise" });
            Ocurrencies.Add(new RemittanceContestationOcurrency() { ContestationCode = 5, Ocurrency = "Não localizado" });
            Ocurrencies.Add(new RemittanceContestationOcurrency() { ContestationCode = 7, Ocurrency = "Contestação acatada" });
            Ocurrencies.Add(new RemittanceContestationOcurrency() { ContestationCode = 8, Ocurrency = "Contestação não acatada" });

        }
    }
}
