namespace System
{
    using RalsaZo.Utils;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Extensão para os tipos de Decimal
    /// </summary>
    public static class ExtensionMethod
    {
        /// <summary>
        /// Converte o valor float para int
        /// </summary>
        /// <param name="x">Valor</param>
        /// <returns>Valor convertido</returns>
        public static int ToInt(this float x)
        {
            // Converts to cents by rounding to the nearest cent, so 0.29f gives 29 even though
            // 0.29f * 100 may be slightly below 29.
            return (int)Math.Round(x * 100d, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Converte o valor decimal para int
        /// </summary>
        /// <param name="x">Valor</param>
        /// <returns>Valor convertido</returns>
        public static int ToInt(this decimal x)
        {
            // Truncates past two places: 12.349 becomes 1234 and -1.239 becomes -123; values above
            // about 21 million overflow.
            return (int)(x * 100);
        }

        /// <summary>
        /// Converte o valor para retornar somente a parte inteira
        /// </summary>
        /// <param name="x">Valor</param>
        /// <returns>Valor convertido</returns>
        public static string IntValue(this decimal x)
        {
            // Plain ToString uses the current culture, so splitting on its separator works; 12.5
            // gives "12".
            return x.ToString().Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0])[0];
        }

        /// <summary>
        /// Converte o valor para retornar somente a parte decimal
        /// </summary>
        /// <param name="x">Valor</param>
        /// <returns>Valor convertido</returns>
        public static string DecimalValue(this decimal x)
        {
            // N2 rounds to two places and adds group separators, so 1234.567 gives "57"; the whole
            // part is discarded anyway.
            return x.ToString("N2").Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0])[1];
        }

        /// <summary>
        /// Converte o valor inteiro para o tipo decimal
        /// </summary>
        /// <param name="x">Valor</param>
        /// <returns>Valor convertido</returns>
        public static decimal ToDecimal(this int x)
        {
            // Inverse of ToInt: 1234 cents becomes 12.34 exactly.
            return (decimal)x / 100;
        }

        /// <summary>
        /// Converte o valor inteiro para o tipo Float
        /// </summary>
        /// <param name="x">Valor</param>
        /// <returns>Valor convertido</returns>
        public static float ToFloat(this int x)
        {
            return x / 100f;
        }

        /// <summary>
        /// Converte uma string somente para inteiro
        /// </summary>
        /// <param name="str">Valor string</param>
        /// <returns>Valor inteiro</returns>
        public static int OnlyNumber(this string str)
        {
            // Non-numeric, empty, or too-long digit strings all yield 0.
            return int.TryParse(Application.OnlyNumbers(str), out int value) ? value : 0;
        }

        /// <summary>
        /// Converte uma string Base64 para um array de bytes
        /// </summary>
        public static byte[] FromBase64ToByteArray(this string str)
        {
            return Convert.FromBase64String(str);
        }

        /// <summary>
        /// Converte uma data para timestamp
        /// </summary>
        /// <param name="date">Data a ser convertida</param>
        /// <returns>Valor convertido</returns>
        public static double GetTimestamp(this DateTime? date)
        {
            // A null date throws InvalidOperationException from Value.
            return date.Value.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        /// <summary>
        /// Converte uma data para timestamp
        /// </summary>
        /// <param name="date">Data a ser convertida</param>
        /// <returns>Valor convertido</returns>
        public static double GetTimestamp(this DateTime date)
        {
            // DateTime.Kind is ignored, so local and UTC values with equal ticks give the same
            // milliseconds.
            return date.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        /// <summary>
        /// Converta um timespan em datetime
        /// </summary>
        /// <param name="value">Quantidade de milisegundos</param>
        /// <returns>Data com a converção do millisegundo</returns>
        public static DateTime GetDatetimeFromTimestamp(this long value)
        {
            // Result has Kind Unspecified; it mirrors GetTimestamp only when both sides use the
            // same clock.
            return new DateTime(1970, 1, 1).AddMilliseconds(value);
        }

        /// <summary>
        /// Converta um enum em uma lista
        /// </summary>
        /// <typeparam name="T">Tipo da classe de referencia do enum</typeparam>
        /// <param name="e">Representa o enum</param>
        /// <returns>Enum convertido em lista</returns>
        public static List<T> List<T>(this Enum e) where T : Enum
        {
            // The receiver value is never read; the list follows T, in the underlying numeric
            // order.
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }
    }
}
