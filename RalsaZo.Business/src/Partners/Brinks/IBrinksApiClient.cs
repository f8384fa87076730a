/*
 * Contract for a payment partner client. Auth returns an auth response that each of the other
 * calls takes, so Auth has to be called first. With it, a caller can register a natural person,
 * fetch billet data for a payment code and date, or request a payment for a final payer. Each of
 * these three calls also hands back raw JSON text through an out parameter.
 */
using JWT.Algorithms;
using JWT.Builder;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brinks;
using RestSharp;
using System;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.Brinks
{
    internal interface IBrinksApiClient
    {
        /// <summary>
        /// Unlike the two calls below, the out parameter here is named for the request JSON rather
        /// than the response.
        /// </summary>
        ServiceResult RequestNaturalPersonRegistration(string clientDocument, string clientEmail, string clientName, string clientPhoneNumber, bool flagEmail, bool flagSms, BrinksFabricaAuthResponse auth, out string jsonRequest);

        ServiceResult<BrinksFabricaPaymentResponse> GetBrinksBilletData(string paymentCode,
                                                                        DateTime paymentDate,
                                                                        string documentNumber,
                                                                        BrinksFabricaAuthResponse auth,
                                                                        out string jsonResponse);

        ServiceResult<BrinksFabricaPaymentConfirmationResponse> RequestPayment(string idPayment,
                                                                               decimal paymentValue,
                                                                               BrinksPaymentPersonIdentification finalPayer,
                                                                               BrinksFabricaAuthResponse auth,
                                                                               out string jsonResponse);

        ServiceResult<BrinksFabricaAuthResponse> Auth(string accountId, string documentNumber);
    }

    
}
