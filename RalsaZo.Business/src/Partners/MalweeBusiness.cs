/*
 * Passes a list of partner products from the business layer to MalweeDataAccess for insertion,
 * creating a new data-access object with the shared logger on each call.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.Malwee;
using System.Collections.Generic;

namespace RalsaZo.Business.Partners
{
    public class MalweeBusiness
    {
        private readonly ILogger logger;

        public MalweeBusiness(ILogger logger)
        {
            this.logger = logger;
        }

        public void Insert(List<Product> productList)
        {
            var malweeDataAccess = new MalweeDataAccess(logger);
            malweeDataAccess.Insert(productList);
        }
    }
}
