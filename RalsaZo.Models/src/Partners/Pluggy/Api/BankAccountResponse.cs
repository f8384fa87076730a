/*
 * Closes the paged Pluggy envelope over a list of BankAccount, which resolves to the Pluggy type
 * in the enclosing namespace.
 */
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Pluggy.Base;

namespace RalsaZo.Models.Partners.Pluggy.Api
{

    [IgnoreAngularGenerator]
    public class BankAccountResponse : PluggyBaseResponse<List<BankAccount>> { }
}
