/*
 * The constructor creates Movimento, so it is not null unless a caller later sets it so.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class Service
    {
        public Service()
        {
            Movimento = new Movement();
        }

        public Movement Movimento { get; set; }
        public int Registro { get; set; }
        public string Segmento { get; set; }
    }
}
