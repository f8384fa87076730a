/*
 * Builds and prints receipts on a thermal printer through a native driver library.
 * PrintProvider.Instance hands out one shared provider object, and PrintProvider also supplies
 * text helpers for currency, padding, columns and accent removal. Daruma fills the abstract
 * members by calling the native library through P/Invoke; for fiscal coupons it first writes the
 * XML to temp files, because the native calls take file paths. imprimirString, pularLinha and
 * imprimirSeparador append markup-tagged text to one static buffer, which getCurrentDocument reads
 * and clearBuffer empties, so a document is normally built as clear, append, read.
 */
using System;
using System.Runtime.InteropServices;
using RalsaZo.Library.Peripherals.Models;
using RalsaZo.Library.Peripherals.Providers;
using System.IO;

namespace RalsaZo.Library.Peripherals
{
    public abstract class PrintProvider
    {
        public abstract int CoupomPrintSatXml(string xml, string typeCupom);
        public abstract int CoupomPrintNfceXml(string xml, string xmlProtocol, string qrCode, string aditionalInformation);
        public abstract void PrintText(string texto);
        public abstract int OpenCashDrawer();

        public abstract PrintProviderEnum Provider { get; }

        private static PrintProvider printInstance;
        public static PrintProvider Instance(PrintProviderEnum printProvider)
        {
            // && binds tighter than ||, so a new instance is created only when none is cached or
            // when a configured provider differs from the cached one. Passing Unconfigured returns
            // whatever is already cached, but with nothing cached it falls to the default case and
            // throws.
            if(printInstance == null || printProvider != PrintProviderEnum.Unconfigured && printInstance.Provider != printProvider)
            {
                switch(printProvider)
                {
                    case PrintProviderEnum.Daruma:
                        printInstance = new Daruma();
                        break;
                    default:
                        // The string is passed as the exception's parameter name, not as its
                        // message.
                        throw new ArgumentOutOfRangeException("Print Provider");
                }
            }
            return printInstance;
        }

        public abstract void imprimirString(string pTexto, bool? pXlSize = null, bool? pExpandido = null, bool? pCondensado = null, bool? pNegrito = null, bool? pSublinhado = null, bool? pItalico = null);

        public abstract void pularLinha(int? pNumber = 1);

        public abstract void imprimirSeparador();

        public abstract string alinha(string pPosicao, string pTexto);
        /// <summary>
        /// Same as alinha, but with the arguments in text-then-position order.
        /// </summary>
        public string getTextAlign(string pText, string pPosition)
        {
            return alinha(pPosition, pText);
        }

        public string ToCurrency(double? Value, bool nocurrency = false)
        {
            // A null value is treated as zero, so it prints as "R$ 0,00".
            if (!Value.HasValue)
                Value = 0;

            // With pt-BR the '.' in the format acts as the decimal point and prints as a comma,
            // rounded to two places: 12.5 gives "R$ 12,50", or "12,50" when nocurrency is true.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR");
            if (!nocurrency)
                return Value.Value.ToString("R$ 0.00", culture);
            else
                return Value.Value.ToString("0.00", culture);
        }

        public string PadLeft(string value, int length = 0, string charReplicate = " ")
        {
            // A null value becomes an empty string, and an empty filler falls back to "0".
            string resultado = value ?? "";
            if (string.IsNullOrEmpty(charReplicate))
                charReplicate = "0";

            // The whole filler string is prepended on each pass, so a filler of several characters
            // can overshoot: "7" with length 4 and filler "ab" becomes "ab7", then "abab7".
            while (resultado.Length < length)
            {
                resultado = charReplicate + resultado;
            }
            return resultado;
        }

        public string Today()
        {
            return DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
        }

        public string getSpaces(decimal pNumber)
        {
            // Zero or a negative count still returns one space, not an empty string.
            if (pNumber <= 0)
                return " ";

            string spaces = "";
            // A fractional count rounds up, since the loop runs while i is below it: 2.5 yields
            // three spaces.
            for (int i = 0; i < pNumber; i++)
            {
                spaces += " ";
            }
            return spaces;
        }

