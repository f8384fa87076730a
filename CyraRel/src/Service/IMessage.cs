/*
 * Declares the WCF service contract that the desktop service exposes over HTTP. It is grouped into
 * common operations, local server setup, TEF steps, desktop sync and login, bar tab and
 * consumption handling, and a scale reading. Nearly every operation uses WebInvoke with Method
 * "*", so the web binding accepts any HTTP verb for it. ScaleReadWeight, the last member, wraps
 * its result in the generic BasePeripheralResponse, the only operation here that does so.
 */
using System.ServiceModel;
using CyraRel.Models;
using RalsaZo.Library.TEF.Models;
using System.ServiceModel.Web;
using RalsaZo.Library.Peripherals.Models.Responses;
using System.IO;

namespace CyraRel.Service
{
    /// <summary>
    /// ServiceContract marks the interface for WCF; a member is exposed only when it also carries
    /// OperationContract, as each one here does.
    /// </summary>
    [ServiceContract]
    public interface IMessage
    {
        #region Common
        [OperationContract]
        [WebInvoke(Method = "*")]
        TestResponse Test();

        [OperationContract]
        [WebInvoke(Method = "*")]
        BaseResponse TestPost(TestRequest request);

        /// <summary>
        /// The only operation pinned to GET with explicit JSON request and response formats and a
        /// Bare body style; the others rely on the endpoint's defaults.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        BaseResponse TestError400();

