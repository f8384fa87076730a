/*
 * Parses a pkcs11: URI into a case-insensitive attribute map, which PinValue and ID read from. The
 * text after the scheme is split at the first '?'. Path attributes are split by ';' and query
 * attributes by '&', each pair at its first '='. Values are percent-unescaped when read, except
 * id, which is turned into raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RalsaZo.Interoperability.Wrappers.PKCS11
{
    /// <summary>
    /// A pkcs11: URI (RFC 7512): path attributes split by ';', query attributes after '?' split by '&amp;'.
    /// </summary>
    public class PKCS11Uri
    {
        /// <summary>
        /// Names ignore case, and a later duplicate overwrites an earlier one, so a query pin-value
        /// wins over one in the path.
        /// </summary>
        private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string PinValue { get { return GetAttribute("pin-value"); } }

        /// <summary>
        /// The id attribute's bytes, or null when the URI has none.
        /// </summary>
        public byte[] ID
        {
            get
            {
                var id = GetAttribute("id");
                return id == null ? null : DecodePercent(id);
            }
        }

        public PKCS11Uri(string uri)
        {
            if (uri == null || !uri.StartsWith("pkcs11:", StringComparison.OrdinalIgnoreCase))
                throw new FormatException("URI PKCS#11 inválida: " + uri);
            // Only the first '?' splits the URI, so any later '?' stays inside the query text.
            var parts = uri.Substring("pkcs11:".Length).Split(new[] { '?' }, 2);
            AddAttributes(parts[0], ';');
            if (parts.Length > 1)
                AddAttributes(parts[1], '&');
        }

        private void AddAttributes(string attributes, char separator)
        {
            foreach (var attribute in attributes.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = attribute.Split(new[] { '=' }, 2);
                // The name is trimmed but the value is not, and an attribute with no '=' gets an
                // empty value.
                _attributes[pair[0].Trim()] = pair.Length > 1 ? pair[1] : "";
            }
        }

        private string GetAttribute(string name)
        {
            string value;
            if (!_attributes.TryGetValue(name, out value)) return null;
            // id stays escaped so that DecodePercent can turn each %xx into one byte rather than
            // into text.
            return name == "id" ? value : Uri.UnescapeDataString(value);
        }

        /// <summary>
        /// Bytes of a percent-encoded value; characters not encoded count as their own byte.
        /// </summary>
        private static byte[] DecodePercent(string value)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < value.Length; i++)
            {
                // '%01%a2' gives 0x01 then 0xA2. A '%' with fewer than two characters after it is
                // kept as its own byte, and non-hex digits make byte.Parse throw.
                if (value[i] == '%' && i + 2 < value.Length)
                {
                    bytes.Add(byte.Parse(value.Substring(i + 1, 2), NumberStyles.HexNumber));
                    i += 2;
                }
                else
                    bytes.Add((byte)value[i]);
            }
            return bytes.ToArray();
        }
    }
}
