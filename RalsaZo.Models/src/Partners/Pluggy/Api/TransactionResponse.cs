/*
 * Closes the paged Pluggy envelope over a list of Transaction, giving callers one typed result for
 * a page of transactions.
 */
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Pluggy;
using RalsaZo.Models.Partners.Pluggy.Base;

namespace RalsaZo.Models.Partners.Pluggy.Api
{
    [IgnoreAngularGenerator]
    public class TransactionResponse: PluggyBaseResponse<List<Transaction>> { }
}