        public string retira_acentos(string palavra)
        {
            char[] com_acento = { 'á', 'à', 'ã', 'â', 'ä', 'é', 'è', 'ê', 'ë', 'í', 'ì', 'î', 'ï', 'ó', 'ò', 'õ', 'ô', 'ö', 'ú', 'ù', 'û', 'ü', 'ñ', 'ç', 'Á', 'À', 'Ã', 'Â', 'Ä', 'É', 'È', 'Ê', 'Ë', 'Í', 'Ì', 'Î', 'Ï', 'Ó', 'Ò', 'Õ', 'Ö', 'Ô', 'Ú', 'Ù', 'Û', 'Ü', 'Ñ', 'Ç' };
            char[] sem_acento = { 'a', 'a', 'a', 'a', 'a', 'e', 'e', 'e', 'e', 'i', 'i', 'i', 'i', 'o', 'o', 'o', 'o', 'o', 'u', 'u', 'u', 'u', 'n', 'c', 'A', 'A', 'A', 'A', 'A', 'E', 'E', 'E', 'E', 'I', 'I', 'I', 'I', 'O', 'O', 'O', 'O', 'O', 'U', 'U', 'U', 'U', 'N', 'C' };
            // The two arrays are paired by index, so any entry added to one must go at the same
            // position in the other.
            for (int i = 0; i < com_acento.Length; i++)
            {
                palavra = palavra.Replace(com_acento[i], sem_acento[i]);
            }
            return palavra;
        }

        public string getColumn(string value, int size, bool right = true)
        {
            // Text at or over the width is cut to exactly size characters; null value throws.
            if (value.Length >= size)
                return value.Substring(0, size);

            // right pads on the right, which leaves the text aligned left in the column: "ab" at
            // size 4 gives "ab  ".
            if (right)
                return value.PadRight(size, ' ');
            else
                return value.PadLeft(size, ' ');
        }

        public abstract string getCurrentDocument();
        public abstract void clearBuffer();
    }
}

namespace RalsaZo.Library.Peripherals.Models
{
    public enum PrintProviderEnum
    {
        Unconfigured = 0,
        Daruma = 1
    }
}

namespace RalsaZo.Library.Peripherals.Providers
{
    public class Daruma : PrintProvider
    {
        public override PrintProviderEnum Provider => PrintProviderEnum.Daruma;

        const string LIBRARY_PATH = "PrinterReferences/daruma/linux/x64/libDarumaFramework.so";

        [DllImport(LIBRARY_PATH, EntryPoint = "iImprimirTexto_DUAL_DarumaFramework")]
        public static extern int iImprimirTexto_DUAL_DarumaFramework(string stTexto, int iTam);


        [DllImport(LIBRARY_PATH, EntryPoint = "iImprimirCFe_SAT_Daruma")]
        public static extern int iImprimirCFe_SAT_Daruma(string szPathXmlSAT, string pszTipo);

        [DllImport(LIBRARY_PATH, EntryPoint = "iCFImprimirParametrizado_NFCe_Daruma")]
        public static extern int iCFImprimirParametrizado_NFCe_Daruma(string pszPathXMLVenda, string pszPathRetornoWS, string pszLinkQrCode, int iNumColunas, int iTipoNF, string pszParametros);

        [DllImport(LIBRARY_PATH, EntryPoint = "iAcionarGaveta_DUAL_DarumaFramework")]
        public static extern int iAcionarGaveta_DUAL_DarumaFramework();

        public override int CoupomPrintSatXml(string xml, string typeCupom)
        {
            
            // The native call reads the coupon from a path, so the XML goes to a fresh temp file
            // first. Only a positive return deletes that file; any other return leaves it in
            // place.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            var iRetorno = iImprimirCFe_SAT_Daruma(tempFile, typeCupom);
            if (iRetorno > 0)
            {
                File.Delete(tempFile);
            }

            return iRetorno;
        }

        public override int CoupomPrintNfceXml(string xml, string xmlProtocol, string qrCode, string aditionalInformation)
        {
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);

