/*
 * Validates XML against an XSD and classifies XML streams or strings. ValidateSchema turns the
 * first schema error into a failed Result. The other methods read a whole stream as text, then
 * test its opening tag or search for a marker element. Each stream read rewinds to 0 first and
 * resets to 0 afterwards, so one stream can be tested several times and then processed.
 */
using FluentResults;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;

namespace RalsaZo.Utils
{
    public static class XmlHelper
    {
        public static Result ValidateSchema(XDocument xml, string xsdPath)
        {
            XmlSchemaSet schemas = new XmlSchemaSet();
            // A null target namespace takes the namespace from the schema itself. Errors while
            // loading the XSD happen outside the try and propagate.
            schemas.Add(null, xsdPath);

            try
            {
                // With no handler, the first validation error is thrown, so only that message
                // reaches the Result.
                xml.Validate(schemas, null);
            }
            catch (XmlSchemaValidationException ex)
            {
                return Result.Fail(ex.Message);
            }

            return Result.Ok();
        }

        public static bool IsXML(Stream stream)
        {
            string extension;

            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                // The reader is not disposed, because disposing it would close the caller's
                // stream. Read failures, such as Seek on a non-seekable stream, return false.
                extension = new StreamReader(stream).ReadToEnd().Trim();
            }
            catch
            {
                return false;
            }

            stream.Position = 0;

            // Matching is case-sensitive and only on the start of the trimmed text. Well-formed
            // XML whose first tag is not in this list returns false.
            return extension.TrimStart().StartsWith("<?xml")
                || extension.TrimStart().StartsWith("<nfeProc")
                || extension.TrimStart().StartsWith("<CTe")
                || extension.TrimStart().StartsWith("<enviCTe")
                || extension.TrimStart().StartsWith("<enviNFe");
        }

        public static bool IsNFSe(Stream stream)
        {
            string extension;

            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                extension = new StreamReader(stream).ReadToEnd().Trim();
            }
            catch
            {
                return false;
            }

            stream.Position = 0;

            // Parsing sits outside the try, so readable but malformed text throws XmlException
            // instead of returning false. The marker is matched by local name in any namespace and
            // at any depth.
            var doc = XDocument.Parse(extension);
            if (doc.Descendants().Any(x => x.Name.LocalName == "ChaveRPS"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsNFe(Stream stream = null, string xml = null)
        {
            string extension = "";

            if (stream != null)
            {
                try
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    extension = new StreamReader(stream).ReadToEnd().Trim();
                }
                catch
                {
                    return false;
                }

                stream.Position = 0;
            }

            // A non-null xml argument replaces whatever was read from the stream, though the
            // stream is still read and rewound. With neither argument, the empty string makes
            // Parse throw.
            if(xml != null)
            {
                extension = xml;
            }

            var doc = XDocument.Parse(extension);
            if(doc.Descendants().Any(x => x.Name.LocalName == "enviNFe"))
            {
                return true;
            }
            else
            {
                return false;
            }                           
        }

        public static bool IsCTe(Stream stream = null, string xml = null)
        {
            string extension = "";

            if (stream != null)
            {
                try
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    extension = new StreamReader(stream).ReadToEnd().Trim();
                }
                catch
                {
                    return false;
                }

                stream.Position = 0;
            }

            if (xml != null)
            {
                extension = xml;
            }

            var doc = XDocument.Parse(extension);
            // Works like IsNFe but looks for a CTe element anywhere in the document.
            if (doc.Descendants().Any(x => x.Name.LocalName == "CTe"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
