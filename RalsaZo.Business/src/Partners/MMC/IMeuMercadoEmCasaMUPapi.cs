/*
 * Contract with a single call that sends a lead and returns a string.
 */
using RalsaZo.Models.Partners.MMC;

namespace RalsaZo.Business.Partners.MMC
{
    public interface IMeuMercadoEmCasaMUPapi
    {
        string PostLead(Lead lead);
    }
}
