/*
 * Declares two tax enums: one gives each Brazilian state and the Distrito Federal a fixed number
 * and a Description holding its full name, plus a none and a national entry; the other lists three
 * tax classes. The System.ComponentModel import supplies DescriptionAttribute, which code can read
 * by reflection to show the full name instead of the member name.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// None is -1, so default(EnumState), which is 0, matches no member. BR is 91, apart from the
    /// state range of 1 to 27.
    /// </summary>
    public enum EnumState
    {
        /// <summary>
        /// Nenhum is the Description returned for None, the only member with a negative value.
        /// </summary>
        [Description("Nenhum")]
        None = -1,

        /// <summary>
        /// States run from 1 to 27 with no gaps. The numbers are explicit, so reordering these
        /// lines does not change stored values.
        /// </summary>
        [Description("Rondônia")]
        RO = 1,

        [Description("Acre")]
        AC = 2,

        [Description("Amazonas")]
        AM = 3,

        [Description("Roraima")]
        RR = 4,

        [Description("Pará")]
        PA = 5,

        [Description("Amapá")]
        AP = 6,

        [Description("Tocantins")]
        TO = 7,

        [Description("Maranhão")]
        MA = 8,

        [Description("Piauí")]
        PI = 9,

        [Description("Ceará")]
        CE = 10,

        [Description("Rio Grande do Norte")]
        RN = 11,

        [Description("Paraíba")]
        PB = 12,

        [Description("Pernambuco")]
        PE = 13,

        [Description("Alagoas")]
        AL = 14,

        [Description("Sergipe")]
        SE = 15,

        [Description("Bahia")]
        BA = 16,

        [Description("Minas Gerais")]
        MG = 17,

        [Description("Espírito Santo")]
        ES = 18,

        [Description("Rio de Janeiro")]
        RJ = 19,

        [Description("São Paulo")]
        SP = 20,

        [Description("Paraná")]
        PR = 21,

        [Description("Santa Catarina")]
        SC = 22,

        [Description("Rio Grande do Sul")]
        RS = 23,

        [Description("Mato Grosso do Sul")]
        MS = 24,

        [Description("Mato Grosso")]
        MT = 25,

        [Description("Goiás")]
        GO = 26,

        [Description("Distrito Federal")]
        DF = 27,

        /// <summary>
        /// A range check of 1 to 27 would reject 91, even though BR is a valid member.
        /// </summary>
        [Description("Nacional")]
        BR = 91
    }

    /// <summary>
    /// Numbered from 1, so 0 matches no member.
    /// </summary>
    public enum EnumTaxClass
    {
        /// <summary>
        /// Casting any int outside 1 to 3 still compiles and gives a value with no name.
        /// </summary>
        ProdutosMercadorias = 1,
        Servicos = 2,
        Normal = 3,
    }
}
