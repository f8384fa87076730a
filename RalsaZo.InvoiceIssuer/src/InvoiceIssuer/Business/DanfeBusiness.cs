/*
 * Renders the print templates for each invoice model from data objects that are already built.
 * Generate turns the provider's model description into EnumInvoiceModel, validates the inputs and
 * sends the work to one renderer per model. Each renderer picks the white-label variant of the
 * template by source ID and works out a state class string such as null, canceled or homologation.
 * It then passes the data and those keys to a Compiler over the template under the executable's
 * SoapClient folder. For NFCe, static helpers first derive the state flags from the invoice and
 * from the ide block of the raw XML, using a DTD-free, size- and depth-capped reader. NFe and CTe
 * output can span several pages; each page is compiled separately and the pages are joined into
 * one string.
 */
using RalsaZo.InvoiceIssuer.Interfaces.Business;
using RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RalsaZo.InvoiceIssuer.Business
{

    public class DanfeBusiness
    {

        /// <summary>
        /// Items per page for non-portrait prints. Every page gets this many except the last, which
        /// gets the remainder.
        /// </summary>
        private const int MAX_ITEM_HORIZONTAL = 10;
        /// <summary>
        /// Weighted line budget for a portrait page. A page closes once the line count reaches 11,
        /// and a wide item counts as two lines.
        /// </summary>
        private const int MAX_ITEM_VERTICAL = 11;
        /// <summary>
        /// Width, measured in a size-6 serif font, above which a portrait item counts as two lines
        /// of the page budget.
        /// </summary>
        private const int MAX_WIDTH_ITEM_VERTICAL = 545;
        private readonly Microsoft.Extensions.Configuration.IConfiguration configuration;

        /// <summary>
        /// The configuration is optional. GenerateSAT skips the SERVER_SOURCE lookup when it is
        /// null.
        /// </summary>
        public DanfeBusiness(Microsoft.Extensions.Configuration.IConfiguration configuration = null)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Unpacks the invoice's provider, XML, protocols, hour flag, install ID and company source
        /// ID into the full overload.
        /// </summary>
        public string Generate(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, Invoice invoice, Models.Constructor.Base.BaseAutonomous dataToBind)
        {
            return this.Generate(requestInfoFennovio, invoice.provider, invoice.Xml, invoice.Protocol, invoice.CancelProtocol, invoice.UseInputOutputHour, dataToBind, invoice.InstallID, invoice.Company.SourceID);
        }

        /// <summary>
        /// Validates the provider and its template, resolves the model and calls the renderer for
        /// it. A defined model with no case leaves the response empty, and MDFe throws.
        /// </summary>
        public string Generate(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, Models.Configuration.Provider provider, string xml, string protocol, string protocolCancel, bool UseInputOutputHour, Models.Constructor.Base.BaseAutonomous data = null, Int32 installId = 0, int sourceID = 1)
        {
            AssertionConcern.AssertArgumentNotNull(provider, "Provider é obrigatório");
            AssertionConcern.AssertArgumentNotNull(provider.danfe, "Template para gerar o xml é obrigatório");

            string template = provider.danfe;

            EnumInvoiceModel invoiceModel = provider.model.GetValueFromDescription<EnumInvoiceModel>();
            // Rejects any model value that is not one of the enum's named members.
            AssertionConcern.AssertArgumentTrue(Enum.IsDefined(typeof(EnumInvoiceModel), invoiceModel), "Modelo da invoice especificada é inválida. (NFe = 1, NFCe = 2, NFSe = 3, CFe = 4, MDFe = 5, CTe = 6, DFe = 7)");

            AssertionConcern.AssertArgumentNotNullEmpty(template, "Template é obrigatório para geração da danfe");
            string response = string.Empty;

            switch (invoiceModel)
            {
                case EnumInvoiceModel.NFe:
                    AssertionConcern.AssertArgumentNotNull(data, "NFe é obrigatório para a geração da danfe");
                    response = this.GenerateNFe((Models.Constructor.Fiscal.AutonomousNFe)data, template, protocol, protocolCancel, UseInputOutputHour, installId, sourceID);
                    break;
                case EnumInvoiceModel.NFCe:
                    AssertionConcern.AssertArgumentNotNull(data, "NFCe é obrigatório para a geração da danfe");
                    // The order matters here: the emission date and state flags must be set on
                    // data before GenerateNFCe reads them through GetNfceStateClasses.
                    ApplyEmissionDate((Models.Constructor.Fiscal.AutonomousNFe)data, xml);
                    ApplyNfceState((Models.Constructor.Fiscal.AutonomousNFe)data, xml);
                    response = this.GenerateNFCe((Models.Constructor.Fiscal.AutonomousNFe)data, template, protocol, protocolCancel, installId, sourceID);
                    break;
                case EnumInvoiceModel.NFSe:
                    AssertionConcern.AssertArgumentNotNull(data, "NFSe é obrigatório para a geração da danfe");
                    response = this.GenerateNFSe((Models.Constructor.Fiscal.AutonomousNFSe)data, template, protocol, protocolCancel, installId, sourceID);
                    // Any !CHR13! token in the rendered NFSe output becomes an HTML <br/> line
                    // break.
                    response = response.Replace("!CHR13!", "<br/>");
                    break;
                case EnumInvoiceModel.CFe:

                    // The serial stays empty when the XML has no nserieSAT element or that element
                    // is blank. A failure to parse the XML gives the nine-zero fallback instead.
                    var satSerialNumber = string.Empty;
                    try
                    {
                        var node = new System.Xml.XmlDocument();
                        // A null resolver stops LoadXml from fetching external DTDs or entities.
                        node.XmlResolver = null;
                        node.LoadXml(xml);
                        // local-name() matches the element whatever namespace prefix it carries.
                        var selsatSerialNumber = node.SelectSingleNode("//*[local-name()='nserieSAT']")?.InnerText;
                        if (!string.IsNullOrEmpty(selsatSerialNumber ?? ""))
                        {
                            satSerialNumber = selsatSerialNumber;
                        }
                    }
                    catch
                    {
                        satSerialNumber = "000000000";
                    }

                    // The serial number reaches the template as its own satSerialNumber key.
                    response = this.GenerateSAT((Models.Constructor.Fiscal.AutonomousSAT)data, template, satSerialNumber, installId, sourceID);
                    break;
                case EnumInvoiceModel.CTe:
                    AssertionConcern.AssertArgumentNotNull(data, "CTe é obrigatório para a geração da danfe");
                    response = this.GenerateCTe((Models.Constructor.Fiscal.AutonomousCTe)data, template, protocol, protocolCancel, installId, sourceID);
                    break;
                case EnumInvoiceModel.MDFe:
                    throw new NotImplementedException("Modelo especificado não implementado.");
            }

            return response;
        }

        /// <summary>
        /// Returns empty for null data. Each class appended to the extra class string carries a
        /// leading space, so several can be concatenated.
        /// </summary>
        private string GenerateNFSe(Models.Constructor.Fiscal.AutonomousNFSe data, string template, string protocol, string protocolCancel, int installID, int sourceID)
        {
            if (data == null) return string.Empty;

            var additionalClasse = string.Empty;
            // SERVER_SOURCE from configuration takes precedence; only a null result falls back to
            // the sourceID argument.
            var sourceId = ConfigurationTools.GetString(configuration, "SERVER_SOURCE");

            sourceId ??= sourceID.ToString();

            template = this.checkWhiteLabel(template, sourceId);

            // Test-environment documents are recognized by the literal markers in the company or
            // billing name. A cancel date then selects the canceled-null class instead of the
            // plain null class.
            if (data.CompanyName.Contains("HOMOLOGACAO") || data.BillingName.Contains("HOMOLOGAÇÂO"))
            {
                additionalClasse += data._invoice.CancelDate.HasValue ? " invoiceCancelNull" : " invoiceNull";
            }
            else
            {
                additionalClasse += data._invoice.CancelDate.HasValue ? " invoiceCanceled" : string.Empty;
            }

            // This check uses the sourceID argument, not the configured SERVER_SOURCE that chose
            // the white-label template.
            if (sourceID == 57 || sourceID == 64 || sourceID == 93 || installID == 1129344)
            {
                additionalClasse += " invoiceRalsaZo";
            }

            return new Compiler()
                    .AddKey("data", data)
                    .AddKey("additionalClasses", additionalClasse)                    
                    .CompileXml($@"{IOTools.GetExecutableFolderPath()}/SoapClient/{template}");
        }

        /// <summary>
        /// Settings for ReadIdeValue. DTDs are rejected and no resolver is set, so entity
        /// declarations cannot expand the document. Input longer than MaxXmlChars raises an
        /// XmlException, which ReadIdeValue turns into null.
        /// </summary>
        private static readonly System.Xml.XmlReaderSettings XmlReaderWithoutDtd = new System.Xml.XmlReaderSettings
        {
            DtdProcessing = System.Xml.DtdProcessing.Prohibit,
            XmlResolver = null,
            MaxCharactersInDocument = MaxXmlChars,
        };

        /// <summary>
        /// Upper bound on XML length, checked before parsing and enforced again by the reader.
        /// </summary>
        internal const int MaxXmlChars = 5_000_000;

        /// <summary>
        /// Deepest reader depth ReadIdeValue accepts; any deeper node makes it return null.
        /// </summary>
        internal const int MaxXmlDepth = 32;

        /// <summary>
        /// Returns the text of the element called name that is a direct child of the first ide
        /// element. It returns null when the input is blank, too long, too deep or malformed, when
        /// ide is empty, or when ide closes without such a child. Example: in
        /// &lt;NFe&gt;&lt;infNFe&gt;&lt;ide&gt;&lt;tpAmb&gt;2&lt;/tpAmb&gt;&lt;/ide&gt;, ide sits
        /// at depth 2 and tpAmb at depth 3, so name "tpAmb" yields "2". A tpAmb nested deeper
        /// inside ide is ignored.
        /// </summary>
        internal static string ReadIdeValue(string xml, string name)
        {
            if (string.IsNullOrWhiteSpace(xml) || xml.Length > MaxXmlChars)
            {
                return null;
            }

            try
            {
                // The leading BOM and whitespace are stripped because the reader rejects any
                // content before an XML declaration.
                using var reader = System.Xml.XmlReader.Create(
                    new StringReader(xml.TrimStart('\uFEFF', ' ', '\t', '\r', '\n')),
                    XmlReaderWithoutDtd);
                // -1 means the ide element has not been reached yet.
                int ideDepth = -1;

                while (reader.Read())
                {
                    if (reader.Depth > MaxXmlDepth)
                    {
                        return null;
                    }

                    if (ideDepth < 0)
                    {
                        if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.LocalName == "ide")
                        {
                            // An empty <ide/> produces no EndElement. Without this return, later
                            // elements one level below it could be mistaken for its children.
                            if (reader.IsEmptyElement)
                            {
                                return null;
                            }

                            ideDepth = reader.Depth;
                        }
                    }
                    else if (reader.NodeType == System.Xml.XmlNodeType.Element
                        && reader.Depth == ideDepth + 1
                        && reader.LocalName == name)
                    {
                        // ReadElementContentAsString throws XmlException if the element holds
                        // child elements; the catch turns that into null.
                        return reader.ReadElementContentAsString();
                    }
                    else if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Depth == ideDepth)
                    {
                        return null;
                    }
                }

                return null;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the readable emission date and hour from ide/dhEmi, but only when the value starts
        /// with a yyyy-MM-ddTHH:mm:ss stamp and parses; otherwise data keeps its existing values.
        /// The DateTimeOffset is formatted in its own offset, so a value ending in -03:00 shows the
        /// hour as written, not the server's local hour.
        /// </summary>
        internal static void ApplyEmissionDate(Models.Constructor.Fiscal.AutonomousNFe data, string xml)
        {
            var raw = ReadIdeValue(xml, "dhEmi")?.Trim();

            if (raw != null
                && System.Text.RegularExpressions.Regex.IsMatch(raw, @"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}")
                && DateTimeOffset.TryParse(
                    raw,
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None,
                    out var emission))
            {
                data.EmissionDateReadable = emission.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                data.EmissionHourReadable = emission.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Derives the NFCe state flags read by GetNfceStateClasses and the template. A canceled
        /// invoice is never also marked not-authorized. Otherwise an invoice is not authorized if
        /// it was denied, or if it is neither issued nor protocolled and is not in contingency.
        /// </summary>
        internal static void ApplyNfceState(Models.Constructor.Fiscal.AutonomousNFe data, string xml)
        {
            var invoice = data._invoice;
            var hasProtocol = Models.Constructor.Fiscal.AutonomousNFe.HasProtocol(invoice.Protocol);

            data.IsCanceled = invoice.Canceled;
            data.IsNotAuthorized = !invoice.Canceled && (invoice.Denied || (!invoice.Issued && !hasProtocol && !data.IsContingency));

            var ambiente = ReadIdeValue(xml, "tpAmb")?.Trim();
            var invoiceHomolog = invoice.InHomologation.GetValueOrDefault()
                || invoice.Environment == EnumEnvironment.Homologation;

            // A tpAmb of 1 or 2 in the XML decides homologation outright, with 2 meaning
            // homologation. Any other value, or none, falls back to the invoice's InHomologation
            // flag or its Homologation environment.
            data.IsHomologation = ambiente == "1" || ambiente == "2" ? ambiente == "2" : invoiceHomolog;
            // Example: a contingency invoice that is not issued, not canceled and has no protocol
            // is not marked not-authorized, yet its authorization block is still hidden.
            data.HideAuthorization = data.IsContingency || data.IsNotAuthorized || !hasProtocol;
            data.HasStateMark = data.IsCanceled || data.IsNotAuthorized || data.IsHomologation;
        }

        /// <summary>
        /// Joins the set flags with spaces, so they can combine: a not-authorized homologation NFCe
        /// gives "invoiceNull invoiceHomolog".
        /// </summary>
        internal static string GetNfceStateClasses(Models.Constructor.Fiscal.AutonomousNFe data)
        {
            var classes = new List<string>();

            if (data.IsCanceled)
            {
                classes.Add("invoiceCanceled");
            }

            if (data.IsNotAuthorized)
            {
                classes.Add("invoiceNull");
            }

            if (data.IsHomologation)
            {
                classes.Add("invoiceHomolog");
            }

            return string.Join(" ", classes);
        }

        /// <summary>
        /// Picks one state class, where later checks override earlier ones: homologation beats
        /// canceled, which beats not-issued or denied. Simple and Tipo2 templates render once with
        /// every item; other templates are split into pages.
        /// </summary>
        private string GenerateNFe(Models.Constructor.Fiscal.AutonomousNFe data, string template, string protocol, string protocolCancel, bool UseInputOutputHour, int installID, int sourceID)
        {
            Compiler compiler = new Compiler().AddKey("installID", installID);

            StringBuilder xmlData = new StringBuilder();
            var sourceId = ConfigurationTools.GetString(configuration, "SERVER_SOURCE");
            sourceId ??= sourceID.ToString();
            template = this.checkWhiteLabel(template, sourceId);

            string additionalClasse = string.Empty;

            if (!data._invoice.Issued || data._invoice.Denied)
            {
                additionalClasse = "invoiceNull";
            }

            if (data._invoice.Canceled)
            {
                additionalClasse = "invoiceCanceled";
            }
            if (data._invoice.InHomologation != null)
            {
                if (data._invoice.InHomologation.Value == true)
                {
                    additionalClasse = "invoiceHomolog";
                }
            }

            compiler.AddKey("additionalClasses", additionalClasse);

            if (data._invoice.TemplateType == RalsaZo.Models.Fiscal.TemplateTypeEnum.Simple || data._invoice.TemplateType == RalsaZo.Models.Fiscal.TemplateTypeEnum.Tipo2)
            {
                compiler.AddKey("data", data);
                xmlData.Append(compiler.CompileXml($@"{IOTools.GetExecutableFolderPath()}/SoapClient/{template}"));
                return xmlData.ToString();
            }

            // A copy of the items, so data.ItemsFormatted can be replaced by each page's slice
            // while the full list stays available.
            List<dynamic> itens = data.ItemsFormatted.GetRange(0, data.ItemsFormatted.Count);
            List<int> Quantidades = new List<int>();
            int totalPages = 1;

            int totItensPagina;
            int itensRestantes = data.ItemsFormatted.Count;
            int cont = 0;
            int itensTotais = 0;
            int contLinhas = 0;

            for (int i = 0; i < itens.Count; i++)
            {
                contLinhas++;
                cont++;
                var text = itens[i].ToString();
                // Pulls field values out of the item's ToString text, which is expected to read
                // "name = value, ...". The offsets 16 and 9 skip the field name plus " = ", and
                // each value ends at the next field's separator. A non-empty FCP value is appended
                // to the vPProd value before the width is measured.
                var fcp = text.ToString().Substring(text.ToString().IndexOf("vInfAdProdFCP") + 16, text.ToString().Substring(text.ToString().IndexOf("vInfAdProdFCP") + 16).IndexOf(", vNCM ="));
                var texto = string.IsNullOrEmpty(fcp) ? text.ToString().Substring(text.ToString().IndexOf("vPProd") + 9, text.ToString().Substring(text.ToString().IndexOf("vPProd") + 9).IndexOf(", vInfAdProd =")) :
                    text.ToString().Substring(text.ToString().IndexOf("vPProd") + 9, text.ToString().Substring(text.ToString().IndexOf("vPProd") + 9).IndexOf(", vInfAdProd =")) + fcp;

                var bitmap = new SkiaSharp.SKBitmap(2200, 2200, false);
                var canvas = new SkiaSharp.SKCanvas(bitmap);

                // Falls back to Liberation Serif, and then to the default typeface, when Times New
                // Roman is not installed.
                var tf = SkiaSharp.SKTypeface.FromFamilyName("Times New Roman")
                         ?? SkiaSharp.SKTypeface.FromFamilyName("Liberation Serif")
                         ?? SkiaSharp.SKTypeface.Default;

                var baseFont = new SkiaSharp.SKFont
                {
                    Typeface = tf,
                    Size = (float)Convert.ToDecimal(6)
                };

                using (var font = new SkiaSharp.SKFont(baseFont.Typeface, baseFont.Size, 1, 0))
                {
                    // Only the width is used: a portrait item wider than MAX_WIDTH_ITEM_VERTICAL
                    // takes two lines of the page budget.
                    var size = new SizeF(font.MeasureText(texto), font.Size);

                    if (size.Width > MAX_WIDTH_ITEM_VERTICAL && data.PrintTypeID == (int)EnumInvoicePrintType.DanfeRetrato)
                    {
                        contLinhas++;
                    }
                }

                // cont counts the real items on the page and contLinhas the weighted lines. No extra
                // page is added when the split falls on the last item.
                if (contLinhas >= MAX_ITEM_VERTICAL && data.PrintTypeID == (int)EnumInvoicePrintType.DanfeRetrato)
                {
                    // Example: 12 narrow items close the first page after the 11th, giving
                    // Quantidades [11] and totalPages 2, and the 12th is added after the loop as a
                    // page of 1. With exactly 11 items, no second page is counted.
                    Quantidades.Add(cont);
                    if ((i + 1) < itens.Count)
                        totalPages++;


                    itensTotais += cont;
                    cont = 0;
                    contLinhas = 0;
                }
                else if (data.PrintTypeID != (int)EnumInvoicePrintType.DanfeRetrato)
                {
                    // Non-portrait prints use a fixed 10 items per page, and totalPages is the
                    // item count divided by 10, rounded up: 23 items give 3 pages. Quantidades
                    // gets one entry per item, so the page loop can index it by page.
                    Quantidades.Add(MAX_ITEM_HORIZONTAL);
                    totalPages = (itensRestantes % Quantidades[i] == 0) ? itensRestantes / Quantidades[i] : (itensRestantes / Quantidades[i]) + 1;
                }

                baseFont.Dispose();
                canvas.Dispose();
                bitmap.Dispose();
            }
            // Portrait leftovers that never reached the line budget form the last page.
            if (data.PrintTypeID == (int)EnumInvoicePrintType.DanfeRetrato && itens.Count != itensTotais)
            {
                Quantidades.Add(itens.Count - itensTotais);
            }
        
            int valueSkip = 0;
            int listPosition = 0;
            // Each page compiles the template separately with the current page numbers and its own
            // slice of items, and the outputs are appended in order.
            for (var page = 1; page <= totalPages; page++)
            {
                data.CurrentPage = page.ToString();
                data.TotalPages = totalPages.ToString();


                totItensPagina = Quantidades[listPosition];
                // Only non-portrait prints trim the last page: 23 items leave 23 % 10 = 3 items on
                // page 3. Portrait counts already match the items.
                if ((page == totalPages) && (itensRestantes % Quantidades[listPosition] != 0) && (data.PrintTypeID != (int)EnumInvoicePrintType.DanfeRetrato))
                {
                    totItensPagina = itensRestantes % Quantidades[listPosition];
                }
                // Replaces data's item list with this page's slice, so after the loop it holds
                // only the last page.
                data.ItemsFormatted = itens.GetRange(valueSkip, totItensPagina);

                valueSkip = valueSkip + totItensPagina;

                compiler.AddKey("data", data);
                xmlData.Append(compiler.CompileXml($@"{IOTools.GetExecutableFolderPath()}/SoapClient/{template}"));
                listPosition++;
            }

            return xmlData.ToString();
        }

        /// <summary>
        /// Uses the state classes already set by ApplyNfceState. If reading SERVER_SOURCE throws,
        /// "1" is kept for the white-label lookup; if it returns null, the sourceID argument is
        /// used.
        /// </summary>
        private string GenerateNFCe(Models.Constructor.Fiscal.AutonomousNFe fiscal, string template, string protocol, string procotolCancel, int installID, int sourceID)
        {
            var additionalClasse = GetNfceStateClasses(fiscal);
            string sourceId = "1";

            try
            {
                sourceId = ConfigurationTools.GetString(configuration, "SERVER_SOURCE");
            }
            catch
            {
            }
            sourceId ??= sourceID.ToString();
            template = this.checkWhiteLabel(template, sourceId);

            Compiler compiler = new Compiler()
                    .AddKey("data", fiscal)
                    .AddKey("installID", installID)
                    .AddKey("additionalClasses", additionalClasse);

            StringBuilder xmlData = new StringBuilder();
            xmlData.Append(compiler.CompileXml($@"{IOTools.GetExecutableFolderPath()}/SoapClient/{template}"));

            return xmlData.ToString();
        }

        /// <summary>
        /// Renders a single SAT page. The document gets the null class when fiscal.danfe is empty,
        /// and the configuration lookup is skipped when no configuration was given.
        /// </summary>
        private string GenerateSAT(Models.Constructor.Fiscal.AutonomousSAT fiscal, string template, string satSerialNumber, int installID, int sourceID)
        {
            var additionalClasse = string.Empty;

            if (string.IsNullOrEmpty(fiscal.danfe))
            {
                additionalClasse = "invoiceNull";
            }

            string sourceId = configuration == null ? null : ConfigurationTools.GetString(configuration, "SERVER_SOURCE");
            sourceId ??= sourceID.ToString();
            template = this.checkWhiteLabel(template, sourceId);

            return new Compiler()
                    .AddKey("data", fiscal)
                    .AddKey("satSerialNumber", satSerialNumber)
                    .AddKey("installID", installID)
                    .AddKey("additionalClasses", additionalClasse)
                    .CompileXml($@"{IOTools.GetExecutableFolderPath()}/SoapClient/{template}");
        }

        /// <summary>
        /// Resolves the white-label template first, so the paged NFe-information path also uses it.
        /// Any linked NFe information switches to that path; otherwise the state class follows the
        /// NFe precedence of homologation over canceled over not-issued or denied.
        /// </summary>
        private string GenerateCTe(Models.Constructor.Fiscal.AutonomousCTe fiscal, string template, string protocol, string procotolCancel, int installID, int sourceID)
        {
            string additionalClasse = string.Empty;
            StringBuilder xmlData = new StringBuilder();
            var sourceId = ConfigurationTools.GetString(configuration, "SERVER_SOURCE");
            sourceId ??= sourceID.ToString();
            template = this.checkWhiteLabel(template, sourceId);

            if (fiscal.InformationNFEs.Count > 0)
            {
                return GenerateInfoNfePaged(fiscal, installID, template);
            }

            // additionalClasses starts empty here and is added again below once the state is
            // known.
            Compiler compiler = new Compiler()
                    .AddKey("data", fiscal)
                    .AddKey("installID", installID)
                    .AddKey("additionalClasses", additionalClasse);


            if (!fiscal._invoice.Issued || fiscal._invoice.Denied)
            {
                additionalClasse = "invoiceNull";
            }

            if (fiscal._invoice.Canceled)
            {
                additionalClasse = "invoiceCanceled";
            }
            if (fiscal._invoice.InHomologation != null)
            {
                if (fiscal._invoice.InHomologation.Value == true)
                {
                    additionalClasse = "invoiceHomolog";
                }
            }

            compiler.AddKey("additionalClasses", additionalClasse);

            xmlData.Append(compiler.CompileXml($@"{IOTools.GetExecutableFolderPath()}/SoapClient/{template}"));

            return xmlData.ToString();
        }

        /// <summary>
        /// Renders seven linked NFe entries per page: 16 entries give 3 pages of 7, 7 and 2. Here
        /// homologation overrides the canceled class but not the null class.
        /// </summary>
        private string GenerateInfoNfePaged(Models.Constructor.Fiscal.AutonomousCTe fiscal, int installID, string template)
        {
            Compiler compiler = new Compiler()
                .AddKey("installID", installID)
                .AddKey("additionalClasses", string.Empty);

            StringBuilder xmlData = new StringBuilder();
            int totalPages = fiscal.InformationNFEs.Count / 7;

            if ((fiscal.InformationNFEs.Count % 7) > 0)
                totalPages += 1;

            // Keeps the full list while fiscal.InformationNFEs is reassigned per page; afterwards
            // that property holds only the last page's slice.
            List<dynamic> itens = fiscal.InformationNFEs;

            string additionalClasse = string.Empty;

            if (!fiscal._invoice.Issued || fiscal._invoice.Denied)
            {
                additionalClasse = "invoiceNull";
            }

            if (fiscal._invoice.Canceled)
            {
                additionalClasse = "invoiceCanceled";
            }
            if (fiscal._invoice.InHomologation != null)
            {
                if (fiscal._invoice.InHomologation.Value == true && !additionalClasse.Contains("invoiceNull"))
                {
                    additionalClasse = "invoiceHomolog";
                }
            }

            compiler.AddKey("additionalClasses", additionalClasse);

            int getValue = 0;
            int totalPerPage = 7;
            for (int page = 1; page <= totalPages; page++)
            {
                fiscal.CurrentPage = page.ToString();
                fiscal.TotalPages = totalPages.ToString();

                // Only the final partial page shrinks. With 14 entries, the second page starts at
                // 7, and 7 + 7 is not above 14, so it keeps all 7.
                if ((getValue + 7) > itens.Count)
                    totalPerPage = itens.Count % 7;

                fiscal.InformationNFEs = itens.GetRange(getValue, totalPerPage);

                getValue = getValue + 7;

                compiler.AddKey("data", fiscal);
                xmlData.Append(compiler.CompileXml($@"{IOTools.GetExecutableFolderPath()}/SoapClient/{template}"));
            }

            return xmlData.ToString();
        }

        /// <summary>
        /// For source IDs in the list, inserts a whiteLabel folder before the file name, so
        /// "a/b.html" becomes "a/whiteLabel/b.html". Other IDs get the template unchanged. The
        /// template is expected to contain at least one '/'.
        /// </summary>
        private string checkWhiteLabel(string template, string sourceID)
        {
            var _idLabel = new List<string>() { "35", "47", "57", "64", "67", "74", "79", "82", "83", "88", "89", "93", "94", "100", "103" };

            return _idLabel.Contains(sourceID) ? $@"{template.Substring(0, template.LastIndexOf("/"))}/whiteLabel/{template.Substring(template.LastIndexOf("/") + 1)}" : template;
        }
    }
}
