/*
 * Creates an IziCredito signature record for an UpStore order through UpStoreDataAccess and
 * returns the order that the data layer produces. The constructor also builds an
 * IziCreditoApiClient, which reads the IziCredito settings, and a PartnersBusiness from the same
 * install attributes and logger.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.IziCredito;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.IziCredito
{
    public class IziCreditoBusiness
     {
        private const string missingCNPJ = "O cadastro da empresa não tem CNPJ.";
        private InstallAttributes _installAttributes;
        private ILogger _logger;
        private readonly IziCreditoApiClient iziCreditoApi;
        private readonly PartnersBusiness partnersBusiness;


        public IziCreditoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this._installAttributes = installAttributes;
            this._logger = logger;

            this.iziCreditoApi = new IziCreditoApiClient(this._logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
        }

        public UpStoreOrder CreateUpStoreTransaction(UpStoreOrder order)
        {
            var dataAccess = new UpStoreDataAccess(this._installAttributes, this._logger);
           
            // Only the first item's product and total value are passed, so the order needs at
            // least one item; the UpStore id is cast to UpStoreEnum, and order.Expire is passed
            // through.
            var transaction = dataAccess.CreateIziCreditoSignature(   (UpStoreEnum)order.UpStore.UpStoreID
                                                                    , order.Items[0].ProductID
                                                                    , order.Items[0].TotalValue
                                                                    ,order.Expire );
            return transaction;
        }



    }
}
