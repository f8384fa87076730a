using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.PayFaster;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Reflection;

namespace RalsaZo.Business.Partners.PaymentGateway
{
    /// <summary>
    /// Payfaster, the marketplace payment gateway: account check and the order status a
    /// transaction status stands for.
    /// </summary>
    public class PayFasterBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PayFasterBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// True when Payfaster accepts the token and the account it opens has that e-mail
        /// (compared ignoring case); an empty token or e-mail, or any failure, is false.
        /// </summary>
        public bool ValidAccountTokenPayFaster(string token, string email)
        {
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(email))
                return false;

            try
            {
                RestClient client = new RestClient(PayfasterHelper.GetApiPayFasterDomain() + "v1/accounts/me");
                RestRequest request = new RestRequest(string.Empty, Method.Get);
                request.AddHeader("authorization", "Bearer " + token);

                var response = client.Execute(request);
                if (!response.IsSuccessful || string.IsNullOrEmpty(response.Content))
                    return false;

                string accountEmail = (string)JObject.Parse(response.Content)["email"];
                return string.Equals(accountEmail, email, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Payfaster -- Erro ao validar token", null, MethodBase.GetCurrentMethod());
                return false;
            }
        }

        /// <summary>
        /// Paid or authorized transactions approve the order; refused, charged back or refunded
        /// ones cancel it; any other status leaves it waiting for payment.
        /// </summary>
        public SaleOrderStatusEnum FindSaleOrderStatusByPayfasterStatus(int transactionStatus)
        {
            switch ((PayfasterTransactionStatusEnum)transactionStatus)
            {
                case PayfasterTransactionStatusEnum.Paid:
                case PayfasterTransactionStatusEnum.Authorized:
                    return SaleOrderStatusEnum.Approved;
                case PayfasterTransactionStatusEnum.Refused:
                case PayfasterTransactionStatusEnum.Chargedback:
                case PayfasterTransactionStatusEnum.PendingRefund:
                case PayfasterTransactionStatusEnum.Refunded:
                    return SaleOrderStatusEnum.Cancelado;
                default:
                    return SaleOrderStatusEnum.Aguardando_Pagamento;
            }
        }
    }
}
