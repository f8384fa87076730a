/*
 * Keeps the delivery menu configuration of an install and prints a menu card for it. Save builds
 * the URL of the install's menu page from the domain, the environment, the source id and the
 * install token. It stores that URL and a base64 QR image of it on the config, then persists the
 * config. Print calls Save first, so the card always carries a freshly generated and stored QR
 * code. It then lays the card out as HTML, converts it to a PDF, uploads the PDF to the client's
 * S3 file area and returns the upload call's result.
 */
using System;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Configuration;

namespace RalsaZo.Business.Configuration
{
    public class DeliveryMenuConfigBusiness
    {
        #region Private Variables

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #endregion

        #region Construtor

        public DeliveryMenuConfigBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Metodos

        public DeliveryMenuConfig Get()
        {
            // A new data access object is built for each call from the same install attributes and
            // logger, so this class holds no state between calls.
            return new DeliveryMenuConfigDataAccess(installAttributes, logger).Get();
        }

        public DeliveryMenuConfig Save(DeliveryMenuConfig config)
        {
            Models.Common.ApplicationEnvironmentEnum environment = Utils.Application.GetEnvironment();
            // The install token is passed as the authorization query parameter, so whoever scans
            // the QR code reaches the menu page of this install.
            string qrCodeUrl = $"{Utils.Application.GetInstallUrl(installAttributes.Domain, environment, installAttributes.SourceId)}/cardapio.html?authorization={installAttributes.Token}";

            // QRCodeBitly receives the URL exactly as it was built above; this method does not
            // transform it further.
            config.QRCodeBitly = qrCodeUrl;
            // Print puts this value straight into the card's img src attribute.
            config.QRCodeBase64 = Utils.BarcodeHelper.GetBase64QRcode(qrCodeUrl);
            // The caller gets back the config that the data access returns, which holds the QR
            // values set above.
            return new DeliveryMenuConfigDataAccess(installAttributes, logger).Save(config);
        }

