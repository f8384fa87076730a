/*
 * Carries a queue message as five pipe-separated fields: operation number, request date, install
 * ID, index date and observation. One constructor builds a message from values and ToString
 * serializes it in that field order. The other constructor parses a received body back into the
 * same fields and keeps the receipt handle passed in with it. Parsing turns a bad count or an
 * unconvertible field into InvalidOperationException.
 */
using System;

namespace RalsaZo.Models.AccumulatedIndex
{
    public class QueueMessage
    {
        public QueueOperationsEnum Operation { get; private set; }
        public DateTime RequestDate { get; private set; }
        public int InstallID { get; private set; }
        public DateTime IndexDate { get; private set; }
        public string Observation { get; private set; }
        /// <summary>
        /// Only the parsing constructor sets this, so it stays null on messages built from values.
        /// </summary>
        public string ReceiptHandle { get; private set; }

        public QueueMessage(QueueOperationsEnum operation,
                            DateTime requestDate,
                            int installID,
                            DateTime indexDate,
                            string observation)
        {
            // Pipes become hyphens so the observation cannot split into extra fields when
            // serialized; for example "a|b" is stored as "a-b".
            if (observation != null) observation = observation.Replace('|', '-');

            this.Operation = operation;
            this.RequestDate = requestDate;
            this.InstallID = installID;
            this.IndexDate = indexDate;
            this.Observation = observation;
        }

        public QueueMessage(string messageBody, string receiptHandle)
        {
            if (string.IsNullOrEmpty(messageBody))
                throw new System.InvalidOperationException("Message empty");

            var messageItens = messageBody.Split('|');

            // Fewer than five fields is rejected, while any fields past the fifth are ignored.
            if (messageItens.Length < 5)
                throw new System.InvalidOperationException("Message length invalid");

            // The parsed integer is cast without checking that it names a defined enum member.
            try { this.Operation = (QueueOperationsEnum)Convert.ToInt32(messageItens[0]); }
            catch (Exception) { throw new System.InvalidOperationException(string.Format("Item [0] do array da mensagem deve ser um Int, presente no QueueOperationsEnum", messageItens[0])); }

            try { this.RequestDate = Convert.ToDateTime(messageItens[1]); }
            catch (Exception) { throw new System.InvalidOperationException(string.Format("Item [1] do array da mensagem deve ser um DateTime válido representando o RequestDate -- \"{0}\" é inválido", messageItens[1])); }

            try { this.InstallID = Convert.ToInt32(messageItens[2]); }
            catch (Exception) { throw new System.InvalidOperationException(string.Format("Item [2] do array da mensagem deve ser um Int representando o InstallID -- \"{0}\" é inválido", messageItens[2])); }

            try { this.IndexDate = Convert.ToDateTime(messageItens[3]); }
            catch (Exception) { throw new System.InvalidOperationException(string.Format("Item [3] do array da mensagem deve ser um DateTime válido representando o IndexDate -- \"{0}\" é inválido", messageItens[3])); }

            try { this.Observation = messageItens[4]; }
            catch (Exception) { throw new System.InvalidOperationException(string.Format("Item [4] do array da mensagem deve ser um String representando o Observation -- \"{0}\" é inválido", messageItens[4])); }

            this.ReceiptHandle = receiptHandle;
        }

        /// <summary>
        /// RequestDate keeps milliseconds but IndexDate keeps only the date, so a time part on
        /// IndexDate does not survive serializing and parsing.
        /// </summary>
        public override string ToString() { return string.Format("{0}|{1}|{2}|{3}|{4}", (int)this.Operation, this.RequestDate.ToString("yyyy-MM-dd HH:mm:ss.fff"), this.InstallID, this.IndexDate.ToString("yyyy-MM-dd"), this.Observation); }
    }
}
