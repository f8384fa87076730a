/*
 * Wraps an Accounts list of AccountInfo, which is null until assigned.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class Account
    {
        public System.Collections.Generic.List<AccountInfo> Accounts { get; set; }
    }
}
