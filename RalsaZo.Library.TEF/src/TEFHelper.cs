/*
 * Picks one TEF provider (Sitef, PayGo or Cielo) behind an abstract API and caches it in a static
 * field, so every caller gets the same object until a different type is asked for.
 * InstanceByJsonData chooses that type by looking for marker text in stored JSON, then goes
 * through Instance. TEFUtils converts amounts, dates and strings into the forms the native
 * libraries take. StringToBuffer and BufferToString are the text bridge for the byte-array
 * parameters of the CliSiTef32I.dll imports in Interop.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using RalsaZo.Library.TEF.Models;
using Newtonsoft.Json;

#endregion

namespace RalsaZo.Library.TEF
{
    public abstract class TEFProvider
    {
        /// <summary>
        /// One cached provider for the whole process, read and replaced only by Instance, so it is
        /// shared by every caller of Instance and InstanceByJsonData.
        /// </summary>
        private static TEFProvider tefInstance;
        /// <summary>
        /// Instance compares this with the requested type to decide whether the cached object can
        /// be reused.
        /// </summary>
        public abstract TEFTypeEnum TEFType { get; }

        /// <summary>
        ///     Gerencia uma instancia do TEF de acordo com o tipo informado
        /// </summary>
        /// <param name="tefType"></param>
        /// <returns></returns>
        public static TEFProvider Instance(TEFTypeEnum tefType)
        {
            // && binds tighter than ||, so a new provider is built only when nothing is cached, or
            // when a real type other than the cached one is asked for. Example: PayGo then PayGo
            // returns the same object; a later Cielo replaces it; Unconfigured returns whatever is
            // cached, or throws from the default branch if nothing is.
            if (tefInstance == null || tefType != TEFTypeEnum.Unconfigured && tefInstance.TEFType != tefType)
                switch (tefType)
                {
                    case TEFTypeEnum.Sitef:
                        tefInstance = new Providers.Sitef.Sitef();
                        break;
                    case TEFTypeEnum.PayGo:
                        tefInstance = new Providers.PayGo.PayGo();
                        break;
                    case TEFTypeEnum.Cielo:
                        tefInstance = new Providers.Cielo.Cielo();
                        break;
                    default:
                        // Reached for Unconfigured with an empty cache and for any enum member
                        // without a case here.
                        throw new ArgumentOutOfRangeException("TEFType");
                }

            return tefInstance;
        }

        /// <summary>
        ///     Gerencia uma instancia do TEF de acordo com os dados json persistidos em banco de dados
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public static TEFProvider InstanceByJsonData(string jsonData)
        {
            if (string.IsNullOrEmpty(jsonData))
                return null;
            
            // Json.NET accepts any JSON value here, so a bare number or quoted string also passes
            // and then falls through to the null return below.
            if(TEFUtils.IsValidJson(jsonData) == false)
                return null;
            
            // Plain ordinal substring checks anywhere in the text, values included, tested in this
            // order. Text holding both "cieloCode" and "parameterName" yields Cielo.
            if (jsonData.Contains("cieloCode"))
                return Instance(TEFTypeEnum.Cielo);
            
            if (jsonData.Contains("parameterName"))
                return Instance(TEFTypeEnum.PayGo);
            
            if (jsonData.Contains("(SiTef)"))
                return Instance(TEFTypeEnum.Sitef);
            
            return null;
        }
        
        /// <summary>
        /// ContinueTransaction gets only a string, so any context from StartTransaction has to live
        /// in the provider object. Because Instance replaces that object when the type changes,
        /// switching types between these calls loses it.
        /// </summary>
        public abstract TEFResponse SetConfig(TEFConfig tefConfig);
        public abstract TEFResponse GetManagementMenu(TEFRequest tefRequest);
        public abstract TEFResponse StartTransaction(TEFRequest tefRequest, DateTime tefDate);
        public abstract TEFResponse ContinueTransaction(string returnValue);
        public abstract TEFResponse ConfirmTransaction(TEFRequest tefRequest, DateTime tefDate);
        public abstract TEFResponse CancelTransaction(TEFRequest tefRequest, DateTime tefDate);
        public abstract TEFResponse GetPendentTransactions(TEFRequest tefRequest);
        public abstract TEFData ParseJsonData(string json);
    }

    public static class TEFUtils
    {
        /// <summary>
        ///     Retona o caminho da pasta de dependencias do TEF informado dentro do projeto
        /// </summary>
        /// <param name="tefType"></param>
        /// <returns></returns>
        public static string GetDllFolderPath(TEFTypeEnum tefType)
        {
            switch (tefType)
            {
                case TEFTypeEnum.Sitef:
                    // For any bitness, Sitef maps to TefReferences\sitef32 and PayGo to
                    // TefReferences\paygo. These are relative paths, resolved against whatever
                    // base the caller uses.
                    return Environment.Is64BitOperatingSystem ? $@"TefReferences\sitef32" : $@"TefReferences\sitef32";
                case TEFTypeEnum.PayGo:
                    return Environment.Is64BitOperatingSystem ? $@"TefReferences\paygo" : $@"TefReferences\paygo";
                default:
                    // Cielo and Unconfigured land here, so callers must not ask for them.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        ///     Lista as pastas de dependencias do TEF
        /// </summary>
        /// <returns></returns>
        public static List<string> ListReferenceFoldersPath()
        {
            var list = new List<string>();
            // Enum.GetValues returns members sorted by underlying value, which sets the list
            // order. Any member not skipped below goes to GetDllFolderPath and throws unless it
            // has a case there.
            foreach (TEFTypeEnum type in Enum.GetValues(typeof(TEFTypeEnum)))
            {
                switch (type)
                {
                    case TEFTypeEnum.Unconfigured:
                    case TEFTypeEnum.Cielo:
                        continue;
                    default:
                        list.Add(GetDllFolderPath(type));
                        break;
                }
            }

            return list;
        }

        public static bool IsValidJson(string json)
        {
            try
            {
                JsonConvert.DeserializeObject(json);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static T CloneObject<T>(object value)
        {
            // Deep copy by JSON round trip: only members Json.NET serializes are carried over, and
            // T can differ from the source type as long as the property names line up.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }
        
        public static decimal ConvertValueToInvariantDecimal(string value)
        {
            // The en-US parse runs first and pt-BR is only the fallback. For example, "12.50"
            // gives 12.50 from en-US, while "1.234,56" fails en-US and gives 1234.56 from pt-BR.
            // If both fail, decimal.Parse throws FormatException, and null throws
            // ArgumentNullException.
            // A comma with no dot is read as the pt-BR decimal mark.
            var parsed = decimal.TryParse(value, NumberStyles.Any, new CultureInfo("en-US"), out var result);
            // The second test catches text like "12,5", which en-US reads as 125 by taking the
            // comma as a group separator; pt-BR gives 12.5. In the same way "1,234" ends up as
            // 1.234, not 1234.
            if (parsed == false || value.IndexOf(',') >= 0 && value.IndexOf('.') < 0)
                return decimal.Parse(value, NumberStyles.Any, new CultureInfo("pt-BR"));
            return result;
        }

        public static string ConvertDateFormat(string date, string fromFormat, string toFormat)
        {
            // Exact match on fromFormat with invariant culture; a null or mismatched date gives
            // null rather than throwing. The output uses the current culture, so separators such
            // as "/" in toFormat can vary.
            var parsed = DateTime.TryParseExact(date, fromFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result);
            if (parsed)
                return result.ToString(toFormat);
            return null;
        }

        public static byte[] StringToBuffer(this string value)
        {
            // Adds a zero terminator for the native side. ASCII turns every non-ASCII character
            // into '?', and a null value becomes one zero byte because concatenation treats null
            // as empty.
            return Encoding.ASCII.GetBytes(value + "\0");
        }

        public static string BufferToString(this byte[] buffer)
        {
            if (buffer == null)
                return string.Empty;
            // Decoded as UTF-8 even though StringToBuffer encodes as ASCII. The cut at the first
            // zero drops the unused tail of a fixed-size buffer.
            var result = Encoding.UTF8.GetString(buffer);
            var terminatorIndex = result.IndexOf('\0');
            if (terminatorIndex >= 0)
                result = result.Substring(0, terminatorIndex);
            return result;
        }

        public static string FormatToTEFDate(this string date)
        {
            try
            {
                // Only the exact pattern dd/MM/yyyy HH:mm:ss is accepted, and the date part comes
                // out as yyyyMMdd. Any other text, null included, is returned unchanged by the
                // catch.
                var parsedDate = DateTime.ParseExact(date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                return parsedDate.ToString("yyyyMMdd");
            }
            catch
            {
                return date;
            }
        }

        public static string FormatToTEFTime(this string date)
        {
            try
            {
                // Same input rule as FormatToTEFDate; this keeps just the clock part, as HHmmss.
                var parsedDate = DateTime.ParseExact(date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                return parsedDate.ToString("HHmmss");
            }
            catch
            {
                return date;
            }
        }

        public static string FormatToTEFValue(this string value)
        {
            // The amount becomes whole cents: "12.50" gives "1250" and "1.234,56" gives "123456".
            // Convert.ToInt32 rounds half-cents to even ("0.125" gives "12"), and amounts above
            // int.MaxValue cents throw OverflowException.
            return Convert.ToInt32(ConvertValueToInvariantDecimal(value) * 100).ToString();
        }
        
        /// <summary>
        /// Win32 import that sets the folder searched when native DLLs are loaded after the call.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetDllDirectory(string lpPathName);
    }
}

namespace RalsaZo.Library.TEF.Providers.Sitef
{
    /// <summary>
    /// Each byte[] argument is a blittable array, pinned and passed as a pointer to its first byte.
    /// Text sent in needs the trailing zero that StringToBuffer adds, and text coming back is read
    /// with BufferToString.
    /// </summary>
    public class Interop
    {
        /// <summary>
        /// Same arguments as ConfiguraIntSiTefInterativo below, plus one more zero-terminated
        /// buffer at the end.
        /// </summary>
        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int ConfiguraIntSiTefInterativoEx(
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pEnderecoIP,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pCodigoLoja,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pNumeroTerminal,
            [In] short ConfiguraResultado,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] ParametrosAdicionais);

        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int ConfiguraIntSiTefInterativo(
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pEnderecoIP,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pCodigoLoja,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pNumeroTerminal,
            [In] short ConfiguraResultado);

        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IniciaFuncaoSiTefInterativo(
            [In] int Funcao,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pValor,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pCupomFiscal,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pDataFiscal,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pHorario,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pOperador,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pRestricoes);

        /// <summary>
        /// The four ref values are passed by address, so the native side can read and overwrite
        /// them on each call. Native writes into pBuffer also land in the managed array despite
        /// [In], because it is pinned, not copied. TamBuffer tells the native side how many bytes
        /// pBuffer holds, so it should equal the array's length.
        /// </summary>
        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int ContinuaFuncaoSiTefInterativo(
            [In] [Out] ref int pComando,
            [In] [Out] ref int pTipoCampo,
            [In] [Out] ref short pTamMinimo,
            [In] [Out] ref short pTamMaximo,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pBuffer,
            [In] int TamBuffer,
            [In] int Continua);

        /// <summary>
        /// Takes the same cupom, date and time buffers as IniciaFuncaoSiTefInterativo, plus an int
        /// flag and one more zero-terminated buffer.
        /// </summary>
        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int FinalizaFuncaoSiTefInterativo(
            [In] int pConfirma,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pCupomFiscal,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pDataFiscal,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pHorario,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] ParametrosAdicionais);

        /// <summary>
        /// No MarshalAs here; byte arrays still go over as pointers to their first byte.
        /// </summary>
        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int ObtemQuantidadeTransacoesPendentes(byte[] DataFiscal, byte[] CupomFiscal);

        /// <summary>
        /// Sizes are shorts, so buffer lengths given here cannot exceed short.MaxValue.
        /// pCodigoResposta is pinned like the byte arrays, so a value written to its first element
        /// is visible to the caller.
        /// </summary>
        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int EnviaRecebeSiTefDireto(
            [In] short RedeDestino,
            [In] short FuncaoSiTef,
            [In] short OffsetCartao,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pDadosTx,
            [In] short TamDadosTx,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pDadosRx,
            [In] short TamMaxDadosRx,
            [In]
            short[] pCodigoResposta,
            [In] short TempoEsperaRx,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pNumeroCupon,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pDataFiscal,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pHorario,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pOperador,
            [In] short TipoTransacao);

        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int LeSimNaoPinPad(
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pMsgDisplay);

        /// <summary>
        /// AbrePinPad and FechaPinPad take no arguments and return only an int status.
        /// </summary>
        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AbrePinPad();

        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int FechaPinPad();

        /// <summary>
        /// trilha1 and trilha2 are passed as pinned arrays, so bytes the native side writes into
        /// them are visible afterwards; size them before the call.
        /// </summary>
        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int LeCartaoDireto(
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pMsgDisplay,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] trilha1,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] trilha2);

        [DllImport("CliSiTef32I.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int EscreveMensagemPermanentePinPad(
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
            byte[] pMsgDisplay);
    }
}
