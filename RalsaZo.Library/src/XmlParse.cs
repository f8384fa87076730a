using System;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace RalsaZo.Library
{
    /// <summary>
    /// Maps an element of an XML reply onto an object, field by field by element name.
    /// </summary>
    public static class XmlParse
    {
        /// <summary>
        /// Finds the first element named elementName (any namespace) and fills a new object of the
        /// given type from its child elements; null when the element is absent.
        /// </summary>
        public static object XmlParseObject(XDocument xmlDocument, Type type, string elementName)
        {
            var element = xmlDocument.Descendants().FirstOrDefault(e => e.Name.LocalName == elementName);
            if (element == null)
                return null;

            var copy = new XElement(element);
            foreach (var e in copy.DescendantsAndSelf())
            {
                e.Name = e.Name.LocalName;
                e.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
            }

            var json = JsonConvert.SerializeXNode(copy, Formatting.None, true);
            return JsonConvert.DeserializeObject(json, type, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
