/*
 * Defines the internal client contract for the MercadoPago Point API: token acquisition, payment
 * intentions on a device, payments, refunds, device listing and device mode changes. Every call
 * returns a ServiceResult wrapper instead of a bare value.
 */
using RalsaZo.Business.Partners.MercadoPagoPoint.ApiTypes;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.MercadoPagoPoint;
using System;
using System.Collections.Generic;

namespace RalsaZo.Business.Partners.MercadoPagoPoint
{
	interface IMercadoPagoPointApiClient
    {
		/// <summary>
		/// Auth and RefreshToken take raw credentials and the API URL, while the remaining calls
		/// take an ApiConfig; only Auth carries the isAlreadyAuthorized flag.
		/// </summary>
		ServiceResult<AuthResponse> Auth(string clientId, string clientSecret, string clientCode, string refreshToken, string redirect_uri, bool isTestToken, string apiUrl, bool isAlreadyAuthorized);
		ServiceResult<AuthResponse> RefreshToken(string clientId, string clientSecret, string clientCode, string refreshToken, string redirect_uri, bool isTestToken, string apiUrl);
		ServiceResult<PaymentIntentionQueryResponse> GetPaymentIntention(string paymentintentId, ApiConfig apiConfig);
		ServiceResult<List<PaymentStatus>> GetPaymentIntentionList(DateTime startDate, DateTime endDate, ApiConfig apiConfig);
		ServiceResult<PaymentStatus> GetPaymentIntentionStatus(string paymentintentId, ApiConfig apiConfig);
		/// <summary>
		/// COO is the only optional argument and defaults to null; payment intention ids are
		/// strings, while payment and refund ids are long.
		/// </summary>
		ServiceResult<PaymentIntention> RequestPaymentIntention(string transactionId, string deviceId, decimal amount, string description, PaymentTypeEnum payment, int installments, InstallmentCostPayer installmentCostPayer, VoucherType voucherType, bool printOnTerminal, string ourReferente, ApiConfig apiConfig, string COO = null);
		ServiceResult<string> CancelPaymentIntention(string deviceId, string paymentintentId, ApiConfig apiConfig);
		ServiceResult<Payment> GetPayment(long paymentId, ApiConfig apiConfig);
		ServiceResult<PaymentRefund> RequestPaymentRefund(long paymentId, decimal value, string refundKey, ApiConfig apiConfig);
		ServiceResult<List<PaymentRefund>> GetPaymentRefundList(long paymentId, ApiConfig apiConfig);
		ServiceResult<PaymentRefund> GetPaymentRefund(long refundId, long paymentId, ApiConfig apiConfig);
		/// <summary>
		/// pageSize and page are nullable, so callers may omit paging.
		/// </summary>
		ServiceResult<List<Device>> GetDeviceList(string storeId, string posId, int? pageSize, int? page, ApiConfig apiConfig);
		ServiceResult<Device> ChangeDeviceOperationgMode(string deviceId, DeviceOperatingMode newMode, ApiConfig apiConfig);
	}
}
