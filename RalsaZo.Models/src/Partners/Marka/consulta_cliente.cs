/*
 * Pairs a cpf with a dias_expira value, both kept as strings.
 */
namespace RalsaZo.Models.Partners.Marka
{
    public class consulta_cliente
    {
        public string cpf { get; set; }
        public string dias_expira { get; set; } 
    }
}
