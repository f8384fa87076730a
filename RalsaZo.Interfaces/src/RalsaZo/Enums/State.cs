/*
 * Brazilian federative units, with full names in Description attributes and the IBGE two-digit
 * state codes as their values.
 */
using System.ComponentModel;

namespace RalsaZo.Enums
{
    public enum State
    {
        /// <summary>
        /// The tens digit groups the units by region, from 1x to 5x, so the numbering has gaps such
        /// as 18 to 20 and 34; casting an unlisted integer gives a State with no name.
        /// </summary>
        [Description("Rondônia")] RO = 11,
        [Description("Acre")] AC = 12,
        [Description("Amazonas")] AM = 13,
        [Description("Roraima")] RR = 14,
        [Description("Pará")] PA = 15,
        [Description("Amapá")] AP = 16,
        [Description("Tocantins")] TO = 17,

        [Description("Maranhão")] MA = 21,
        [Description("Piauí")] PI = 22,
        [Description("Ceará")] CE = 23,
        [Description("Rio Grande do Norte")] RN = 24,
        [Description("Paraíba")] PB = 25,
        [Description("Pernambuco")] PE = 26,
        [Description("Alagoas")] AL = 27,
        [Description("Sergipe")] SE = 28,
        [Description("Bahia")] BA = 29,

        [Description("Minas Gerais")] MG = 31,
        [Description("Espírito Santo")] ES = 32,
        [Description("Rio de Janeiro")] RJ = 33,
        [Description("São Paulo")] SP = 35,

        [Description("Paraná")] PR = 41,
        [Description("Santa Catarina")] SC = 42,
        [Description("Rio Grande do Sul")] RS = 43,

        /// <summary>
        /// MS is 50 and MT is 51 because the values follow the IBGE codes, not alphabetical order.
        /// </summary>
        [Description("Mato Grosso do Sul")] MS = 50,
        [Description("Mato Grosso")] MT = 51,
        [Description("Goiás")] GO = 52,
        [Description("Distrito Federal")] DF = 53,
    }
}
