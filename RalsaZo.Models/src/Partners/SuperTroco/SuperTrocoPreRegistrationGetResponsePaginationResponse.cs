/*
 * One page of pre-registration records with page size, page number and total count.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.SuperTroco
{
    public class SuperTrocoPreRegistrationGetResponsePaginationResponse
    {
        public int _pageSize { get; set; }

        public int _page { get; set; }

        public int _total { get; set; }

        public List<SuperTrocoPreRegistrationGetResponse> Items { get; set; }
    }
}
