/*
 * Enumerates company business segments with explicit values 4 through 15; no member uses 0, so a
 * default-initialized value matches none of them.
 */
namespace RalsaZo.Business.Partners.Venddor
{
    enum CompanySegment
    {
        Bancas_Graficas_Papelaria = 4,

        Bares_Restaurantes_Lanchonetes_Padarias = 5,

        Casa_Construcao = 6,

        Farmarcias_Clinicas_Perfumarias = 7,

        Informatica_Games_Eletronicos = 8,

        Mercados_Emporios = 9,

        OficinasMecanicas_Assistencias = 10,

        PrestadoresServico = 11,

        Roupas_Calcados_Acessorios = 12,

        SaloesBeleza_ClinicasEsteticas_Spa = 13,

        Veterinarias_PetShop = 14,

        Outros = 15
    }
}
