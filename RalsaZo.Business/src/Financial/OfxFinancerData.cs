using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace RalsaZo.Business.Financial
{
    /// <summary>
    /// Rebuilds the transactions of an SGML-style OFX file (tags left open, one per line) as XML:
    /// a root holding one STMTTRN element per transaction, each with one child per tag line. Lines
    /// outside the STMTTRN blocks (headers, account, balances) are left out, and values are kept
    /// as written.
    /// </summary>
    public static class OfxFinancerData
    {
        private static readonly Regex TagLine = new Regex(@"^<(\w+)>([^<]*)(</\1>)?$");

        public static XElement ToXElement(string[] ofxLines)
        {
            var root = new XElement("root");
            XElement transaction = null;

            foreach (var rawLine in ofxLines)
            {
                var line = rawLine.Trim();
                if (line == "<STMTTRN>")
                {
                    transaction = new XElement("STMTTRN");
                    root.Add(transaction);
                    continue;
                }

                if (line == "</STMTTRN>")
                {
                    transaction = null;
                    continue;
                }

                if (transaction == null)
                    continue;

                var match = TagLine.Match(line);
                if (match.Success)
                    transaction.Add(new XElement(match.Groups[1].Value, match.Groups[2].Value.Trim()));
            }

            return root;
        }
    }
}
