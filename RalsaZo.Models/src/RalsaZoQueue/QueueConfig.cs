/*
 * Maps a queue operation to the SQS queue name, URL and ARN it uses; the operation enum comes from
 * the RalsaZo.Models.Queue namespace imported here.
 */
using RalsaZo.Models.Queue;
using System;

namespace RalsaZo.Models.RalsaZoQueue
{
    public class QueueConfig
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string Arn { get; set; }

        /// <summary>
        /// Each call builds a new instance, so a caller may change the result without affecting
        /// others; in both mapped cases Name equals the last segment of Url and Arn.
        /// </summary>
        public static QueueConfig Get(QueueOperationTypes operation) {

            switch (operation) {

                case QueueOperationTypes.SincronizacaoPafEcf:
                    return new QueueConfig() { Name = "SyncPafEcf", Url = "https://sqs.us-west-2.amazonaws.com/000000000000/SyncPafEcf", Arn = "arn:aws:sqs:us-west-2:000000000000:SyncPafEcf" };
                case QueueOperationTypes.SincronizacaoPdv:
                    return new QueueConfig() { Name = "SyncPdv", Url = "https://sqs.us-west-2.amazonaws.com/000000000000/SyncPdv" , Arn = "arn:aws:sqs:us-west-2:000000000000:SyncPdv" };
                // Any other operation value throws rather than returning null.
                default:
                    throw new InvalidOperationException("Não pode obter o nome da fila para essa operação");
            }
        }
    }
}
