/*
 * Wraps a list of daily Pix statements; the list is null unless it is set.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixStatementListResponse : LetsBankApiBaseResponse
    {
        public List<PixStatement> Items { get; set; }
    }
}