            string protocolFile = string.Empty;
            // With a protocol, its XML also goes to a temp file whose path is passed to the native
            // call.
            if (!string.IsNullOrEmpty(xmlProtocol))
            {
                protocolFile = Path.GetTempFileName();
                File.WriteAllText(protocolFile, xmlProtocol);
            }
            else // não existe protocolo quando a nota é impressa em OFF-LINE
            {
                // The literal "OFFLINE" is passed where the protocol file path would otherwise go.
                protocolFile = "OFFLINE";
            }

            // Prints at 48 columns with type 1. Newlines in the extra text become ';' inside the
            // txtLivre parameter. A null aditionalInformation throws here, after the temp files
            // are written.
            var iRetorno = iCFImprimirParametrizado_NFCe_Daruma(tempFile, protocolFile, qrCode, 48, 1, string.Format("txtLivre={0}", aditionalInformation.Replace("\n", ";")));
            if (iRetorno > 0)
            {
                File.Delete(tempFile);
            }

            return iRetorno;
        }

        public override void PrintText(string texto)
        {
            // Two line breaks and a <gui></gui> tag are appended after the caller's text.
            iImprimirTexto_DUAL_DarumaFramework(texto + "\r\n\r\n<gui></gui>", 0);
        }

        public override int OpenCashDrawer()
        {
            return iAcionarGaveta_DUAL_DarumaFramework();
        }

        /// <summary>
        /// Static, so every Daruma instance shares one buffer. It starts as null. Appending to null
        /// yields just the new text, but getCurrentDocument returns null until something has been
        /// appended or clearBuffer has run.
        /// </summary>
        private static string currentBuffer;
        public override string getCurrentDocument()
        {
            return currentBuffer;
        }

        public override void clearBuffer()
        {
            currentBuffer = string.Empty;
        }

        public override void imprimirString(string pTexto, bool? pXlSize = null, bool? pExpandido = null, bool? pCondensado = null, bool? pNegrito = null, bool? pSublinhado = null, bool? pItalico = null)
        {
            try
            {
                // Accents are stripped before any tag is added. Each later tag wraps the earlier
                // ones, so XL plus bold gives "<b><xl>text</xl></b>". A null pTexto throws inside
                // retira_acentos, the empty catch swallows it, and nothing is appended.
                string txtOriginal = retira_acentos(pTexto);
                if (pXlSize != null && pXlSize == true) txtOriginal = "<xl>" + txtOriginal + "</xl>";
                if (pNegrito != null && pNegrito == true) txtOriginal = "<b>" + txtOriginal + "</b>";
                if (pItalico != null && pItalico == true) txtOriginal = "<i>" + txtOriginal + "</i>";
                if (pSublinhado != null && pSublinhado == true) txtOriginal = "<s>" + txtOriginal + "</s>";
                if (pCondensado != null && pCondensado == true) txtOriginal = "<c>" + txtOriginal + "</c>";
                if (pExpandido != null && pExpandido == true) txtOriginal = "<e>" + txtOriginal + "</e>";

                currentBuffer = currentBuffer + txtOriginal;
            }
            catch { }
        }

        public override void pularLinha(int? pNumber = 1)
        {
            int i = 0;
            // A null count compares false against i, so no line breaks are added.
            for (; i < pNumber; i++)
            {
                currentBuffer = currentBuffer + "\r\n";
            }
        }

        public override void imprimirSeparador()
        {
            // The separator tag is appended with no line break before or after it.
            currentBuffer = currentBuffer + "<tc>-</tc>";
        }

        public override string alinha(string pPosicao, string pTexto)
        {
            // Matching is case-insensitive and takes English or Portuguese names. Any other
            // position, left included, returns the text untagged, and a null position throws.
            switch (pPosicao.ToLower())
            {
                case "center":
                case "centro":
                    return string.Format("<ce>{0}</ce>", pTexto);
                case "right":
                case "direita":
                    return string.Format("<ad>{0}</ad>", pTexto);
                default:
                    return pTexto;
            }
        }
    }
}
