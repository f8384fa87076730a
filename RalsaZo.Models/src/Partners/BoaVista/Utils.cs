/*
 * Formatting helpers that turn text, dates and amounts into fixed formats for BoaVista records,
 * plus code constants and a Left string extension. formatToIntegerOnly keeps only digits,
 * formatDateToDDMMYYYY writes ddMMyyyy, and the two formatValueTointegerOnly overloads write an
 * amount as digits with two implied decimals, the double overload converting to decimal and
 * delegating. The formatters throw a plain Exception with a Portuguese message naming the field
 * when a required value is missing or a length limit is exceeded; an optional missing value yields
 * an empty string.
 */
using System;
using System.Text.RegularExpressions;

namespace RalsaZo.Models.Partners.BoaVista
{
    public static class Utils
    {
        /// <summary>
        /// Strips every non-digit from fieldValue, so "123.456-78" becomes "12345678". Throws when
        /// a required value is empty or the digits are more than returnLength.
        /// </summary>
        public static string formatToIntegerOnly(string fieldName, string fieldValue, int returnLength, bool isRequired)
        {
            // The regex runs before any check, so a null fieldValue throws ArgumentNullException
            // from Regex.Replace instead of the message below.
            string returnValue = Regex.Replace(fieldValue, @"[^\d]", "");


            // The required check uses the raw input length, not the digits, so a required "ab-"
            // passes and returns an empty string.
            if (fieldValue.Length == 0 && isRequired)
            {
                throw new Exception("Erro ao formatar o campo " + fieldName + ". O campo é obrigatório mas o valor informado não existe.");
            }

            // returnLength is a maximum, not a fixed width, and no padding is added: with
            // returnLength 8, "12.345" returns "12345".
            if (returnLength < returnValue.Length)
            {
                throw new Exception("Erro ao formatar o campo " + fieldName + ". o valor informado excede o tamanho de " + returnLength.ToString() + " posições.");
            }


            return returnValue;
        }

        public static string formatDateToDDMMYYYY(string fieldName, DateTime? dateToConvert, bool isRequired)
        {
            if (!dateToConvert.HasValue && isRequired)
            {
                throw new Exception("Erro ao formatar o campo " + fieldName + ". O campo é obrigatório mas o valor informado não existe.");
            }

            if (!dateToConvert.HasValue)
                return String.Empty;

            // Day 5 of month 3 gives "0503" followed by the four-digit year.
            return dateToConvert.Value.ToString("ddMMyyyy");
        }

        public static string formatValueTointegerOnly(string fieldName, decimal? fieldValue, bool isRequired)
        {

            if (!fieldValue.HasValue && isRequired)
            {
                throw new Exception("Erro ao formatar o campo " + fieldName + ". O campo é obrigatório mas o valor informado não existe.");
            }

            if (fieldValue.HasValue)
            {
                // The rounded value is always written with exactly two decimals, so the last two
                // digits are the implied decimals.
                decimal fieldValueFormated = Math.Round(fieldValue.Value, 2);

                // Stripping non-digits removes the separator and any sign: 1234.5 becomes
                // "1234.50" and then "123450", while -1.5 becomes "150".
                string returnValue = Regex.Replace(fieldValueFormated.ToString("F2"), @"[^\d]", "");

                // At most 15 digits, 13 whole plus 2 decimals; 10000000000000.00 has 14 whole
                // digits and throws.
                if (returnValue.Length > 13 + 2)
                {
                    throw new Exception("Erro ao formatar o campo " + fieldName + ", pois o valor " + fieldValue.Value.ToString() + " excede o tamanho de 13 inteiros + 2 decimais, após a retirada dos pontos e virgula.");
                }

                return returnValue;
            }

            return String.Empty;
        }

        public static string formatValueTointegerOnly(string fieldName, double? fieldValue, bool isRequired)
        {
            decimal? value = null;
            // Convert.ToDecimal throws OverflowException for NaN, infinity or a double outside the
            // decimal range.
            if (fieldValue.HasValue)
                value = Convert.ToDecimal(fieldValue.Value);

            return formatValueTointegerOnly(fieldName, value, isRequired);
        }


        /// <summary>
        /// The code structs hold only const strings and are read as Utils.TipoRestricao.fraude and
        /// the like; they have no instance members.
        /// </summary>
        public struct CodigoOcorrenciaContestacao
        {
            public const string EmAnalise = "0";
            public const string ClienteOperacaoNaoLocalizado = "5";
            public const string ContestacaoAcatada = "7";
            public const string ContestacaoNaoAcatada = "8";
        }

        public struct PeriodicidadeParcela
        {
            public const string anual = "A";
            public const string bimestral = "B";
            public const string diario = "D";
            public const string eventual = "E";
            public const string mensal = "M";
            public const string quadrimestral = "Q";
            public const string semestral = "S";
            public const string trimestral = "T";
            public const string semanal = "W";
        }

        /// <summary>
        /// With explicit values 1 and 2, default(TipoCliente) is 0, which matches no member.
        /// </summary>
        public enum TipoCliente
        {
            PF = 1,
            PJ = 2
        }

        public struct TipoModalidade
        {
            public const string EmprestimosConsignado_PARCELADO = "A01";
            public const string EmprestimosCapitalDeGiro_PARCELADO = "A02";
            public const string EmprestimosCreditoPessoal_PARCELADO = "A04";
            public const string EmprestimosMicrocredito_PARCELADO = "A05";
            public const string EmprestimosOutrosEmprestimos_PARCELADO = "A99";
            public const string FinanciamentosRuraisAgroindustriais_PARCELADO = "B01";
            public const string FinanciamentosImportacaoExportacao_PARCELADO = "B02";
            public const string FinanciamentosImobiliarios_SFH_PARCELADO = "B03";
            public const string FinanciamentosMicrocredito_PARCELADO = "B04";
            public const string FinanciamentosAquisicaoDeBensVeiculos_PARCELADO = "B05";
            public const string FinanciamentosImobiliarioOutros_PARCELADO = "B06";
            public const string FinanciamentosArrendamento_PARCELADO = "B07";
            public const string FinanciamentosOutrosFinanciamentos_PARCELADO = "B99";
            public const string DemaisAvaisFiancasHonrados_PARCELADO = "F01";
            public const string DemaisTitulosDescontados_PARCELADO = "G01";
        }


        public struct TipoPagamento
        {
            public const string Regular = "R";
            public const string PagamentoParcial = "P";
            public const string PagamentoTotal = "T";
            public const string Antecipacao = "A";

        }

        public struct TipoRestricao
        {
            public const string contestacao = "C";
            public const string impugnacao = "I";
            public const string liminar = "L";
            public const string fraude = "F";
        }

        /// <summary>
        /// Extension method: null or empty gives an empty string, and the value is trimmed before
        /// cutting, so "  abc  ".Left(2) returns "ab" and Left(-2) acts like Left(2).
        /// </summary>
        public static string Left(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            value = value.Trim();
            maxLength = Math.Abs(maxLength); // ensure we don't have a negative length

            return (value.Length <= maxLength
                   ? value
                   : value.Substring(0, maxLength));
        }

    }
}
