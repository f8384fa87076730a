/*
 * Extends the partial CityInformation class with List(), which builds the Brazilian state capitals
 * as CityInformation entries. There are 27 entries, one per state acronym plus DF, ordered
 * alphabetically by acronym. Each entry passes the acronym, the city name, a two-digit number, a
 * seven-digit IBGE code and a boolean to a constructor.
 */
using System.Collections.Generic;

namespace RalsaZo.TestaCertificado.Models
{
    public partial class CityInformation
    {
        /// <summary>
        /// The state capitals with their IBGE codes.
        /// </summary>
        public static List<CityInformation> List()
        {
            // A new list is built on each call, so a caller may change or sort it without
            // affecting other callers. In every entry the seven-digit code starts with the
            // two-digit third argument, for example 43 and 4314902 for RS. The last argument is
            // true throughout.
            return new List<CityInformation>()
            {
                new CityInformation("AC", "Rio Branco", 12, 1200401, true),
                new CityInformation("AL", "Maceió", 27, 2704302, true),
                new CityInformation("AM", "Manaus", 13, 1302603, true),
                new CityInformation("AP", "Macapá", 16, 1600303, true),
                new CityInformation("BA", "Salvador", 29, 2927408, true),
                new CityInformation("CE", "Fortaleza", 23, 2304400, true),
                new CityInformation("DF", "Brasília", 53, 5300108, true),
                new CityInformation("ES", "Vitória", 32, 3205309, true),
                new CityInformation("GO", "Goiânia", 52, 5208707, true),
                new CityInformation("MA", "São Luís", 21, 2111300, true),
                new CityInformation("MG", "Belo Horizonte", 31, 3106200, true),
                new CityInformation("MS", "Campo Grande", 50, 5002704, true),
                new CityInformation("MT", "Cuiabá", 51, 5103403, true),
                new CityInformation("PA", "Belém", 15, 1501402, true),
                new CityInformation("PB", "João Pessoa", 25, 2507507, true),
                new CityInformation("PE", "Recife", 26, 2611606, true),
                new CityInformation("PI", "Teresina", 22, 2211001, true),
                new CityInformation("PR", "Curitiba", 41, 4106902, true),
                new CityInformation("RJ", "Rio de Janeiro", 33, 3304557, true),
                new CityInformation("RN", "Natal", 24, 2408102, true),
                new CityInformation("RO", "Porto Velho", 11, 1100205, true),
                new CityInformation("RR", "Boa Vista", 14, 1400100, true),
                new CityInformation("RS", "Porto Alegre", 43, 4314902, true),
                new CityInformation("SC", "Florianópolis", 42, 4205407, true),
                new CityInformation("SE", "Aracaju", 28, 2800308, true),
                new CityInformation("SP", "São Paulo", 35, 3550308, true),
                new CityInformation("TO", "Palmas", 17, 1721000, true),
            };
        }
    }
}