        [OperationContract]
        [WebInvoke(Method = "*")]
        BaseResponse Ping(BaseRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        ClientInfoResponse ClientInfo(BaseRequest request);

        /// <summary>
        /// Send, Cancel, SkipNumber, GenerateContingencyNfce, Correction and Inquire share their
        /// names with RequestTypeEnum members 1 to 6.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*")]
        SendResponse Send(SendRequest request);
        
        [OperationContract]
        [WebInvoke(Method = "*")]
        GenerateContingencyNfceResponse GenerateContingencyNfce(GenerateContingencyNfceRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        GenerateContingencyNfceCancelResponse GenerateContingencyNfceCancel(GenerateContingencyNfceCancelRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        ShowConfigResponse ShowConfig(ShowConfigRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        CancelResponse Cancel(CancelRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        SkipNumberResponse SkipNumber(SkipNumberRequest request);

        /// <summary>
        /// Correction and Inquire use only the base request and response types, while Send and
        /// Cancel have dedicated classes.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*")]
        BaseResponse Correction(BaseRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        BaseResponse Inquire(BaseRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        SendSatResponse SendSat(SendSatRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        BaseResponse CancelSat(CancelSatRequest request);
        
        /// <summary>
        /// CheckSatStatus has no parameter, so nothing is bound from the request body, and with
        /// Method "*" it answers any verb.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*")]
        SatStatusResponse CheckSatStatus();

        [OperationContract]
        [WebInvoke(Method = "*")]
        SendSatResponse CheckCouponSentSat(CheckCouponSentSatRequest request);
        #endregion

        #region LocalServer

        [OperationContract]
        [WebInvoke(Method = "*")]
        ConfigureLocalServerResponse ConfigureLocalServer(ConfigureLocalServerRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        RemoveLocalServerResponse RemoveLocalServer(RemoveLocalServerRequest request);
        #endregion

        #region TEF

        /// <summary>
        /// TEFSetConfig is the only TEF operation taking TEFConfig; the other six take TEFRequest,
        /// and all seven return TEFResponse.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*")]
        TEFResponse TEFSetConfig(TEFConfig requestData);

        [OperationContract]
        [WebInvoke(Method = "*")]
        TEFResponse TEFStartTransaction(TEFRequest requestData);

        [OperationContract]
        [WebInvoke(Method = "*")]
        TEFResponse TEFContinueTransaction(TEFRequest requestData);

        [OperationContract]
        [WebInvoke(Method = "*")]
        TEFResponse TEFConfirmTransaction(TEFRequest requestData);

        [OperationContract]
        [WebInvoke(Method = "*")]
        TEFResponse TEFCancelTransaction(TEFRequest requestData);

        [OperationContract]
        [WebInvoke(Method = "*")]
        TEFResponse TEFGetPendentTransactions(TEFRequest requestData);

        [OperationContract]
        [WebInvoke(Method = "*")]
        TEFResponse TEFGetManagementMenu(TEFRequest requestData);
        #endregion

        #region General

        /// <summary>
        /// SyncDesktop and LogIn use the same request and response types as Sync.ExecuteSync and
        /// Security.LogIn.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*")]
        SyncDesktopResponse SyncDesktop(SyncDesktopRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        LogInResponse LogIn(LogInRequest request);

        #endregion

        #region Comandas

        [OperationContract]
        [WebInvoke(Method = "*")]
        GetBarTabDataResponse GetBarTabData(GetBarTabDataRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        GetBarTabResponse GetBarTab(GetBarTabRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        CheckBarTabNumberAndAttendantUserNumberResponse CheckBarTabNumberAndAttendantUserNumber(CheckBarTabNumberAndAttendantUserNumberRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        CheckAttendantShortPasswordResponse CheckAttendantShortPassword(CheckAttendantShortPasswordRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        GetConsumptionResponse GetConsumption(GetConsumptionRequest request);

        /// <summary>
        /// Returns the same GetConsumptionResponse as GetConsumption; only the lookup request type
        /// differs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*")]
        GetConsumptionResponse GetConsumptionByOperationID(GetConsumptionByOperationIDRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        ListBarTabResponse ListBarTab(ListBarTabRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        SendConsumptionResponse SendConsumption(SendConsumptionRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        TransferConsumptionItemsResponse TransferConsumptionItems(TransferConsumptionItemsRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        TransferConsumptionResponse TransferConsumption(TransferConsumptionRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        CancelConsumptionResponse CancelConsumption(CancelConsumptionRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        RequestConsumptionBillResponse RequestConsumptionBill(RequestConsumptionBillRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        ReopenConsumptionBillResponse ReopenConsumptionBill(ReopenConsumptionBillRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        SetConsumptionStatusInPaymentResponse SetConsumptionStatusInPayment(SetConsumptionStatusInPaymentRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        ClearConsumptionStatusInPaymentResponse ClearConsumptionStatusInPayment(ClearConsumptionStatusInPaymentRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        ChangeConsumptionBillDatesResponse ChangeConsumptionBillDates(ChangeConsumptionBillDatesRequest request);

        [OperationContract]
        [WebInvoke(Method = "*")]
        CloseConsumptionResponse CloseConsumption(CloseConsumptionRequest request);

        /// <summary>
        /// GetCertificateInfo has no dedicated request or response class and uses the base types.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*")]
        BaseResponse GetCertificateInfo(BaseRequest request);

        /// <summary>
        /// The three payment operations take no typed parameter and return Stream. Under the web
        /// programming model the body is therefore written as raw bytes without JSON or XML
        /// wrapping, and no input is deserialized for them.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*")]
        Stream PaymentRequest();

        [OperationContract]
        [WebInvoke(Method = "*")]
        Stream PaymentCancelRequest();
        
        [OperationContract]
        [WebInvoke(Method = "*")]
        Stream PaymentReturnRequest();

        [OperationContract]
        [WebInvoke(Method = "*")]
        PrintItemTickectsResponse PrintItemTickects(PrintItemTickectsRequest request);
        
        [OperationContract]
        [WebInvoke(Method = "*")]
        PrintDeliveryConsumptionKitchenChangesResponse PrintDeliveryConsumptionKitchenChanges(PrintDeliveryConsumptionKitchenChangesRequest request);

        #endregion

        #region Peripheral
        //Balança
        [OperationContract]
        [WebInvoke(Method = "*")]
        BasePeripheralResponse<ScaleReadWeightResponse> ScaleReadWeight();
        #endregion
    }
}
