/*
 * Buffers formatted step lines for one fiscal emission in memory and flushes them to the logger as
 * one entry. Write builds each line, and WriteMethodCall and WriteInvoiceState are shorthands that
 * fill its message and details. SaveLog joins the lines, clears the buffer and writes a bug report
 * or a plain message depending on isError.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Fiscal
{
    /// <summary>
    /// Collects the steps of one fiscal emission and writes them to the logger as one entry when
    /// SaveLog is called.
    /// </summary>
    public class DebugLog
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly List<string> entries = new List<string>();

        public DebugLog(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void Write(MethodBase method, string message, string details = null, long? elapsedTime = null)
        {
            // Method Foo.Bar with message "sent", details "x" and 120 ms gives "Foo.Bar: sent -- x
            // (120 ms)"; a null method leaves only "." before the colon.
            entries.Add(string.Format("{0}.{1}: {2}{3}{4}", method?.DeclaringType?.Name, method?.Name, message,
                string.IsNullOrEmpty(details) ? "" : " -- " + details,
                elapsedTime.HasValue ? string.Format(" ({0} ms)", elapsedTime) : ""));
        }

        public void WriteMethodCall(MethodBase method, string parameters)
        {
            Write(method, "call", parameters);
        }

        public void WriteInvoiceState(MethodBase method, string name, object state)
        {
            // The state is serialized with Newtonsoft's default settings.
            Write(method, name, JsonConvert.SerializeObject(state));
        }

        public void SaveLog(string provider, bool isError = false)
        {
            // With no lines or no logger, nothing is written and the buffer is kept.
            if (entries.Count == 0 || logger == null)
                return;

            var details = new StringBuilder();
            foreach (var entry in entries)
                details.AppendLine(entry);
            // The buffer is cleared before the write, so the next emission starts empty even if
            // the logger throws.
            entries.Clear();

            string message = string.Format("DebugLog {0} -- id_omega={1}", provider, installAttributes?.ClientId);
            if (isError)
                logger.WriteBugReport(message, details.ToString());
            else
                logger.WriteMessage(message, details.ToString());
        }
    }
}
