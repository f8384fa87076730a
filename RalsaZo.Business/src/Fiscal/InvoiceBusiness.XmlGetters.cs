using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        // Readers of the fiscal XML: a child element is found by local name; numbers use the
        // invariant culture (the XML always writes a dot); a missing or empty value gives the
        // default of the type.

        private T getvalueNode<T>(XElement parent, string name)
        {
            string value = parent?.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value;
            if (string.IsNullOrEmpty(value))
                return default(T);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        private T? getvalueNodeNullable<T>(XElement parent, string name) where T : struct
        {
            string value = parent?.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value;
            if (string.IsNullOrEmpty(value))
                return null;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        // nItem is an attribute of det; an element of that name is read when there is none.
        private int getvalueNodeAsInt(XElement parent, string name)
        {
            string value = parent?.Attributes().FirstOrDefault(x => x.Name.LocalName == name)?.Value;
            if (value == null)
                return getvalueNode<int>(parent, name);
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        private double getDoubleInvariant(IEnumerable<XElement> elements, string name)
        {
            string value = elements.FirstOrDefault(x => x.Name.LocalName == name)?.Value;
            if (string.IsNullOrEmpty(value))
                return 0;
            return double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
