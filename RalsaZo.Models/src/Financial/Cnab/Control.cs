/*
 * Three int fields, Banco, Lote and Registro, parsed from each line's first columns.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class Control
    {
        public int Banco { get; set; }
        public int Lote { get; set; }
        public int Registro { get; set; }
    }
}
