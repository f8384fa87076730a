/*
 * Exposes the desktop client's operations as WCF HTTP endpoints: connectivity probes, fiscal
 * emission and cancellation screens, SAT coupon emission and cancellation, TEF card transactions,
 * bar-tab and consumption operations, printing and scale reading. Almost every operation first
 * answers an HTTP OPTIONS preflight with a canned response, then logs the request and copies
 * installation data from it into UtilsConfiguration through StoreRequestInstallationInfo.
 * Screen-driven operations scan Application.OpenForms so a second call only refocuses a dialog
 * already open, then block on a modal form whose DialogResult picks between the form's response
 * and a canceled response. Bar-tab operations validate the base request, build a DatabaseConfig
 * from it and copy the business result's status code onto the HTTP response. Exceptions are logged
 * and turned into a failed response body instead of escaping to WCF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using System.IO;
using RalsaZo.Utils;
using RalsaZo.Library.TEF;
using RalsaZo.Library.TEF.Models;
using RalsaZo.Models.Sync;
using RalsaZo.Library.SAT;
using CyraRel.Models;
using CyraRel.Utils;
using RalsaZo.Business.Sync;
using RalsaZo.Models.Pos;
using System.Threading.Tasks;
using RalsaZo.Models.Fiscal;
using RalsaZo.Business.Fiscal;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.ZenvoVo;
using RalsaZo.Models.Configuration;
using RalsaZo.InvoiceIssuer.Business;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.Library.Peripherals.Scales;
using RalsaZo.Library.Peripherals.Models.Responses;
using RalsaZo.Library.Security;
using RalsaZo.Library;
using System.Web;
using System.Net;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using Newtonsoft.Json;

namespace CyraRel.Service
{
    /// <summary>
    /// Service implementation behind IMessage. Its public methods share one shape: a try block that
    /// short-circuits preflight requests, does the work, and a catch that logs through
    /// Log.WriteError and returns a response with success false and the exception message. The
    /// class holds no per-request state besides the configuration field, so the shared state lives
    /// in UtilsConfiguration, Session and the open forms.
    /// </summary>
    public class Message : IMessage
    {
        /// <summary>
        /// Read once when the instance is built and used for the application title and the
        /// base-parameter validation message in several responses; CancelSat and CheckSatStatus
        /// fetch their own copy through the same call instead of using this field.
        /// </summary>
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        /// <summary>
        /// Retorna informações simples de teste
        /// No webconfig/appconfig está habilitado o crossdomain-policy
        /// na rota /crossdomain.xml (default), permitindo testes externos
        /// APOS CRIAÇÃO DO INSTALL AGENT, ESSE MÉTODO NÃO DEVE SER MAIS UTILIZADO. SEMPRE DEVE RETORNAR 200 OK, POIS ISSO INDICA QUE ESTÁ ONLINE E NÃO ESTÁ SENDO USADO
        /// PARA INDICAR A EXISTÊNCIA DO CLIENTE LOCAL. NÃO PODE EXISTIR PROBLEMA PARA REMOVER MENSAGENS EXISTENTES, POIS O WINFORM CLIENT AINDA AS IMPLEMENTA.
        /// TODA REQUEST DEVE SER ENCAMINHADA PARA O MÉTODO Ping
        /// APOS FINAL DE INSTALAÇÃO/TESTES E IMPLANTAÇÃO COMPLETA, ESSE SERVIÇO DEVE SER REMOVIDO.
        /// </summary>
        /// <returns>TestResponse Object</returns> 
        public TestResponse Test()
        {
            try
            {
                // A preflight returns at once, so it never writes to the log and never gets the
                // CurrenDate field.
                if (IsCORSRequest()) return new TestResponse { success = true, message = "CORS" };

                // CurrenDate is filled only on this path; the CORS and error responses leave it at
                // its default.
                return new TestResponse { success = true, message = "OK!", CurrenDate = DateTime.Now };
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed response with the exception text, so callers
                // always get a body rather than a WCF fault.
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new TestResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Echo endpoint: logs the serialized request and returns its message inside a fixed text,
        /// which lets a caller check that a POST body reaches the service.
        /// </summary>
        public BaseResponse TestPost(TestRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new BaseResponse { success = true, message = "CORS" };

                // Json.NET serializes a null request as the text null, so logging is done before
                // any null handling.
                Log.WriteInformation("WCF TestPost()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                // A null request still succeeds; the echoed part is then empty, for example the
                // reply reads "OK! Mensagem recebida: " with nothing after it.
                return new BaseResponse { success = true, message = String.Format("OK! Mensagem recebida: {0}", (request != null ? request.message : "")) };
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new BaseResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// CASO QUEIRA CRIAR UM ENDPOINT REST, COM RETORNO 400 INDICANDO ERRO DE VALIDAÇÃO DE PARAMETROS
        /// GERALMENTE ESSE ENDPOINT NÃO DEVE SER CRIADO, UTILIZAR APENAS O "Ping" E DEIXAR O RESPONSE SEMPRE COMO OK200 COM SUCCESS TRUE OU FALSE (ESSE ÚLTIMO QUANDO HOUVER ALGUM PROBLEMA COM OS PARAMETROS)
        /// </summary>
        public BaseResponse TestError400()
        {
            try
            {
                if (IsCORSRequest()) return new BaseResponse { success = true, message = "CORS" };

                // The status code is set on the outgoing HTTP response while the body still
                // carries success false, so the client sees both a 400 and the message.
                SetHttpStatus(HttpStatusCode.BadRequest);
                return new BaseResponse { success = false, message = "Formato inválido" };
            }
            catch (Exception ex)
            {
                // The error path sets 500 before logging; if the exception came from SetHttpStatus
                // itself this call throws again out of the catch.
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new BaseResponse { success = false, message = ex.Message };
            }
        }
        
        /// <summary>
        /// Liveness check that also refreshes installation data from the request before answering
        /// Pong.
        /// </summary>
        public BaseResponse Ping(BaseRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new BaseResponse { success = true, message = "CORS" };

                Log.WriteInformation("WCF Ping()", System.Reflection.MethodBase.GetCurrentMethod(), null);

                // A null request is accepted here because StoreRequestInstallationInfo returns
                // early on null.
                StoreRequestInstallationInfo(request);
                return new BaseResponse { success = true, message = "Pong" };
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new BaseResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Reports version, machine, network and local-server state so the web client can show what
        /// is installed.
        /// </summary>
        public ClientInfoResponse ClientInfo(BaseRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new ClientInfoResponse { success = true, message = "CORS" };

                Log.WriteInformation("WCF ClientInfo()", System.Reflection.MethodBase.GetCurrentMethod(), null);

                StoreRequestInstallationInfo(request);

                // The main form owns the local server, so its situation is read from there; if
                // GetMainFormInstance returns null this line throws and the catch returns a failed
                // response.
                var localServerSituation = UtilsDesktop.GetMainFormInstance().GetLocalServerSituation();

                // The date is formatted as year-month-day with a 24-hour clock and milliseconds;
                // localServerRunning is true only when the status equals Running, any other status
                // gives false while localServerMessage still carries the form's text.
                return new ClientInfoResponse
                {
                    success = true,
                    message = "OK",
                    version = UtilsDesktop.GetAppVersion(false),
                    date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    operationSystem = System.Environment.OSVersion.VersionString,
                    is64Bit = System.Environment.Is64BitOperatingSystem,
                    drivers = System.Environment.GetLogicalDrives(),
                    machineName = System.Environment.MachineName,
                    ipList = RalsaZo.Library.Net.Util.GetIPAddressList(true, true, true),
                    localServerEnabled = UtilsDesktop.LocalServerEnabled,
                    localServerIp = UtilsConfiguration.LocalServerIp,
                    localServerPort = UtilsConfiguration.LocalServerPort,
                    localServerRunning = localServerSituation.Status == LocalServerStatus.Running,
                    localServerMessage = localServerSituation.Message,
                };
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new ClientInfoResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Envia os dados da venda/cupom para o SAT, em seguida no webservice do SEFAZ - CFe-SAT
        /// </summary>
        /// <param name="request">Dados do cupom/venda</param>
        public SendResponse Send(SendRequest request)
        {
            try
            {
                // A preflight is answered before any form is touched, so it cannot open or focus a
                // dialog.
                if (IsCORSRequest()) return new SendResponse(new BaseResponse { success = false, message = "CORS" });

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                // Only the first matching form in OpenForms order decides the outcome; if a
                // NeedUpdateForm comes before a SendForm in that list, the caller is told to
                // update instead of being told the call is a duplicate.
                foreach (Form form in Application.OpenForms)
                {
                    // Verifica se já existe uma comunicação de envio de SAT aberta
                    if (form is SendForm)
                    {
                        // Bringing the open dialog forward and returning at once keeps a second
                        // request, for example a retry after the user pressed cancel in the web
                        // client, from starting a second emission.
                        form.Focus();
                        return new SendResponse(GetResponseDuplicateCall());
                    }

                    // While the update form is open every screen-driven operation is refused with
                    // the need-update message.
                    if (form is NeedUpdateForm)
                    {
                        // A minimized update form is restored first, since focusing a minimized
                        // window would leave it hidden from the user.
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return new SendResponse(GetResponseActionNeedUpdate());
                    }
                }

                #endregion

                // The full request is logged before the null check, so a null request is recorded
                // as null.
                Log.WriteInformation("WCF Send()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                // Installation data is stored even when the request is later rejected, as the
                // helper tolerates null and does its own checks per field.
                StoreRequestInstallationInfo(request);

                // Only now is a null request rejected with the parameter-error message.
                if (request == null)
                    return new SendResponse(GetResponseParamNull());

                // The initial value is discarded because an out argument must be assigned by
                // ShowDialog before it returns.
                SendResponse response = new SendResponse(new BaseResponse());
                // The call blocks this WCF request until the modal form closes; an OK result
                // returns whatever the form put into response, and any other result, such as
                // Cancel or the form being closed, is reported as a canceled operation.
                if (SendForm.ShowDialog(null, request, out response) == DialogResult.OK)
                    return response;
                else
                    return new SendResponse(GetResponseActionCanceled());
            }
            catch (Exception ex)
            {
                // Wraps the exception text in a BaseResponse so the SendResponse keeps the same
                // failed shape as the other exits.
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new SendResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Cancelamento de venda
        /// </summary>
        public CancelResponse Cancel(CancelRequest request)
        {
            try
            {
                // Same guard sequence as Send: preflight, duplicate-form check, log, store
                // installation data, null check, then the modal dialog.
                if (IsCORSRequest()) return new CancelResponse(new BaseResponse { success = true, message = "CORS" });

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                // A CancelForm already open makes this call return the duplicate-call response
                // after focusing that form.
                foreach (Form form in Application.OpenForms)
                {
                    // Verifica se já existe uma comunicação de cancelamento de cupom SAT aberta
                    if (form is CancelForm)
                    {
                        form.Focus();
                        return new CancelResponse(GetResponseDuplicateCall());
                    }

                    if (form is NeedUpdateForm)
                    {
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return new CancelResponse(GetResponseActionNeedUpdate());
                    }
                }

                #endregion

                Log.WriteInformation("WCF Cancel()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return new CancelResponse(GetResponseParamNull());

                // The null is replaced by CancelForm.ShowDialog, which must assign the out
                // argument before returning.
                CancelResponse response = null;
                // OK returns the form's own response; every other dialog result becomes the
                // canceled response.
                if (CancelForm.ShowDialog(null, request, out response) == DialogResult.OK)
                    return response;
                else
                    return new CancelResponse(GetResponseActionCanceled());
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new CancelResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Follows the Send pattern but hands the request to SkipNumberForm and wraps the shared
        /// helper responses in SkipNumberResponse.
        /// </summary>
        public SkipNumberResponse SkipNumber(SkipNumberRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new SkipNumberResponse(new BaseResponse { success = true, message = "CORS" });

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                foreach (Form form in Application.OpenForms)
                {
                    if (form is CancelForm)
                    {
                        form.Focus();
                        return new SkipNumberResponse(GetResponseDuplicateCall());
                    }

                    if (form is NeedUpdateForm)
                    {
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return new SkipNumberResponse(GetResponseActionNeedUpdate());
                    }
                }

                #endregion

                Log.WriteInformation("WCF SkipNumber()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return new SkipNumberResponse(GetResponseParamNull());

                SkipNumberResponse response = null;
                // The modal form decides the result; a dialog result other than OK is turned into
                // the canceled response.
                if (SkipNumberForm.ShowDialog(null, request, out response) == DialogResult.OK)
                    return response;
                else
                    return new SkipNumberResponse(GetResponseActionCanceled());
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new SkipNumberResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Opens NFeForm with the raw BaseRequest and returns its response when the dialog ends
        /// with OK; the helper responses are returned without a wrapper type.
        /// </summary>
        public BaseResponse Correction(BaseRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new BaseResponse(true, "CORS");

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                foreach (Form form in Application.OpenForms)
                {
                    if (form is CancelForm)
                    {
                        form.Focus();
                        return GetResponseDuplicateCall();
                    }

                    if (form is NeedUpdateForm)
                    {
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return GetResponseActionNeedUpdate();
                    }
                }

                #endregion

                Log.WriteInformation("WCF Correction()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return GetResponseParamNull();

                BaseResponse response = null;
                // The form gets the request as passed in, so everything the form needs must be
                // inside the BaseRequest fields.
                if (NFeForm.ShowDialog(null, request, out response) == DialogResult.OK)
                    return response;
                else
                    return GetResponseActionCanceled();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new BaseResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Uses the same NFeForm dialog as Correction with the same request type, so the form
        /// itself must tell the two operations apart from the request data.
        /// </summary>
        public BaseResponse Inquire(BaseRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new BaseResponse(true, "CORS");

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                foreach (Form form in Application.OpenForms)
                {
                    if (form is CancelForm)
                    {
                        form.Focus();
                        return GetResponseDuplicateCall();
                    }

                    if (form is NeedUpdateForm)
                    {
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return GetResponseActionNeedUpdate();
                    }
                }

                #endregion

                Log.WriteInformation("WCF Inquire()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return GetResponseParamNull();

                BaseResponse response = null;
                // OK returns the form's response; any other result, including closing the window,
                // gives the canceled response.
                if (NFeForm.ShowDialog(null, request, out response) == DialogResult.OK)
                    return response;
                else
                    return GetResponseActionCanceled();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new BaseResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Opens the contingency NFC-e form for the request and returns the response it produces;
        /// an already open GenerateContingencyNfceForm makes the call return the duplicate-call
        /// response.
        /// </summary>
        public GenerateContingencyNfceResponse GenerateContingencyNfce(GenerateContingencyNfceRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new GenerateContingencyNfceResponse(new BaseResponse { success = true, message = "CORS" });

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                foreach (Form form in Application.OpenForms)
                {
                    if (form is GenerateContingencyNfceForm)
                    {
                        form.Focus();
                        return new GenerateContingencyNfceResponse(GetResponseDuplicateCall());
                    }

                    if (form is NeedUpdateForm)
                    {
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return new GenerateContingencyNfceResponse(GetResponseActionNeedUpdate());
                    }
                }

                #endregion

                Log.WriteInformation("WCF GenerateContingencyNfce()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return new GenerateContingencyNfceResponse(GetResponseParamNull());

                GenerateContingencyNfceResponse response = null;
                // The call blocks until the form closes; only DialogResult.OK passes the form's
                // response through.
                if (GenerateContingencyNfceForm.ShowDialog(null, request, out response) == DialogResult.OK)
                    return response;
                else
                    return new GenerateContingencyNfceResponse(GetResponseActionCanceled());
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new GenerateContingencyNfceResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Builds the contingency cancellation XML for an NFC-e without any dialog and returns it
        /// URL-encoded together with the updated invoice as JSON.
        /// </summary>
        public GenerateContingencyNfceCancelResponse GenerateContingencyNfceCancel(GenerateContingencyNfceCancelRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new GenerateContingencyNfceCancelResponse(new BaseResponse { success = true, message = "CORS" });

                // There is no open-form check here, so concurrent calls each run the whole
                // cancellation build.
                Log.WriteInformation(
                    "WCF GenerateContingencyNfceCancel()",
                    System.Reflection.MethodBase.GetCurrentMethod(),
                    $"Request: {Newtonsoft.Json.JsonConvert.SerializeObject(request)}");

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return new GenerateContingencyNfceCancelResponse(GetResponseParamNull());

                // Starts as an empty response; success and message are filled only once the XML is
                // built, and any exception before that is turned into a fresh failed response by
                // the catch.
                var response = new GenerateContingencyNfceCancelResponse();

                // RequestString must hold an invoice JSON whose dates use the day-first dd/MM/yyyy
                // HH:mm:ss pattern; a date in another layout makes deserialization throw and the
                // catch returns the parse error text.
                var parsedRequest = new RequestInvoice
                {
                    invoice = Newtonsoft.Json.JsonConvert.DeserializeObject<RalsaZo.InvoiceIssuer.Models.Fiscal.Invoice>(request.RequestString, new Newtonsoft.Json.JsonConverter[]
                    {
                        new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeFormat = "dd/MM/yyyy HH:mm:ss" }
                    })
                };

                // The SOAP client, provider service and business object are built per call and
                // share the invoice-issuer logger obtained with argument 0.
                var soapClient = new RalsaZo.InvoiceIssuer.Business.SoapClient(Log.GetLoggerInvoiceIssuer(0));
                var providerService = new RalsaZo.InvoiceIssuer.Business.ProviderService(soapClient);
                var invoiceIssuerBusiness = new RalsaZo.InvoiceIssuer.Business.InvoiceIssuerBusiness(providerService, Log.GetLoggerInvoiceIssuer(0), null);

                // Task.Run moves the async call off the WCF thread and GetAwaiter().GetResult()
                // blocks until it ends, rethrowing the original exception instead of an
                // AggregateException.
                var generateCancelXmlForContingency = System.Threading.Tasks.Task.Run(async () => await invoiceIssuerBusiness.GenerateContingencyCancelAsync(null, parsedRequest)).GetAwaiter().GetResult();

                // The chained assignment encodes once and stores the same encoded text both in the
                // response and back into the invoice, so InvoiceJson below also carries the
                // encoded form.
                generateCancelXmlForContingency.invoice.CancelXml = response.CancelXml = System.Web.HttpUtility.UrlEncode(generateCancelXmlForContingency.invoice.CancelXml);
                // Serialized after the encoding step, so the returned invoice JSON matches the XML
                // sent in CancelXml.
                response.InvoiceJson = Newtonsoft.Json.JsonConvert.SerializeObject(generateCancelXmlForContingency.invoice);

                response.success = true;
                // The message embeds number and series from the generated invoice, for example
                // number 42 in series 1 gives (número=42, série=1).
                response.message = $"NFCe cancelada em contingência no modo offline -- Invoice: (número={generateCancelXmlForContingency.invoice.InvoiceNumber}, série={generateCancelXmlForContingency.invoice.InvoiceSerie})";
                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new GenerateContingencyNfceCancelResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Opens the configuration form in Normal mode; the reply carries no configuration data,
        /// only whether the user confirmed the dialog.
        /// </summary>
        public ShowConfigResponse ShowConfig(ShowConfigRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new ShowConfigResponse(new BaseResponse { success = true, message = "CORS" });

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                foreach (Form form in Application.OpenForms)
                {
                    if (form is ConfigForm)
                    {
                        form.Focus();
                        return new ShowConfigResponse(GetResponseDuplicateCall());
                    }

                    if (form is NeedUpdateForm)
                    {
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return new ShowConfigResponse(GetResponseActionNeedUpdate());
                    }
                }

                #endregion

                Log.WriteInformation("WCF ShowConfig()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return new ShowConfigResponse(GetResponseParamNull());

                // The request content is not passed to the form, it only has to be non-null to get
                // this far.
                if (ConfigForm.ShowDialog(null, ConfigForm.Modes.Normal) == DialogResult.OK)
                {
                    return new ShowConfigResponse
                    {
                        success = true,
                        message = "OK"
                    };
                }
                else
                    return new ShowConfigResponse(GetResponseActionCanceled());
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new ShowConfigResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Opens the local-server configuration dialog and returns the response it fills when the
        /// user confirms.
        /// </summary>
        public ConfigureLocalServerResponse ConfigureLocalServer(ConfigureLocalServerRequest request)
        {
            try
            {
                if (IsCORSRequest()) return new ConfigureLocalServerResponse(new BaseResponse { success = true, message = "CORS" });

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                foreach (Form form in Application.OpenForms)
                {
                    if (form is SendForm)
                    {
                        form.Focus();
                        return new ConfigureLocalServerResponse(GetResponseDuplicateCall());
                    }

                    if (form is NeedUpdateForm)
                    {
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return new ConfigureLocalServerResponse(GetResponseActionNeedUpdate());
                    }
                }

                #endregion

                Log.WriteInformation("WCF ConfigureLocalServer()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return new ConfigureLocalServerResponse(GetResponseParamNull());

                ConfigureLocalServerResponse response = null;
                // The form receives the request and must assign response; a non-OK result gives
                // the canceled response.
                if (ConfigLocalServerServiceForm.ShowDialog(null, request, out response) == DialogResult.OK)
                    return response;
                else
                    return new ConfigureLocalServerResponse(GetResponseActionCanceled());
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new ConfigureLocalServerResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Turns off the local server through the main form without showing a dialog.
        /// </summary>
        public RemoveLocalServerResponse RemoveLocalServer(RemoveLocalServerRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new RemoveLocalServerResponse(new BaseResponse { success = true, message = "CORS" });

                Log.WriteInformation("WCF RemoveLocalServer()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                if (request == null)
                    return new RemoveLocalServerResponse(GetResponseParamNull());

                // The main form owns the local-server state, so the change goes through it; a null
                // instance throws and the catch reports the failure.
                MainForm mainForm = UtilsDesktop.GetMainFormInstance();
                // The true argument is passed through as is; the reply is OK once
                // DisableLocalServer returns without throwing.
                mainForm.DisableLocalServer(true);
                return new RemoveLocalServerResponse
                {
                    success = true,
                    message = "OK"
                };
            }
            catch (Exception ex)
            {
                Log.WriteError($"Erro no método RemoveLocalServer -- {ex.Message}", ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new RemoveLocalServerResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Hands the TEF configuration to the provider for its TefType and returns the provider's
        /// answer.
        /// </summary>
        public TEFResponse TEFSetConfig(TEFConfig tefConfig)
        {
            try
            {
                if (IsCORSRequest()) return new TEFResponse(true, "CORS");

                Log.WriteInformation("WCF ConfiguraTef()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(tefConfig)));

                // A null or empty pinpad port is normalized to an empty string, so the log line
                // below and the provider see "" instead of null.
                if (string.IsNullOrEmpty(tefConfig.PinpadPort))
                    tefConfig.PinpadPort = string.Empty;

                // Logs the key connection values in plain text, for example server address, store,
                // terminal and the normalized port.
                Log.WriteInformation("Configuracao Endereco IP: " + tefConfig.ServerAddress + ", Loja: " + tefConfig.Store + ", Terminal: " + tefConfig.Terminal + ", Porta Pinpad: " + tefConfig.PinpadPort);

                // TEFProvider.Instance picks the provider by TefType on each call, so configs for
                // different types go to different providers.
                return TEFProvider.Instance(tefConfig.TefType).SetConfig(tefConfig);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new TEFResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Starts a TEF card transaction through the provider chosen by the request's TefType and
        /// logs both request and response.
        /// </summary>
        public TEFResponse TEFStartTransaction(TEFRequest requestData)
        {
            try
            {
                if (IsCORSRequest()) return new TEFResponse { Success = true, Message = "CORS" };

                Log.WriteInformation("WCF TEFStartTransaction() - Request", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(requestData)));

                #region Inicia Processo de Venda

                // The current local time is passed as the transaction start moment, so the
                // provider sees the server clock, not a time sent by the client.
                TEFResponse response = TEFProvider.Instance(requestData.TefType).StartTransaction(requestData, DateTime.Now);

                #endregion

                Log.WriteInformation("WCF TEFStartTransaction() - Response", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Response: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(response)));

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new TEFResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Feeds the next user input into a running TEF transaction.
        /// </summary>
        public TEFResponse TEFContinueTransaction(TEFRequest requestData)
        {
            try
            {
                if (IsCORSRequest()) return new TEFResponse { Success = true, Message = "CORS" };

                Log.WriteInformation("WCF TEFContinueTransaction() - Request", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(requestData)));

                #region Continua Processo de Venda

                // Only requestData.Value is passed on, so the provider keeps the rest of the
                // transaction state from earlier calls; the other request fields serve here only
                // to pick the provider.
                TEFResponse response = TEFProvider.Instance(requestData.TefType).ContinueTransaction(requestData.Value);

                #endregion

                Log.WriteInformation("WCF TEFContinueTransaction() - Response", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Response: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(response)));

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new TEFResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Confirms a TEF transaction with the full request and the current time, logging request
        /// and response.
        /// </summary>
        public TEFResponse TEFConfirmTransaction(TEFRequest requestData)
        {
            try
            {
                if (IsCORSRequest()) return new TEFResponse(true, "CORS");

                Log.WriteInformation("WCF TEFConfirmTransaction() - Request", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(requestData)));

                #region Confirma Processo de Venda

                TEFResponse response = TEFProvider.Instance(requestData.TefType).ConfirmTransaction(requestData, DateTime.Now);

                #endregion

                Log.WriteInformation("WCF TEFConfirmTransaction() - Response", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Response: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(response)));

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new TEFResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Cancels a TEF transaction with the full request and the current time, logging request
        /// and response.
        /// </summary>
        public TEFResponse TEFCancelTransaction(TEFRequest requestData)
        {
            try
            {
                if (IsCORSRequest()) return new TEFResponse(true, "CORS");

                Log.WriteInformation("WCF TEFCancelTransaction() - Request", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(requestData)));

                #region Cancela Processo de Venda

                TEFResponse response = TEFProvider.Instance(requestData.TefType).CancelTransaction(requestData, DateTime.Now);

                #endregion

                Log.WriteInformation("WCF TEFCancelTransaction() - Response", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Response: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(response)));

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new TEFResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Asks the selected TEF provider for transactions still pending and returns its answer
        /// unchanged.
        /// </summary>
        public TEFResponse TEFGetPendentTransactions(TEFRequest requestData)
        {
            try
            {
                if (IsCORSRequest()) return new TEFResponse { Success = true, Message = "CORS" };

                Log.WriteInformation("WCF TEFGetPendentTransactions() - Request", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(requestData)));

                #region Obtem Transações Pendentes

                TEFResponse response = TEFProvider.Instance(requestData.TefType).GetPendentTransactions(requestData);

                #endregion

                Log.WriteInformation("WCF TEFGetPendentTransactions() - Response", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Response: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(response)));

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new TEFResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Asks the selected TEF provider for its management menu and returns its answer unchanged.
        /// </summary>
        public TEFResponse TEFGetManagementMenu(TEFRequest requestData)
        {
            try
            {
                if (IsCORSRequest()) return new TEFResponse { Success = true, Message = "CORS" };

                Log.WriteInformation("WCF TEFGetManagementMenu() - Request", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(requestData)));

                #region Obtem Menu Gerencial

                TEFResponse response = TEFProvider.Instance(requestData.TefType).GetManagementMenu(requestData);

                #endregion

                Log.WriteInformation("WCF TEFGetManagementMenu() - Response", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Response: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(response)));

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new TEFResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Emits a SAT coupon end to end: parses the inner request, builds the invoice from the
        /// sale and tax tables, generates and sends the SAT XML, builds the DANFE and caches the
        /// final response per operation ID. Each failed stage returns early with its own errors,
        /// and only a fully successful run is cached.
        /// </summary>
        [Obsolete("Dependência ZenvoVo")]
        public SendSatResponse SendSat(SendSatRequest tempRequest)
        {
            try
            {
                if (IsCORSRequest()) return new SendSatResponse(new BaseResponse { success = true, message = "CORS" });

                Log.WriteInformation("WCF SendSat()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(tempRequest)));

                // Installation data comes from the outer request; the real sale data is inside its
                // RequestString.
                StoreRequestInstallationInfo(tempRequest);

                // The outer object only transports a JSON copy of itself; a null tempRequest or a
                // malformed string throws here and ends in the catch.
                SendSatRequest request = JsonHelper.Deserialize<SendSatRequest>(tempRequest.RequestString);

                Operation operation = request.Operation;
                Pdv pdv = request.Pdv;

                // The emission is registered in Session with the PDV and operation IDs before the
                // invoice is built.
                Session.AddSatEmission(pdv.PdvID.ToString(), operation.ID);

                // The sale logger is keyed by the request's OmegaID, while the issuer components
                // share the logger obtained with argument 0.
                var loggerOmega = Log.GetLogger(request.OmegaID);
                var loggerInvoiceIssuer = Log.GetLoggerInvoiceIssuer(0);
                var invoiceIssuerSoapClient = new RalsaZo.InvoiceIssuer.Business.SoapClient(loggerInvoiceIssuer);
                var invoiceIssuerProviderService = new RalsaZo.InvoiceIssuer.Business.ProviderService(invoiceIssuerSoapClient);
                var invoiceIssuerBusiness = new RalsaZo.InvoiceIssuer.Business.InvoiceIssuerBusiness(invoiceIssuerProviderService, loggerInvoiceIssuer, null);

                // A fake InstallAttributes built from OmegaID with an empty second argument lets
                // the invoice and sync business classes run with no installation record.
                InstallAttributes installAttributes = InstallAttributes.CreateFake(request.OmegaID, "");

                InvoiceBusiness invoiceBusiness = new InvoiceBusiness(installAttributes, loggerOmega);
                SyncBusiness syncBusiness = new SyncBusiness(installAttributes, loggerOmega);

                // The sale operation is turned into a coupon that the invoice builder below takes
                // as an Order.
                Coupon order = syncBusiness.ConvertOperationToCoupon(operation, pdv);

                // The plain tax lists of the request are cast into the interfaces that
                // BuildInvoiceAutonomus expects.
                IList<ITaxCalcInvoice> listTaxCalc = invoiceBusiness.CastITaxCalculationInvoice(request.ListTaxCalc);
                IList<ITransactionNatureInvoice> listTransactionNature = invoiceBusiness.CastITransactionNatureInvoice(request.ListTransactionNature);
                List<ITransactionNatureTaxCfopInvoice> listTransactionNatureTaxCfop = invoiceBusiness.CastITransactionNatureTaxCfopInvoice(request.ListTransactionNatureTaxCFOP);
                List<ITransactionNatureTaxCfopItemInvoice> listTransactionNatureTaxCfopItem = invoiceBusiness.CastITransactionNatureTaxCfopItemInvoice(request.ListTransactionNatureTaxCFOPItem);
                IList<ITaxIBPTInvoice> listTaxIBPT = invoiceBusiness.CastITaxIBPTInvoice(request.ListTaxIBPT);

                IClientInvoice client = operation.Client;
                ICompanyInvoice company = request.Company;
                IAddressInvoice companyAddress = company.BillingAddressInvoice;
                int emissionCode = request.EmissionCode;
                bool isProduction = request.IsProduction;

                // The number passed is the stored offline NFC-e number plus one, for example 41
                // stored gives 42; the series is the stored offline series as text.
                RalsaZo.Models.Fiscal.Invoice invoice = invoiceBusiness.BuildInvoiceAutonomus(
                    InvoiceGenerationModeEnum.Immediate,
                    InvoiceModelEnum.NFCe,
                    InvoiceOriginEnum.SAT,
                    (Order)order,
                    UtilsConfiguration.NfceOfflineNumber + 1,
                    UtilsConfiguration.NfceOfflineSerie.ToString(),
                    client,
                    company,
                    listTaxCalc,
                    listTransactionNatureTaxCfop,
                    listTransactionNature,
                    listTransactionNatureTaxCfopItem,
                    listTaxIBPT,
                    emissionCode,
                    null,
                    request.AdditionalInformation);

                // The issue date is taken from the sale operation instead of the time of this
                // call.
                invoice.IssueDate = operation.Date;

                // These two checks run after the invoice is built, so missing SAT settings still
                // cost the build; the thrown message reaches the client through the catch.
                if (string.IsNullOrEmpty(UtilsConfiguration.SatSerialNumber))
                    throw new InvalidOperationException("O número de série do SAT não está configurado corretamente no Desktop. Faça a configuração e tente emitir novamente.");

                if (string.IsNullOrEmpty(UtilsConfiguration.SatActivationCode))
                    throw new InvalidOperationException("Código de ativação do SAT não está configurado corretamente no Desktop. Faça a configuração e tente emitir novamente.");

                // A response already cached for this operation ID is returned unchanged, so a
                // repeated call does not send a second coupon to the SAT.
                if (Session.ExistsSentSatCoupon(operation.ID))
                    return Session.GetSendSatResponse(operation.ID); // Retorna o mesmo response caso o envio do cupom tenha sido solicitado mais de uma vez. Evita o factorie retentar o envio e gerar multiplos cupons

                // The SAT driver is chosen from the stored activation code, brand and version;
                // null means no driver matches them.
                var sat = SatBase.Create(UtilsConfiguration.SatActivationCode, UtilsConfiguration.SatBrandEnum, UtilsConfiguration.SatVersion);
                if (sat == null)
                    throw new ArgumentOutOfRangeException("Não foi possível encontrar um emissor de SAT com base nas configurações salvas.");

                SendSatResponse response = new SendSatResponse();

                // Serializing and deserializing converts the fiscal invoice into the issuer
                // library's Invoice by matching property names; properties missing on either side
                // are dropped or left at their defaults.
                var invoiceIssuerInvoice = Newtonsoft.Json.JsonConvert.DeserializeObject<RalsaZo.InvoiceIssuer.Models.Fiscal.Invoice>(Newtonsoft.Json.JsonConvert.SerializeObject(invoice));
                // The tax calculation list is converted into the issuer's tax matrix the same way.
                List<RalsaZo.InvoiceIssuer.Models.Fiscal.TaxMatrix> taxMatrix = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RalsaZo.InvoiceIssuer.Models.Fiscal.TaxMatrix>>(Newtonsoft.Json.JsonConvert.SerializeObject(listTaxCalc));
                // A production flag of true selects Production; false selects Homologation.
                EnumEnvironment enumEnvironment = (isProduction) ? EnumEnvironment.Production : EnumEnvironment.Homologation;
                // Combines the invoice with the stored SAT settings, the identity values reported
                // by the driver, the company's CF-e signature and the PDV ID as the cashier
                // number.
                var invoiceIssuerGenerateXmlRequest = new RequestInvoice
                {
                    invoice = invoiceIssuerInvoice,
                    satBrand = UtilsConfiguration.SatBrand,
                    satSerialNumber = UtilsConfiguration.SatSerialNumber,
                    satActivationCode = UtilsConfiguration.SatActivationCode,
                    satIssuerCNPJ = sat.IssuerCNPJ,
                    satIssuerIE = sat.IssuerIE,
                    satSoftwareHouseCNPJ = sat.SoftwareHouseCNPJ,
                    satLayoutVersion = sat.LayoutVersion,
                    satSignature = company.CfeSignature,
                    satCashierNumber = pdv.PdvID,
                };
                invoiceIssuerGenerateXmlRequest.invoice.taxMatrix = taxMatrix;
                invoiceIssuerGenerateXmlRequest.invoice.Environment = enumEnvironment;

                // XML generation stops the flow on failure and joins all error messages with
                // commas, for example "a, b".
                var generateXml = invoiceIssuerBusiness.GenerateSatXml(invoiceIssuerGenerateXmlRequest);
                if (!generateXml.success)
                {
                    response.success = false;
                    response.message = string.Join(", ", generateXml.errors.Select(errorMessage => errorMessage.message));
                    return response;
                }

                // The generated XML is sent to the SAT device; the call returns with an error code
                // rather than throwing for device-side rejections.
                var sendResponse = sat.Send(generateXml.file.request.xml);
                // Only the exact code "06000" counts as success; any other value, including null,
                // returns the driver's error message.
                var success = sendResponse.ErrorCode == "06000";

                if (!success)
                {
                    response.success = false;
                    response.message = sendResponse.ErrorMessage;
                    return response;
                }

                // The coupon key returned by the SAT is stored as Danfe on both invoice objects.
                invoice.Danfe = invoiceIssuerInvoice.Danfe = sendResponse.InvoiceKey;
                invoiceIssuerInvoice.Protocol = sendResponse.SessionCode.ToString();
                // The six characters starting at offset 31 of the key become the invoice number;
                // if they read 000123 the number is 123, and a shorter or non-numeric key throws
                // into the catch.
                invoiceIssuerInvoice.InvoiceNumber = Convert.ToInt64(invoice.Danfe.Substring(31, 6));

                // This request wraps the same invoice object as the XML request, so every field
                // set through it below is also seen through invoiceIssuerGenerateXmlRequest.
                var invoiceIssuerGenerateDanfeRequest = new RequestInvoice
                {
                    invoice = invoiceIssuerInvoice,
                };
                invoiceIssuerGenerateDanfeRequest.invoice.taxMatrix = taxMatrix;
                invoiceIssuerGenerateDanfeRequest.invoice.Environment = enumEnvironment;
                invoiceIssuerGenerateDanfeRequest.invoice.Xml = sendResponse.Xml;
                invoiceIssuerGenerateDanfeRequest.invoice.QRCode = sendResponse.QRCode;
                invoiceIssuerGenerateDanfeRequest.invoice.InvoiceModel = RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal.EnumInvoiceModel.CFe;

                // Because both requests share one invoice, the DANFE built from the XML request
                // uses the CFe model, the SAT XML and the QR code set just above; the call blocks
                // until the async work ends.
                var generateDanfe = System.Threading.Tasks.Task.Run(async () => await invoiceIssuerBusiness.GenerateDanfeAsync(null, invoiceIssuerGenerateXmlRequest)).GetAwaiter().GetResult();
                // The model goes back to NFCe right after the DANFE is built, so the invoice JSON
                // returned below reports NFCe.
                invoiceIssuerGenerateDanfeRequest.invoice.InvoiceModel = RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal.EnumInvoiceModel.NFCe;
                if (!generateDanfe.success)
                {
                    response.success = false;
                    response.message = string.Join(", ", generateDanfe.errors.Select(errorMessage => errorMessage.message));
                    return response;
                }

                // Every earlier failure has already returned, so success is true here; InvoiceID
                // stays 0 because no stored invoice record exists for this emission.
                response.success = success;
                response.InvoiceID = 0;
                response.InvoiceModelID = (int)InvoiceModelEnum.NFCe;
                response.InvoiceSerie = invoiceIssuerInvoice.InvoiceSerie;
                response.InvoiceNumber = invoiceIssuerInvoice.InvoiceNumber.GetValueOrDefault();
                response.InvoiceJson = Newtonsoft.Json.JsonConvert.SerializeObject(invoiceIssuerInvoice);
                response.Html = generateDanfe.danfe;

                // Only a fully successful emission is cached, so a failed attempt can be retried
                // and will contact the SAT again.
                Session.UpdateSatEmission(operation.ID, response);

                return response;
            }
            catch (Exception ex)
            {
                // The raw RequestString is attached to the error log, or the text null when the
                // outer request is missing.
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), $"RequestString: {(tempRequest != null ? tempRequest.RequestString : "null")}");
                return new SendSatResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Cancels a SAT coupon: builds the cancellation XML, sends it to the SAT with the coupon
        /// key and returns the cancel XML, protocol and updated invoice JSON.
        /// </summary>
        public BaseResponse CancelSat(CancelSatRequest request)
        {
            try
            {
                // A null request reaches the next steps and throws there; the catch then logs the
                // serialized null and returns the failure.
                if (IsCORSRequest()) return new BaseResponse { success = true, message = "CORS" };

                var appConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

                // NfseNumber and InvoiceModel are overwritten before logging, so the log shows the
                // forced values rather than what the client sent.
                request.NfseNumber = 0;
                request.InvoiceModel = 2;

                // With UseRemoteDesktop the messages say "Servidor do" before the title, which
                // points the user to the server install instead of the local one.
                string installPlatform = (request.UseRemoteDesktop ? "Servidor do " : string.Empty) + appConfiguration.APPLICATION_TITLE;

                Log.WriteInformation("WCF CancelSat()", System.Reflection.MethodBase.GetCurrentMethod(), $"Request: {Newtonsoft.Json.JsonConvert.SerializeObject(request)}");

                StoreRequestInstallationInfo(request);

                // The stored serial number and activation code are checked and copied into the
                // request only when a SAT signature is sent; without one the request keeps its own
                // values.
                if (!string.IsNullOrEmpty(request.SatSignature))
                {
                    if (string.IsNullOrEmpty(UtilsConfiguration.SatSerialNumber))
                        return new BaseResponse(false, $"O número de série do SAT não está configurado corretamente. Faça a configuração no {installPlatform} e tente emitir novamente.");

                    request.SatSerialNumber = UtilsConfiguration.SatSerialNumber;

                    if (string.IsNullOrEmpty(UtilsConfiguration.SatActivationCode))
                        return new BaseResponse(false, $"Código de ativação do SAT não está configurado corretamente. Faça a configuração no {installPlatform} e tente emitir novamente.");

                    request.SatActivationCode = UtilsConfiguration.SatActivationCode;
                }

                var loggerInvoiceIssuer = Log.GetLoggerInvoiceIssuer(0);
                var invoiceIssuerSoapClient = new RalsaZo.InvoiceIssuer.Business.SoapClient(loggerInvoiceIssuer);
                var invoiceIssuerProviderService = new RalsaZo.InvoiceIssuer.Business.ProviderService(invoiceIssuerSoapClient);
                var invoiceIssuerBusiness = new RalsaZo.InvoiceIssuer.Business.InvoiceIssuerBusiness(invoiceIssuerProviderService, loggerInvoiceIssuer, null);
                // Starts as a failure with an empty message; later steps fill in the outcome.
                var cancelResponse = new CancelResponse(new BaseResponse(false, string.Empty));

                // The driver is built from the stored settings even when no signature was sent;
                // null ends the call with a failed response.
                var sat = RalsaZo.Library.SAT.SatBase.Create(UtilsConfiguration.SatActivationCode, UtilsConfiguration.SatBrandEnum, UtilsConfiguration.SatVersion);
                if (sat == null)
                    return new BaseResponse(false, $"Não foi possível encontrar um emissor de SAT com as configurações salvas.");

                var invoice = request.Invoice;

                // Converts the client's invoice into the issuer library's model by matching
                // property names through JSON.
                var invoiceIssuerInvoice = Newtonsoft.Json.JsonConvert.DeserializeObject<RalsaZo.InvoiceIssuer.Models.Fiscal.Invoice>(Newtonsoft.Json.JsonConvert.SerializeObject(invoice));

                // The cancellation request uses the stored serial and activation code, the
                // signature from the client and the identity values reported by the driver.
                var invoiceIssuerGenerateXmlCancelRequest = new RequestInvoice
                {
                    invoice = invoiceIssuerInvoice,
                    satActivationCode = UtilsConfiguration.SatActivationCode,
                    satSerialNumber = UtilsConfiguration.SatSerialNumber,
                    satSignature = request.SatSignature,
                    satIssuerCNPJ = sat.IssuerCNPJ,
                    satIssuerIE = sat.IssuerIE,
                    satSoftwareHouseCNPJ = sat.SoftwareHouseCNPJ,
                    satLayoutVersion = sat.LayoutVersion,
                };

                // On failure all generator errors are joined with commas and returned in the
                // cancel response.
                var generateCancelXml = invoiceIssuerBusiness.GenerateSatXmlCancel(invoiceIssuerGenerateXmlCancelRequest);
                if (!generateCancelXml.success)
                {
                    cancelResponse.success = false;
                    cancelResponse.message = string.Join(", ", generateCancelXml.errors.Select(errorMessage => errorMessage.message));
                    return cancelResponse;
                }

                // The coupon key is prefixed with CFe, so a key K is sent as CFeK; if the
                // generated XML chain has a null link, null is passed instead of throwing.
                var response = sat.Cancel("CFe" + invoiceIssuerInvoice.Danfe, generateCancelXml?.file?.request?.xml);
                // Only the exact code "07000" counts as success.
                var success = response.ErrorCode == "07000";

                if (!success)
                {
                    cancelResponse.success = false;
                    cancelResponse.message = cancelResponse.errorMessage = response.ErrorMessage;
                }

                // The cancel XML, the protocol XML and the session code are recorded on the
                // invoice whatever the outcome, so a failed cancel still returns the device's
                // reply in InvoiceJson.
                invoiceIssuerInvoice.CancelXml = generateCancelXml?.file?.request?.xml;
                invoiceIssuerInvoice.CancelProtocolXml = response.Xml;
                invoiceIssuerInvoice.CancelProtocol = response.SessionCode.ToString();

                // Message is always the driver's ErrorMessage, on success as well as on failure.
                cancelResponse.success = success;
                cancelResponse.message = response.ErrorMessage;
                cancelResponse.InvoiceJson = Newtonsoft.Json.JsonConvert.SerializeObject(invoiceIssuerInvoice);
                // Extra JSON object with three keys; for session code 123 it reads XmlCancel set
                // to the reply XML, Protocol "123" and TimeStamp as an empty string.
                cancelResponse.ZenvoVoCancelResponse = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "XmlCancel", response.Xml },
                    { "Protocol", response.SessionCode.ToString() },
                    { "TimeStamp", string.Empty },
                });

                return cancelResponse;
            }
            catch (Exception ex)
            {
                // The whole request is serialized into the error log for diagnosis.
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), $"RequestString: {Newtonsoft.Json.JsonConvert.SerializeObject(request)}");
                return new BaseResponse(false, ex.Message);
            }
        }

        /// <summary>
        /// Reads the status of the configured SAT; unlike most endpoints it has no preflight check
        /// and stores no installation data.
        /// </summary>
        public SatStatusResponse CheckSatStatus()
        {
            var response = new SatStatusResponse();
            var appConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

            try
            {
                // A null driver means the stored brand gave no match, and the message tells the
                // user to fix the configuration in the named application.
                var sat = SatBase.Create(UtilsConfiguration.SatActivationCode, UtilsConfiguration.SatBrandEnum, UtilsConfiguration.SatVersion);
                if (sat == null)
                {
                    Log.WriteError($"Não foi possível verificar status do SAT sem informar a marca.", null, System.Reflection.MethodBase.GetCurrentMethod());
                    return new SatStatusResponse { success = false, message = $"Não foi possível verificar status do SAT sem informar a marca. Verifique a configuração no {appConfiguration.APPLICATION_TITLE}.", errorMessage = $"Não foi possível verificar status do SAT sem informar a marca. Verifique a configuração no {appConfiguration.APPLICATION_TITLE}." };
                }

                // ConteudoRetorno holds the driver's raw status reply without parsing.
                response.ConteudoRetorno = sat.GetStatus();
                response.success = true;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                return new SatStatusResponse { success = false, message = ex.Message };
            }
            return response;
        }

        /// <summary>
        /// Returns the cached emission response for a coupon ID, letting a client check whether a
        /// SAT coupon was already issued before asking again.
        /// </summary>
        public SendSatResponse CheckCouponSentSat(CheckCouponSentSatRequest request)
        {
            try
            {
                // Looks up what SendSat cached with Session.UpdateSatEmission, so only fully
                // successful emissions are found.
                if (Session.ExistsSentSatCoupon(request.CouponID))
                {
                    return Session.GetSendSatResponse(request.CouponID); // Retorna o mesmo response caso o envio do cupom tenha sido solicitado mais de uma vez. Evita o factorie retentar o envio e gerar multiplos cupons
                }
                else
                {
                    // success true here means the lookup worked, not that a coupon exists; the
                    // client must read the message or the invoice fields to tell the cases apart.
                    SendSatResponse response = new SendSatResponse();
                    response.success = true;
                    response.message = "Não foi encontrado SAT para o cupom.";
                    return response;
                }
            }
            catch (Exception ex)
            {
                // A null request makes the lookup throw; the log then records the text null in
                // place of the coupon ID.
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), string.Format("Request: {0}", (request != null ? request.CouponID : "null")));
                return new SendSatResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Forwards a log callback to Log.WriteInformation with the caller's method and details.
        /// </summary>
        private void OnLog(System.Reflection.MethodBase method, string message, string details)
        {
            Log.WriteInformation(message, method, details);
        }

        /// <summary>
        /// elapsedTime is not written, and GetCurrentMethod names this handler rather than the code
        /// that raised the event.
        /// </summary>
        private void OnLogEvent(string message, string details, long elapsedTime)
        {
            Log.WriteInformation(message, System.Reflection.MethodBase.GetCurrentMethod(), details);
        }

        private void WebserviceComunicationProblemEvent(string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            var certDir = IO.GetFullPathFromRelative(System.Reflection.Assembly.GetExecutingAssembly(), "ResourcesZenvoVo\\CertificatesCA", false);
        }

        /// <summary>
        /// Runs a desktop sync against the database described by the request.
        /// </summary>
        public SyncDesktopResponse SyncDesktop(SyncDesktopRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new SyncDesktopResponse { success = true, message = "CORS" };

                Log.WriteInformation("WCF SyncDesktop()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                // A failed base validation puts BadRequest only into the response body; the HTTP
                // status itself is not changed here.
                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new SyncDesktopResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                // The database connection settings come from the request, so each call may target
                // a different database.
                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                // The Sync business result is returned as is, including its own success flag and
                // message.
                SyncDesktopResponse response = new CyraRel.BusinessDesktop.Sync(databaseConfig).ExecuteSync(request);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                return new SyncDesktopResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Authenticates through the Security business class and mirrors its status code onto the
        /// HTTP response.
        /// </summary>
        public LogInResponse LogIn(LogInRequest request)
        {
            try
            {
                // A preflight gets message OK instead of CORS.
                if (IsCORSRequest())
                    return new LogInResponse { success = true, message = "OK" };

                // A failed validation returns BadRequest in the body without setting the HTTP
                // status.
                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new LogInResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                LogInResponse response = new CyraRel.BusinessDesktop.Security(databaseConfig).LogIn(request);
                // The business class chooses the status, for example an unauthorized result
                // becomes the HTTP status the client receives.
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                // Unexpected errors become HTTP 500 with the exception text in the body.
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new LogInResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Bar-tab read endpoint. Like the following bar-tab operations it validates the base
        /// request, stores installation data, builds a DatabaseConfig from the request, calls one
        /// BarTab method and copies that result's HttpStatusCode onto the response.
        /// </summary>
        public GetBarTabDataResponse GetBarTabData(GetBarTabDataRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new GetBarTabDataResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new GetBarTabDataResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                // A new BarTab is built per call on the request's database, so no state is kept
                // between calls.
                GetBarTabDataResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).GetBarTabData(request);
                // The business result decides the HTTP status; the body is returned unchanged.
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                // An exception from validation, config building or the business call ends here
                // with status 500.
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new GetBarTabDataResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Loads one bar tab through BarTab.GetBarTab with the shared validate, store, configure
        /// and status-copy sequence.
        /// </summary>
        public GetBarTabResponse GetBarTab(GetBarTabRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new GetBarTabResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new GetBarTabResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                GetBarTabResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).GetBarTab(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new GetBarTabResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Checks an attendant's short password through BarTab; the business result's status
        /// becomes the HTTP status.
        /// </summary>
        public CheckAttendantShortPasswordResponse CheckAttendantShortPassword(CheckAttendantShortPasswordRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new CheckAttendantShortPasswordResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new CheckAttendantShortPasswordResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                CheckAttendantShortPasswordResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).CheckAttendantShortPassword(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new CheckAttendantShortPasswordResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Checks a bar-tab number together with an attendant user number through BarTab.
        /// </summary>
        public CheckBarTabNumberAndAttendantUserNumberResponse CheckBarTabNumberAndAttendantUserNumber(CheckBarTabNumberAndAttendantUserNumberRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new CheckBarTabNumberAndAttendantUserNumberResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new CheckBarTabNumberAndAttendantUserNumberResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                CheckBarTabNumberAndAttendantUserNumberResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).CheckBarTabNumberAndAttendantUserNumber(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new CheckBarTabNumberAndAttendantUserNumberResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Loads the consumption for the request through BarTab.GetConsumption.
        /// </summary>
        public GetConsumptionResponse GetConsumption(GetConsumptionRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new GetConsumptionResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new GetConsumptionResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                GetConsumptionResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).GetConsumption(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new GetConsumptionResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Loads a consumption by operation ID and returns it in the same response type as
        /// GetConsumption.
        /// </summary>
        public GetConsumptionResponse GetConsumptionByOperationID(GetConsumptionByOperationIDRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new GetConsumptionResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new GetConsumptionResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                GetConsumptionResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).GetConsumptionByOperationID(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new GetConsumptionResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Lists bar tabs through BarTab.ListBarTab with the shared request handling.
        /// </summary>
        public ListBarTabResponse ListBarTab(ListBarTabRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new ListBarTabResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new ListBarTabResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                ListBarTabResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).ListBarTab(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new ListBarTabResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Records consumption items through BarTab.SendConsumption; a preflight gets success false
        /// with message CORS.
        /// </summary>
        public SendConsumptionResponse SendConsumption(SendConsumptionRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new SendConsumptionResponse { success = false, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new SendConsumptionResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                SendConsumptionResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).SendConsumption(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new SendConsumptionResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Moves consumption items between tabs through BarTab; a preflight gets success false.
        /// </summary>
        public TransferConsumptionItemsResponse TransferConsumptionItems(TransferConsumptionItemsRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new TransferConsumptionItemsResponse { success = false, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new TransferConsumptionItemsResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                TransferConsumptionItemsResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).TransferConsumptionItems(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new TransferConsumptionItemsResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Transfers a whole consumption through BarTab; a preflight gets success false.
        /// </summary>
        public TransferConsumptionResponse TransferConsumption(TransferConsumptionRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new TransferConsumptionResponse { success = false, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new TransferConsumptionResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                TransferConsumptionResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).TransferConsumption(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new TransferConsumptionResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Cancels a consumption through BarTab and mirrors the business status onto HTTP.
        /// </summary>
        public CancelConsumptionResponse CancelConsumption(CancelConsumptionRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new CancelConsumptionResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new CancelConsumptionResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                CancelConsumptionResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).CancelConsumption(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new CancelConsumptionResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Requests the bill for a consumption through BarTab.
        /// </summary>
        public RequestConsumptionBillResponse RequestConsumptionBill(RequestConsumptionBillRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new RequestConsumptionBillResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new RequestConsumptionBillResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                RequestConsumptionBillResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).RequestConsumptionBill(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new RequestConsumptionBillResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Reopens a consumption bill through BarTab.
        /// </summary>
        public ReopenConsumptionBillResponse ReopenConsumptionBill(ReopenConsumptionBillRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new ReopenConsumptionBillResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new ReopenConsumptionBillResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                ReopenConsumptionBillResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).ReopenConsumptionBill(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new ReopenConsumptionBillResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Marks a consumption as being paid through BarTab.
        /// </summary>
        public SetConsumptionStatusInPaymentResponse SetConsumptionStatusInPayment(SetConsumptionStatusInPaymentRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new SetConsumptionStatusInPaymentResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new SetConsumptionStatusInPaymentResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                SetConsumptionStatusInPaymentResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).SetConsumptionStatusInPayment(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new SetConsumptionStatusInPaymentResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Clears the in-payment mark of a consumption through BarTab.
        /// </summary>
        public ClearConsumptionStatusInPaymentResponse ClearConsumptionStatusInPayment(ClearConsumptionStatusInPaymentRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new ClearConsumptionStatusInPaymentResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new ClearConsumptionStatusInPaymentResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                ClearConsumptionStatusInPaymentResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).ClearConsumptionStatusInPayment(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new ClearConsumptionStatusInPaymentResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Changes the bill dates of a consumption through BarTab.
        /// </summary>
        public ChangeConsumptionBillDatesResponse ChangeConsumptionBillDates(ChangeConsumptionBillDatesRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new ChangeConsumptionBillDatesResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new ChangeConsumptionBillDatesResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                ChangeConsumptionBillDatesResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).ChangeConsumptionBillDates(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new ChangeConsumptionBillDatesResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Closes a consumption through BarTab with the shared validate, store, configure and
        /// status-copy sequence.
        /// </summary>
        public CloseConsumptionResponse CloseConsumption(CloseConsumptionRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new CloseConsumptionResponse { success = true, message = "CORS" };

                if (!UtilsDesktop.ValidateBaseRequest(request))
                    return new CloseConsumptionResponse { success = false, HttpStatusCode = HttpStatusCode.BadRequest, message = appGlobalConfiguration.ERROR_REQUEST_BASE_PARAMETERS_REQUIRED };

                StoreRequestInstallationInfo(request);

                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                CloseConsumptionResponse response = new CyraRel.BusinessDesktop.BarTab(databaseConfig).CloseConsumption(request);
                SetHttpStatus(response.HttpStatusCode);

                return response;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                SetHttpStatus(System.Net.HttpStatusCode.InternalServerError);
                return new CloseConsumptionResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Returns the payment page stream built by BarTabPayment; there is no preflight check,
        /// logging or error handling, so an exception here reaches WCF.
        /// </summary>
        public Stream PaymentRequest()
        {
            CyraRel.BusinessDesktop.BarTabPayment barTabPayment = new CyraRel.BusinessDesktop.BarTabPayment();
            return barTabPayment.GetPaymentPage();
        }

        /// <summary>
        /// Returns the payment cancel page stream built by a new BarTabPayment.
        /// </summary>
        public Stream PaymentCancelRequest()
        {
            CyraRel.BusinessDesktop.BarTabPayment barTabPayment = new CyraRel.BusinessDesktop.BarTabPayment();
            return barTabPayment.GetPaymentCancelPage();
        }

        /// <summary>
        /// Returns the payment return page stream built by a new BarTabPayment.
        /// </summary>
        public Stream PaymentReturnRequest()
        {
            CyraRel.BusinessDesktop.BarTabPayment barTabPayment = new CyraRel.BusinessDesktop.BarTabPayment();
            return barTabPayment.GetPaymentReturnPage();
        }

        /// <summary>
        /// True when the current HTTP request is an OPTIONS preflight; callers use it to answer
        /// before any side effect.
        /// </summary>
        private bool IsCORSRequest()
        {
            // Reads the HTTP request property from the current WCF operation context, so it only
            // works while a request is being served; outside one, OperationContext.Current is null
            // and this throws.
            var requestProperty = (System.ServiceModel.Channels.HttpRequestMessageProperty)OperationContext.Current.RequestContext.RequestMessage.Properties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name];
            // The method name is compared ignoring case, so options and OPTIONS both count.
            return requestProperty.Method.Equals("OPTIONS", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Copies installation identity and authorization from a request into the shared
        /// UtilsConfiguration, which later calls and other parts of the desktop then read.
        /// </summary>
        private void StoreRequestInstallationInfo(BaseRequest request)
        {
            // A null request leaves the stored configuration untouched.
            if (request == null)
                return;

            // Empty values never overwrite, so a request that omits the domain keeps the one
            // stored by an earlier call.
            if (!string.IsNullOrEmpty(request.installationDomain))
                UtilsConfiguration.InstallationDomain = request.installationDomain;

            if (!string.IsNullOrEmpty(request.fullInstallationDomain))
                UtilsConfiguration.FullInstallationDomain = request.fullInstallationDomain;

            // An installId of 0 is treated as absent and keeps the stored ID.
            if (request.installId != 0)
                UtilsConfiguration.InstallID = request.installId;

            // Each request with a non-empty authorization replaces the stored one, stamps the
            // current time and raises the started event again.
            if (!string.IsNullOrEmpty(request.authorization))
            {
                UtilsConfiguration.Authorization = request.authorization;
                UtilsConfiguration.AuthorizationDate = DateTime.Now;

                // If the main form is not available yet the authorization is still stored, only
                // the event is skipped.
                var mainForm = UtilsDesktop.GetMainFormInstance();
                if (mainForm != null)
                {
                    mainForm.SaveEventApplicationStarted();
                }
            }
        }

        /// <summary>
        /// Reply for a request body that arrived as null.
        /// </summary>
        private BaseResponse GetResponseParamNull()
        {
            return new BaseResponse(false, "Erro no envio dos parâmetros para o aplicativo");
        }

        /// <summary>
        /// Builds the outdated-version message with the application title and the version currently
        /// running.
        /// </summary>
        private BaseResponse GetResponseInvalidVersion()
        {
            return new BaseResponse(false, "Você está utilizando uma versão desatualizada do " + appGlobalConfiguration.APPLICATION_TITLE + ". Por favor, instale a versão " + UtilsDesktop.GetAppVersion(false));
        }

        /// <summary>
        /// Reply used whenever a modal dialog closes with anything other than OK.
        /// </summary>
        private BaseResponse GetResponseActionCanceled()
        {
            return new BaseResponse(false, "Operação cancelada");
        }

        /// <summary>
        /// Reply used when the update form is open; the text names the application title.
        /// </summary>
        private BaseResponse GetResponseActionNeedUpdate()
        {
            return new BaseResponse(false, appGlobalConfiguration.APPLICATION_TITLE + " precisa ser atualizado");
        }

        /// <summary>
        /// Reply used when the dialog for the same operation is already open.
        /// </summary>
        private BaseResponse GetResponseDuplicateCall()
        {
            return new BaseResponse(false, "Por favor aguarde, essa operação já foi solicitada");
        }

        /// <summary>
        /// Sets the HTTP status of the current outgoing response; it needs a web operation context
        /// and only changes the status, not the body.
        /// </summary>
        private void SetHttpStatus(HttpStatusCode httpStatusCode)
        {
            WebOperationContext webOperationContext = WebOperationContext.Current;
            webOperationContext.OutgoingResponse.StatusCode = httpStatusCode;
        }

        /// <summary>
        /// Opens the certificate information dialog and returns the response it produces when the
        /// user confirms.
        /// </summary>
        public BaseResponse GetCertificateInfo(BaseRequest request)
        {
            try
            {
                if (IsCORSRequest())
                    return new BaseResponse(true, "CORS");

                #region VERIFICA SE JÁ EXISTEM TENTATIVAS DE COMUNICAÇÃO EM ABERTO, E CASO SIM RETORNA EM MODO "FOCUS" - EVITA QUE UM USUÁRIO GERE DUAS COMUNICAÇÕES CASO ESCOLHA O BOTÃO CANCELAR DO CLIENT WEB

                foreach (Form form in Application.OpenForms)
                {
                    // An open certificate dialog makes this call return the duplicate-call
                    // response after focusing it.
                    if (form is CyraRel.GetCertificateInfo)
                    {
                        form.Focus();
                        return GetResponseDuplicateCall();
                    }

                    if (form is NeedUpdateForm)
                    {
                        if (form.WindowState != System.Windows.Forms.FormWindowState.Normal)
                            form.WindowState = System.Windows.Forms.FormWindowState.Normal;

                        form.Focus();
                        return GetResponseActionNeedUpdate();
                    }
                }

                #endregion

                Log.WriteInformation("WCF GetCertificateInfo()", System.Reflection.MethodBase.GetCurrentMethod(), String.Format("Request: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(request)));

                StoreRequestInstallationInfo(request);

                BaseResponse response = default;
                // The call blocks until the dialog closes; only DialogResult.OK returns the form's
                // response.
                if (CyraRel.GetCertificateInfo.ShowDialog(null, request, out response) == DialogResult.OK)
                    return response;
                else
                    return GetResponseActionCanceled();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new GenerateContingencyNfceResponse(new BaseResponse { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Prints item tickets from a JSON item list through PrinterBusiness.
        /// </summary>
        public PrintItemTickectsResponse PrintItemTickects(PrintItemTickectsRequest request)
        {
            // The preflight check runs outside the try, so a failure here is not turned into a
            // failed response.
            if (IsCORSRequest())
                return new PrintItemTickectsResponse { success = true, message = "CORS" };

            try
            {
                // ItemList must be a JSON array of OperationItem; a null request or malformed JSON
                // throws and becomes a failed response.
                var itemList = RalsaZo.Utils.JsonHelper.Deserialize<List<OperationItem>>(request.ItemList);
                new CyraRel.BusinessDesktop.PrinterBusiness().PrintItemTickets(itemList, request.CompanyName, request.Columns);
                return new PrintItemTickectsResponse(new BaseResponse(true, string.Empty));
            }
            catch (Exception ex)
            {
                Log.WriteError($"Erro no método PrintItemTickects -- {ex.Message}", ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new PrintItemTickectsResponse(new BaseResponse(false, ex.Message));
            }
        }

        /// <summary>
        /// Prints kitchen changes of a delivery consumption through the Delivery business class.
        /// </summary>
        public PrintDeliveryConsumptionKitchenChangesResponse PrintDeliveryConsumptionKitchenChanges(PrintDeliveryConsumptionKitchenChangesRequest request)
        {
            if (IsCORSRequest())
                return new PrintDeliveryConsumptionKitchenChangesResponse { success = true, message = "CORS" };

            try
            {
                // Database settings come from the request; unlike the bar-tab endpoints there is
                // no base validation or installation-data storage first.
                DatabaseConfig databaseConfig = DatabaseConfig.CreateFromBaseRequest(request);

                // The current and total printer counts are passed through unchanged for the
                // business class to use.
                new CyraRel.BusinessDesktop.Delivery(databaseConfig).PrintConsumptionItems(
                    request.DeliveryConsumption,
                    request.ConsumptionItems,
                    request.CurrentPrinterCount,
                    request.TotalPrinterCount);

                return new PrintDeliveryConsumptionKitchenChangesResponse { success = true, message = string.Empty };
            }
            catch (Exception ex)
            {
                Log.WriteError($"Erro no método Print -- {ex.Message}", ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                return new PrintDeliveryConsumptionKitchenChangesResponse { success = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Reads a weight from the configured scale and wraps the driver reply in a peripheral
        /// response.
        /// </summary>
        public BasePeripheralResponse<ScaleReadWeightResponse> ScaleReadWeight()
        {
            try
            {
                if (IsCORSRequest())
                    return new BasePeripheralResponse<ScaleReadWeightResponse>(true, "CORS", null);

                Log.WriteInformation("WCF ReadWeight()", System.Reflection.MethodBase.GetCurrentMethod(), null);

                // A model of Null means no scale is set up, so the call fails with a message
                // instead of trying to open a device.
                if (UtilsConfiguration.ScaleModel == RalsaZo.Library.Peripherals.Models.ScaleModelsEnum.Null)
                    return new BasePeripheralResponse<ScaleReadWeightResponse>(false, "Balança não configurada!", null);

                // A new scale object is built on each call, so no device state is kept between
                // readings.
                var scale = BaseScale.Create(UtilsConfiguration.ScaleModel);
                // Configure must run before ReadWeight, since the new object only knows its model
                // until the stored settings are applied.
                scale.Configure(UtilsConfiguration.ScaleConfiguration);

                // The driver reply is returned as is with success true and a null message; any
                // device error that throws becomes a failed response below.
                var scaleResponse = scale.ReadWeight();
                return new BasePeripheralResponse<ScaleReadWeightResponse>(true, null, scaleResponse);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
                return new BasePeripheralResponse<ScaleReadWeightResponse>(false, ex.Message, null);
            }
        }
    }
}
