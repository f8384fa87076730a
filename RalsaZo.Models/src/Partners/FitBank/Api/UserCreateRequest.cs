/*
 * Extends BaseApiRequest with a new user's details and the tax numbers of the accounts linked to
 * that user.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class UserCreateRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string Mail { get; set; }
        public string Name { get; set; }
        public string Cellphone { get; set; }
        public string BirthDate { get; set; }
        public int UserParameterType { get; set; }
        public int ProfileType { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned; a caller must create the list before
        /// adding to it.
        /// </summary>
        public List<string> AccountsTaxNumber { get; set; }
    }
}
