/*
 * Null-tolerant XML helpers: a well-formedness test, typed deserialisation, and reads where
 * missing nodes give empty text or false.
 */
using System.Linq;
using System.Xml;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    /// <summary>
    /// Null-safe reads of provider reply nodes.
    /// </summary>
    public static class XmlTools
    {
        public static T DeserializeObject<T>(this string xml)
        {
            // XmlSerializer reads the whole text as T; a root that does not match T makes it
            // throw.
            using (var reader = new System.IO.StringReader(xml))
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static bool IsXml(string text)
        {
            // The '<' check rejects plain text without building a parser; after that, only
            // well-formedness is checked, with no schema.
            if (string.IsNullOrWhiteSpace(text) || !text.TrimStart().StartsWith("<"))
                return false;
            try
            {
                // With no resolver, no external DTDs or entities are fetched.
                var document = new XmlDocument { XmlResolver = null };
                document.LoadXml(text);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        public static string EmptyOrInnerText(this XmlNode node)
        {
            return node == null ? string.Empty : node.InnerText;
        }

        /// <summary>
        /// Text of the first node, or of the last one with last.
        /// </summary>
        public static string EmptyOrInnerText(this XmlNodeList nodes, bool last)
        {
            if (nodes == null || nodes.Count == 0)
                return string.Empty;
            // last picks Count - 1, so a single node gives the same text either way.
            return nodes[last ? nodes.Count - 1 : 0].InnerText;
        }

        public static string EmptyOrInnerDate(this XmlNodeList nodes, bool last)
        {
            // Returns the raw text; no date parsing happens.
            return EmptyOrInnerText(nodes, last);
        }

        public static bool IsEmptyNode(this XmlNodeList nodes)
        {
            return nodes == null || nodes.Count == 0;
        }

        /// <summary>
        /// Texts of all nodes joined with "; ".
        /// </summary>
        public static string ConcatTextFromXmlNodeList(this XmlNodeList nodes)
        {
            if (nodes == null)
                return string.Empty;
            // Empty texts are skipped, so separators never pile up: texts "A", "" and "B" give "A;
            // B".
            return string.Join("; ", nodes.Cast<XmlNode>().Select(x => x.InnerText).Where(x => !string.IsNullOrEmpty(x)));
        }

        public static bool BooleanFromValue(this XmlNode node, string[] values)
        {
            // Both sides are trimmed before the exact, case-sensitive comparison: list entry " N"
            // matches node text "N ".
            return node != null && values.Any(x => x.Trim() == node.InnerText.Trim());
        }

        /// <summary>
        /// True when any node holds one of the comma-separated values.
        /// </summary>
        public static bool BooleanFromValue(this XmlNodeList nodes, string values)
        {
            if (nodes == null || string.IsNullOrEmpty(values))
                return false;
            var array = values.Split(',');
            return nodes.Cast<XmlNode>().Any(x => x.BooleanFromValue(array));
        }
    }
}