        public string Print(DeliveryMenuConfig config)
        {
            // Print relies on the saved copy for QRCodeBase64. QRCodeName and QRCodeDescription
            // must be non-null, because ToUpper is called on both while the markup is built.
            config = Save(config);
            // The card is a fixed 145x225 table. Its rows are 50 (name and description), 110 (QR
            // image), 40 (caption) and 1 (grey divider), which adds up to 201 pixels.
            var content = "<html>" +
                            "<body>" +
                                "<table cellpadding=\"0\" cellspacing=\"0\" width=\"145\" height=\"225\" bgcolor=\"#ffffff\">" +
                                "<tr height=\"50\">" +
                                    "<td align=\"center\">" +
                                        $"<font style=\"font-family:'Bai Jamjuree', 'Arial Bold'; font-size: 14px; color: #000000; font-weight: bold;\"> {config.QRCodeName.ToUpper()} </font>" +
                                        $"<br>" +
                                        $"<font style=\"font-family:'Bai Jamjuree', 'Arial Bold'; font-size: 10px; color: #a3a3a3; font-weight: bold;\"> {config.QRCodeDescription.ToUpper()} </font>" +
                                    "</td>" +
                                "</tr>" +

                                "<tr height=\"110\">" +
                                    $"<td align=\"center\"><img src=\"{config.QRCodeBase64}\" border=\"0\" width=\"140\" height=\"140\"></td>" +
                                "</tr>" +
                                "<tr height=\"40\">" +
                                    $"<td align=\"center\" valign=\"top\"><font style=\"font-family:'Bai Jamjuree', 'Arial'; font-size: 10px; color: #a3a3a3;\">ACESSE NOSSO<br>CARDÁPIO</font></td>" +
                                "</tr>" +

                                "<tr height=\"1\">" +
                                    "<td bgcolor=\"#a3a3a3\"></td>" +
                                "</tr>";

            // Only installs with SourceId 1 get an extra 24-pixel row holding an embedded PNG.
            // That row brings the rows to 50+110+40+1+24 = 225, the table's declared height.
            if (installAttributes.SourceId == 1)
            {
                content += "<tr height=\"24\">" +
                                $"<td align=\"center\"><img src=\"data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAACcAAAAKCAYAAAA3kUfdAAADKUlEQVQ4jb2UX2hcRRSHv3P37ma32SZptdWmaUL/vbSJNVoNgloVrErxzSrFWqGhqA9qW7X4rAgqKqL4VPRBBRXBCmIRGyiCUh+M1FJoMGlTQxJdu5s02WR37967M3KWE+mL9a0Dw53LzJz5zXd+Z4Rr0Pa/2Uv//aupVRPAIwRpoNN71ykSdHnvNgF9CBuE4CDws6oKgcB6YjJVcApoNCP9d1sNbACGgfhqV6xHLoVwKJRMr0iwPnHRRkFuTIetqcRFpIMsIoLzDWpJ+WgYZG4Dqamol4HzwKsW60v7f+h/mO4CTgErr7JG5z4Z+2U2H7vKntvXPv7k7i3v3F1v1Na2Z9ekBvs/ZU1+C/u2fcTT24/xzPavuav7qd7Exa94fJNct/X7gA+Ah4EM0A7sNZF/A28AO2y8w8hVAAe8BEwC54DDwDzwOvC8xhj+rjAx8EjHxXsezN3SErYupZaWcDkpCcmGeY6PvkY2XM4DG49wrjj0QrFyfljF5YGaegB4wg7zlnIVGAEHgBsAjbwT+BP4AVgAjgDP2t4TwGngTqAHmFN8ceS6Fy7HUxKA9+5frEtj/ZajApV4tvkfBpnA49s0rSvsxgVg0A7VoNebSF1TMn9lgTEbfw+sAl4EvgCmbE/RYuncUT1s1brc/p6tbT8lkWtauuFjnE8QpHmA9ke3vtvsZwrfUFj8/Y9QMseUTgfwFzACHALeA24C7gB2A1o9/UYybSnT1mLFMwTsMWJYej83gUqauWJ9oDBenZjbNMl1y3pY13Yz6zsG0GJYjEtKihMX3mZy/jRzUYGA1LciUlQqdfPRcUuXEikDo8BJK5SyzV2+QpxW6CXgMavYnebZg0ZSBf8GTNerjc8u/lr1o/ND9bGZH9m37UMGuvZycvx9FusloqRMsXKBmepE04Mi8tXSs5G3Z0N9twxYBNrM7Jjxp5coWNM1SjFnYpWq7pkBuuwp0j16gXYRsoNv9dX67l05VavEre3ZTuJGpbwQl0qZIDedTuVGYlc7671TIGoPzYK/Jo9w5+ZWDn98qwjynPM+cS4eEQnGAwm1AmbVf4Hofa6QA/wDlj8pB0dMmv0AAAAASUVORK5CYII=\" border=\"0\"></td>" +
                             "</tr>";
            }

            // The closing tags are appended after the optional row, so both branches produce a
            // complete document.
            content += "</table></body></html>";

            string title = "Cardápio - " + config.QRCodeName;
            byte[] pdfFile = Utils.PDF.HtmlToPdf(content, title, null, 1.4, 1.4
                                                                     , 0, 0.35);
            string fileExtension = "pdf";
            // Only spaces become hyphens, so "Cardápio - Loja" becomes "cardápio---loja"; accents
            // and other characters are kept.
            title = title.ToLower().Replace(' ', '-');

            // Appending DateTime.Now.Ticks gives each print its own file name, so repeated prints
            // of the same menu do not reuse a name.
            return Utils.AmazonHelper.UploadByteArray(Utils.AmazonHelper.S3Places.Delivery3_Files, installAttributes.ClientId, $"{title}-{DateTime.Now.Ticks}.{fileExtension}", pdfFile);
        }
        #endregion
    }
}
