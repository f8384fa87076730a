/*
 * Contract for mobile phone recharges. A caller lists carriers for a country and area code, lists
 * the values a chosen carrier offers, then performs the recharge. Every call takes a
 * BrinksAPIConfig instead of a prior auth result.
 */
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brinks;
using RestSharp;

namespace RalsaZo.Business.Partners.Brinks
{
    using Carrier = RalsaZo.Models.Partners.Brinks.Carrier;
    public interface IBrinksMateraApiClient
    {
        ServiceResult<List<Carrier>> RetrieveCarrierList(string country, string areaCode, BrinksAPIConfig config);

        ServiceResult<List<CarrierValue>> CarrierValuesList(string country, string areaCode, string carrierId, BrinksAPIConfig config);

        /// <summary>
        /// The carrier ID comes from the carrier list, performDebit is passed through as given, and
        /// the raw response text is returned through the out parameter.
        /// </summary>
        ServiceResult<MobilePhoneRechargeData> RechargeMobilePhoneNumber(string accountId, 
                                                                         string country, 
                                                                         string phoneNumber, 
                                                                         decimal totalAmount, 
                                                                         string carrierId, 
                                                                         string externalIdentifier, 
                                                                         bool performDebit, 
                                                                         BrinksAPIConfig config,
                                                                         out string jsonResponse);

    }
}
