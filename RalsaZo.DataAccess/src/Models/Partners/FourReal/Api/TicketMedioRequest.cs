/*
 * A plain carrier of three decimal values and one integer count, with no logic.
 */
namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class TicketMedioRequest
    {
        public decimal ticketMedio { get; set; }
        public decimal menorTicket { get; set; }
        public decimal maiorTicket { get; set; }
        public int numeroTickets { get; set; }
    }
}
