/*
 * Drives the CliSiTef interactive payment library through Interop as a TEF provider; SetConfig
 * must succeed first, because starting any function reads CurrentConfig. A function is opened with
 * IniciaFuncaoSiTefInterativo and then stepped by a loop over ContinuaFuncaoSiTefInterativo, which
 * turns each library command into a prompt, menu, message or stored result on the shared response
 * field and returns whenever the user must answer. The caller sends each answer back through
 * ContinueTransaction, where values such as -1, -9 and -999 steer the loop. ConfirmTransaction
 * then finalizes with the coupon data saved at start, while cancel, timeout and pending-warning
 * state lives in instance fields between calls.
 */
using Newtonsoft.Json;
using RalsaZo.Library.TEF.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalsaZo.Library.TEF.Models.Sitef;
using System.Threading;
using System.Globalization;

namespace RalsaZo.Library.TEF.Providers.Sitef
{
    /// <summary>
    /// One instance holds the state of a single interactive flow at a time, so calls for two
    /// transactions must not interleave on the same object.
    /// </summary>
    public class Sitef : TEFProvider
    {
        public override TEFTypeEnum TEFType => TEFTypeEnum.Sitef;
        /// <summary>
        /// Set when the library asks whether to cancel (command 20); while set, an empty answer
        /// makes the loop hand back CurrentCancelResponse instead of calling the library.
        /// </summary>
        private bool HasRequestedCancel;
        /// <summary>
        /// Clone of the response taken when the cancel question was shown, returned again if the
        /// caller continues with an empty value.
        /// </summary>
        private SitefResponse CurrentCancelResponse;        
        /// <summary>
        /// Last configuration accepted by the library; null until SetConfig succeeds, and
        /// InternalStartTransaction reads its Version.
        /// </summary>
        private TEFConfig CurrentConfig { get; set; }

        /// <summary>
        /// Number of command-23 polls, about 700 ms each, before the flow is cancelled
        /// automatically.
        /// </summary>
        private const Int32 MaximumTimeoutTime = 30;
        /// <summary>
        /// Counts consecutive command-23 polls; any other command sets it back to zero.
        /// </summary>
        private Int32 CurrentTimeoutTime;

        /// <summary>
        /// Set by SetConfig when pending transactions were found for the configured coupon;
        /// consumed by the next StartTransaction.
        /// </summary>
        private bool ShoudWarnCancel;

        /// <summary>
        /// Shared flow state: most helpers read and write this field rather than a parameter, so it
        /// must be the object the loop is currently filling.
        /// </summary>
        private SitefResponse response;
        /// <summary>
        /// Same list object that SaveCurrentTransactionInfo assigns to response.Results, so fields
        /// the library returns later are appended to it as well.
        /// </summary>
        private List<TEFSelectOption> CurrentTransactionParameters;
        /// <summary>
        /// Prompt captured on the first command-23 poll and repeated in every countdown message
        /// after it.
        /// </summary>
        private string TimeoutMessage = string.Empty;

        public override TEFResponse CancelTransaction(TEFRequest tefRequest, DateTime tefDate)
        {
            try
            {
                // The request value is JSON holding a JSON string, so it is decoded twice: first
                // to a string, then to the option list.
                List<TEFSelectOption> results = JsonConvert.DeserializeObject<List<TEFSelectOption>>(JsonConvert.DeserializeObject<String>(tefRequest.Value));

                // Label 105 holds a 14-digit timestamp in yyyyMMddHHmmss, split below into the
                // date and time fields the library expects; if label 105, 160, 138 or 134 is
                // missing, the null option throws and the catch below reports it.
                DateTime dateTime = DateTime.ParseExact(results.FirstOrDefault(x => x.Label == "105").Value, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                String date = dateTime.ToString("yyyyMMdd");
                String time = dateTime.ToString("HHmmss");

                String couponNumber = results.FirstOrDefault(x => x.Label == "160").Value;
                String value = results.FirstOrDefault(x => x.Label == "138").Value;
                String nsu = results.FirstOrDefault(x => x.Label == "134").Value;

                // Function 200 is started with the sale's value (138) and its host NSU (134), the
                // fields SaveCurrentTransactionInfo saves under those labels.
                return InternalStartTransaction(200, value, couponNumber, date, time, tefRequest.Operator, nsu).GetResponse();
            }
            catch (Exception ex)
            {
                // Every failure, including a missing label or a bad timestamp, leaves as a new
                // exception carrying only the message with a SiTef prefix.
                throw new Exception(String.Format("SiTef - {0}", ex.Message));
            }
        }
        public override TEFResponse ConfirmTransaction(TEFRequest tefRequest, DateTime tefDate)
        {
            // Clears any pending cancel question so it cannot take over after the confirmation.
            ResetFlow();

            // Starts as success and is switched to failure only by an exception; the integer
            // returned by InternalEndTransaction is not checked.
            TEFResponse tefResponse = new TEFResponse(true, "Transação confirmada com sucesso.");

            try
            {
                TEFConfirmation tefConfirmation = JsonConvert.DeserializeObject<TEFConfirmation>(tefRequest.Value);

                List<TEFSelectOption> results;
                // Without explicit parameters, falls back to the list saved when the function
                // started, which by now also holds the fields the library returned.
                if (String.IsNullOrEmpty(tefConfirmation.Parameters))
                {
                    results = this.CurrentTransactionParameters;
                }
                else
                {
                    results = JsonConvert.DeserializeObject<List<TEFSelectOption>>(tefConfirmation.Parameters);
                }

                // Management-menu flows and refunds with no label 133 in their results are not
                // finalized; the open flow is answered with -1, which the loop sends to the
                // library as a cancel.
                if (tefConfirmation.TransactionType == TEFTransactionType.ManagementMenu || (tefConfirmation.TransactionType == TEFTransactionType.CreditCardRefound && !HasIssued(results)))
                {
                    return this.ContinueTransaction("-1");
                }

                string couponNumber = results.FirstOrDefault(x => x.Label == "160")?.Value;
                string date = results.FirstOrDefault(x => x.Label == "575")?.Value;
                string time = results.FirstOrDefault(x => x.Label == "576")?.Value;

                string extraParameters = null;
                // For a single-payment confirmation, the last label 161 entry is passed as
                // NumeroPagamentoCupom; with no 161 entry, no extra parameters are sent.
                if(tefConfirmation.AppliesTo != null && tefConfirmation.AppliesTo == TEFConfirmationScope.SinglePayment)
                {
                    string paymentNumber = results.LastOrDefault(x => x.Label == "161")?.Value;
                    if (paymentNumber != null) extraParameters = "{NumeroPagamentoCupom=" + paymentNumber + "}";
                }

                this.InternalEndTransaction(tefConfirmation.Confirm, couponNumber, date, time, extraParameters);
            }
            catch (Exception ex)
            {
                tefResponse.Success = false;
                tefResponse.Message = String.Format("Sitef - {0}", ex.Message);
            }

            return tefResponse;
        }
        /// <summary>
        /// Sends the user's answer into the running flow; it works on the response field, so a
        /// function must have been started and that field must still be set.
        /// </summary>
        public override TEFResponse ContinueTransaction(String returnValue = "")
        {
            // Clearing first keeps the previous step's prompt and options from showing through in
            // the new result.
            response.Clear();
            response.Value = returnValue;
            response = InternalExecuteTransaction(response);

            // A message that only repeats the value just sent is dropped rather than shown again.
            if (response.InteractionType == TEFInteractionType.DisplayMessage && response.Prompt == returnValue)
            {
                response.Clear();
            }

            // Once the library asks for nothing more, the gathered results decide the outcome. The
            // checks are ordered: label 110 first, then 133, then receipt labels 121/122.
            if (response.InteractionType == TEFInteractionType.None && response.Results != null)
            {
                // Label 110 in the results ends the flow with the receipt fields 121 and 122 as
                // options to print.
                if (response.Results.FirstOrDefault(x => x.Label == "110") != null)
                {
                    response.Options = response.Results.Where(x => x.Label == "121" || x.Label == "122").ToList();
                    response.InteractionType = TEFInteractionType.TransactionDone;
                    return response.GetResponse();
                }
                
                // Label 133 marks an issued transaction: the whole result list is serialized into
                // Value for later confirmation, and the message shows card brand and type.
                if (HasIssued(response.Results))
                {
                    string resultsJson = JsonConvert.SerializeObject(response.Results);
                    TEFData tefData = ParseJsonData(resultsJson);

                    response.Value = resultsJson;
                    response.Message = tefData.GetCardBrand() + " " + tefData.GetCardType();
                    response.InteractionType = TEFInteractionType.TransactionDone;
                    return response.GetResponse();
                }

                // No issued transaction, but receipt text was returned: the caller is asked to
                // print labels 121/122.
                if (response.Results.FirstOrDefault(x => x.Label == "121" || x.Label == "122") != null)
                {
                    response.Options = response.Results.Where(x => x.Label == "121" || x.Label == "122").ToList();
                    response.InteractionType = TEFInteractionType.Print;
                    return response.GetResponse();
                }
            }

            return response.GetResponse();
        }

        public override TEFResponse GetManagementMenu(TEFRequest tefRequest)
        {
            try
            {
                // An empty value opens management function 110; any other value is an answer to a
                // menu already open.
                if (string.IsNullOrEmpty(tefRequest.Value))
                {
                    this.response = this.InternalStartTransaction(110, "", "", "", "", "");
                    return this.response.GetResponse();
                }
                else
                {
                    response.Value = tefRequest.Value;
                    // The returned TEFResponse is ignored because ContinueTransaction stores its
                    // result in the response field, which is read on the next line.
                    this.ContinueTransaction(tefRequest.Value);
                    return this.response.GetResponse();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Sitef - {0}", ex.Message));
            }
        }

        /// <summary>
        /// Any deserialization failure yields null instead of an exception.
        /// </summary>
        public override TEFData ParseJsonData(string json)
        {
            try
            {
                return new SitefData(JsonConvert.DeserializeObject<List<TEFSelectOption>>(json));
            }
            catch
            {
                return null;
            }            
        }

        public override TEFResponse SetConfig(TEFConfig tefConfig)
        {
            // If every setting matches the last accepted configuration, the library is not
            // configured again and the current response is returned as is.
            if (CurrentConfig != null 
                && tefConfig.PinpadPort == CurrentConfig.PinpadPort 
                && tefConfig.ServerAddress == CurrentConfig.ServerAddress 
                && tefConfig.Store == CurrentConfig.Store 
                && tefConfig.Terminal == CurrentConfig.Terminal
                && tefConfig.DocumentNumber == CurrentConfig.DocumentNumber
                && tefConfig.Version == CurrentConfig.Version)
            {
                return response.GetResponse();
            }

            byte[] serverAddress = TEFUtils.StringToBuffer(tefConfig.ServerAddress);
            byte[] store = TEFUtils.StringToBuffer(tefConfig.Store);
            byte[] terminal = TEFUtils.StringToBuffer(tefConfig.Terminal);
            // Builds the extra configuration string; for example port 3 with Version X gives
            // [PortaPinPad=3,X], and with no Version just [PortaPinPad=3].
            byte[] configExtra = TEFUtils.StringToBuffer(String.Format("[[ParmsClient=1={0};2=SOFTWARE_HOUSE_CNPJ];[PortaPinPad={1}{2}]]", tefConfig.DocumentNumber, tefConfig.PinpadPort, String.IsNullOrEmpty(tefConfig.Version) ? "" : "," + tefConfig.Version));

            // A fresh response is created before configuring, so results from any earlier flow are
            // discarded even when the call fails.
            response = new SitefResponse();
            int result = Interop.ConfiguraIntSiTefInterativoEx(serverAddress, store, terminal, 0, configExtra);
            if (result == 0)
            {
                // Pending transactions are only checked on the first successful configuration,
                // when no config was stored yet.
                bool CheckIfShoudCancel = (CurrentConfig == null);
                CurrentConfig = tefConfig;
                if(CheckIfShoudCancel)
                    CheckIfCancelNeeded(tefConfig.CouponNumber, tefConfig.CouponDate);

                InternalDisplayPermanentOnDevice();

                response.Success = true;
                return response.GetResponse();
            }

            else
            {
                String menssage = "SiTef - Problemas ao configurar TEF ({0})";
                switch (result)
                {
                    case 1: menssage = String.Format(menssage, "Endereço IP inválido ou não resolvido"); break;
                    case 2: menssage = String.Format(menssage, "Código da loja inválido"); break;
                    case 3: menssage = String.Format(menssage, "Código de terminal inválido"); break;
                    case 6: menssage = String.Format(menssage, "Erro na inicialização do Tcp / Ip"); break;
                    case 7: menssage = String.Format(menssage, "Falta de memória"); break;
                    case 8: menssage = String.Format(menssage, "Não encontrou a CliSiTef ou ela está com problemas"); break;
                    case 9: menssage = String.Format(menssage, "Configuração de servidores SiTef foi excedida"); break;
                    case 10: menssage = String.Format(menssage, "Erro de acesso na pasta CliSiTef (possível falta de permissão para escrita)"); break;
                    case 11: menssage = String.Format(menssage, "Dados inválidos passados pela automação"); break;
                    case 12: menssage = String.Format(menssage, "Modo seguro não ativo (possível falta de configuração no servidor SiTef do arquivo.cha)"); break;
                    case 13: menssage = String.Format(menssage, "Caminho DLL inválido (o caminho completo das bibliotecas está muito grande)"); break;
                    default: menssage = String.Format(menssage, "Erro Desconhecido"); break;
                }

                response.Success = false;
                response.Message = menssage;

                return response.GetResponse();
            }
        }

        public override TEFResponse StartTransaction(TEFRequest tefRequest, DateTime tefDate)
        {
            string couponNumber = tefRequest.CouponNumber;
            // Date, time and amount are converted to the text formats the library expects before
            // function 0 is started.
            string date = TEFUtils.FormatToTEFDate(tefRequest.CouponDate);
            string time = TEFUtils.FormatToTEFTime(tefRequest.CouponDate);
            string value = TEFUtils.FormatToTEFValue(tefRequest.Value);

            SitefResponse sitefResponse = this.response = InternalStartTransaction(0, value, couponNumber, date, time, tefRequest.Operator);

            // Runs after the function has started, so a pending warning replaces the first prompt
            // of this flow with an OK message whose value ends the flow.
            WarnCancelIfNeeded(couponNumber, date, sitefResponse);

            return sitefResponse.GetResponse();
        }

        public override TEFResponse GetPendentTransactions(TEFRequest tefRequest)
        {
            TEFResponse tefResponse = new TEFResponse();

            try
            {
                // A negative count from the library is reported as 0, not as a failure.
                int amount = GetPendentTransactionAmount(tefRequest.CouponNumber, tefRequest.CouponDate);
                tefResponse.Value = amount.ToString();
                tefResponse.Success = true;
            }
            catch(Exception ex)
            {
                tefResponse.Success = false;
                tefResponse.Message = ex.Message;
            }

            return tefResponse;
        }

        #region Detonates
        /* Initiate the internal flow */
        private SitefResponse InternalStartTransaction(Int32 function, String totalValue, String couponNumber, String couponDate, String couponTime, String user, String nsu = null)
        {
            // A new function always starts without a leftover cancel question.
            ResetFlow();

            // Library parameter string: the optional TipoTratamento prefix only when a Version is
            // configured, followed by a fixed bracketed list and a terminating NUL.
            String config = (String.IsNullOrWhiteSpace(this.CurrentConfig.Version) ? "" : "{TipoTratamento=4};") + "[10;12;14;31;46;47;50;21;3031;33;36;312;3200;3319;3320;3349;3554;3556]\0";
            int result = Interop.IniciaFuncaoSiTefInterativo(function, TEFUtils.StringToBuffer(totalValue), TEFUtils.StringToBuffer(couponNumber), TEFUtils.StringToBuffer(couponDate), TEFUtils.StringToBuffer(couponTime), TEFUtils.StringToBuffer(user), TEFUtils.StringToBuffer(config));

            // 10000 means the library expects the continuation loop; any other code is a final
            // result, turned into a failed response with a readable warning.
            if (result == 10000)
            {
                // The new response must be assigned before SaveCurrentTransactionInfo, which
                // writes its list into the response field.
                this.response = new SitefResponse();
                SaveCurrentTransactionInfo(totalValue, couponNumber, couponDate, couponTime, user, nsu);
                return InternalExecuteTransaction(this.response);
            }
            else
            {
                SitefResponse sitefResponse = new SitefResponse();
                sitefResponse.Success = false;
                    
                return InternalParseReturn(result, sitefResponse);
            }
        }

        /* Finalizes a transaction */
        private int InternalEndTransaction(bool confirm, String couponNumber, String couponDate, String couponTime, String additionalParameters = null)
        {
            // The boolean becomes 1 to confirm or 0 to undo; a null additional-parameter string is
            // passed through StringToBuffer as is.
            return Interop.FinalizaFuncaoSiTefInterativo(Convert.ToInt16(confirm), TEFUtils.StringToBuffer(couponNumber), TEFUtils.StringToBuffer(couponDate), TEFUtils.StringToBuffer(couponTime), TEFUtils.StringToBuffer(additionalParameters));
            
        }

        /* Queries the pending transactions of a given coupon */
        private List<TEFSelectOption> InternalGetPendentTransaction(String couponNumber, String couponDate)
        {
            // Function 131 is started and then finalized with confirm set; the results gathered by
            // the loop are returned.
            SitefResponse sitefResponse = InternalStartTransaction(131, "", couponNumber, couponDate, "", "");
            InternalEndTransaction(true, couponNumber, couponDate, "");
            return sitefResponse.Results;
        }

        /* Ask users yes or no question and return the response */
        private bool InternalConfirmOnDevice(string message)
        {
            try
            {
                int result = Interop.LeSimNaoPinPad(TEFUtils.StringToBuffer(message));
                // A negative pinpad code is raised as an exception; only 1 counts as yes, any
                // other non-negative code as no.
                if (result < 0)
                {
                    throw new Exception("Problemas ao confirmar Pinpad");
                }

                return result == 1 ? true : false;
                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void InternalDisplayPermanentOnDevice()
        {
            // Writes the fixed idle text with the current year to the pinpad.
            Interop.EscreveMensagemPermanentePinPad(TEFUtils.StringToBuffer("    RalsaZo    \r\nSiTef (c) " + DateTime.Now.Year));
        }

        /// <summary>
        /// The OK option carries the given value back; with an empty value the loop simply resumes
        /// the flow.
        /// </summary>
        private void InternalDisplayMessage(string message, SitefResponse response, string value = "")
        {
            response.Success = true;
            response.Prompt = message;
            response.InteractionType = TEFInteractionType.DisplayMessage;
            response.Options = new List<TEFSelectOption>();
            response.Options.Add(new TEFSelectOption() { Value = value, Label = "OK" });
        }

        private void InternalDisplayPrompt(string message, SitefResponse response)
        {
            response.InteractionType = TEFInteractionType.DisplayPrompt;
            response.Prompt = message;
            // Options set to null: a prompt offers no buttons.
            response.Options = null;
        }

        /// <summary>
        /// Works on the response field, not a parameter; a blank or whitespace message leaves the
        /// response untouched.
        /// </summary>
        private void InternalDisplayConfirmation(string message)
        {
            if (string.IsNullOrEmpty(message.Trim()))
            {
                return;
            }

            response.InteractionType = TEFInteractionType.DisplayConfirmation;
            response.Success = true;

            // With label 133 present, the serialized results and card description are attached so
            // the confirmation screen can show them.
            if (response.Results != null)
            {
                if (response.Results.FirstOrDefault(x => x.Label == "133") != null)
                {
                    string resultsJson = JsonConvert.SerializeObject(response.Results);
                    TEFData tefData = ParseJsonData(resultsJson);
                    response.Value = resultsJson;
                    response.Message = tefData.GetCardBrand() + " " + tefData.GetCardType();


                }
            }
            response.Prompt = message.Trim();
            response.Options = new List<TEFSelectOption>()
            {              
                new TEFSelectOption()
                {
                    Value = "1",
                    Label = "Sim"
                },
                new TEFSelectOption()
                {
                    Value = "-1",
                    Label = "Não"
                }
            };
        }
        
        /// <summary>
        /// The OK value -999 makes InternalExecuteTransaction return at once with no interaction,
        /// without calling the library.
        /// </summary>
        private void InternalWarnUser(string message, SitefResponse response)
        {
            response.Success = true;
            response.Prompt = message;
            response.InteractionType = TEFInteractionType.DisplayMessage;
            response.Options = new List<TEFSelectOption>();
            response.Options.Add(new TEFSelectOption() { Value = "-999", Label = "OK" });
        }

        /* Continue transaction until finish it's flow (result < 10000), incomplete parameters automatically filled */
        private SitefResponse InternalExecuteTransaction(SitefResponse response)
        {
            // Command, field type, lengths and buffer are passed to the library by reference and
            // copied back into the response after each step.
            int result;
            int SiTefCommand, SiTefFieldType;
            short MinLength = 0, MaxLength = 0;
            byte[] SiTefBuffer;
            int returnCode = 0;

            do
            {
                SiTefCommand = response.Command;
                SiTefFieldType = response.Type;
                SiTefBuffer = response.Buffer;

                // The previous buffer text is kept so it can follow the user's answer in the next
                // buffer.
                string prompt = Encoding.UTF8.GetString(response.Buffer);

                // While a cancel question is open, an empty answer returns the saved question
                // again, clearing the cancel state.
                if(this.HasRequestedCancel && response.Value == "")
                {
                    SitefResponse cancelResponse = this.CurrentCancelResponse;
                    this.ResetFlow();
                    return cancelResponse;
                }

                // Check if should cancel
                if (!response.Success || response.Value == "-1")
                {
                    response.Value = "-1";
                    returnCode = -1;
                }

                // Check if should go pass
                if (response.Value == "-9")
                {
                    if (response.Type == 5013)
                    {
                        response.Value = null;
                        this.ResetFlow();
                    }
                    else
                    {
                        returnCode = 1;
                    }
                }

                // Return to default flow
                if (response.Value == "-999")
                {
                    response.InteractionType = TEFInteractionType.None;
                    return response;
                }

                // An answer is written as value, NUL, old prompt; for example 2 after prompt P
                // becomes 2\0P with MaxLength set to its byte length. Value is emptied so later
                // steps do not resend it.
                if (!string.IsNullOrEmpty(response.Value))
                {
                    SiTefBuffer = TEFUtils.StringToBuffer(response.Value + "\0" + prompt);

                    MinLength = 0;
                    MaxLength = (short)SiTefBuffer.Length;
                    response.Value = "";
                }

                // The answer buffer's length is passed as its capacity, and the library writes the
                // next command's data into the same buffer.
                result = Interop.ContinuaFuncaoSiTefInterativo(ref SiTefCommand, ref SiTefFieldType, ref MinLength, ref MaxLength, SiTefBuffer, SiTefBuffer.Length, returnCode);
                
                response.Command = SiTefCommand;
                response.Type = SiTefFieldType;
                response.Buffer = SiTefBuffer;

                response.InputOptions = new TEFInputOptions()
                {
                    MaxLength = MaxLength,
                    MinLength = MinLength
                };

                // Steps that need no user action, such as stored result fields, loop straight on;
                // the loop stops at the first step that needs the user.
                if (result == 10000)
                {
                    InternalParseResponse(response);
                    
                    if (response.InteractionType != TEFInteractionType.None)
                        return response;
                }
                
            } while (result == 10000);

            // Any code other than 10000 ends the flow and is mapped into the response.
            return InternalParseReturn(result, response);
        }

        /* Prepares the response like the device is requesting a selection type response */
        private void InternalRequireUserSelectedData(byte[] pOpcoes, String message, SitefResponse response)
        {
            response.InteractionType = TEFInteractionType.RequireUserSelectedData;
            response.Prompt = message ?? "Selecione a opcao desejada";
            response.Options = new List<TEFSelectOption>();

            // Options arrive as value:label pairs split by semicolons; for example
            // 1:Credito;2:Debito yields two options, and entries without a colon are skipped.
            // Cancel (-1) and Back (-9) are always appended.
            foreach (string option in TEFUtils.BufferToString(pOpcoes).Split(';'))
            {
                string[] split = option.Split(':');
                if (split.Length > 1) response.Options.Add(new TEFSelectOption() { Value = split[0], Label = split[1] });
            }

            response.Options.Add(new TEFSelectOption() { Value = "-1", Label = "Cancelar" });
            response.Options.Add(new TEFSelectOption() { Value = "-9", Label = "Voltar" });
        }

        /* Prepares the response like the device is requesting a generic text response */
        private void InternalRequireUserTypedData(string message, SitefResponse response)
        {
            response.InteractionType = TEFInteractionType.RequireUserTypedData;
            response.Prompt = message;
            // OK is -2, sent to the library as typed text like any other value.
            response.Options = new List<TEFSelectOption>() {
                new TEFSelectOption() { Value = "-1", Label = "Cancelar" },
                new TEFSelectOption() { Value = "-2", Label = "OK" },
                new TEFSelectOption() { Value = "-9", Label = "Voltar" }
            };

            // The field type selects how the input is shown; type 504 also gets a default of 0,
            // and type 500 is masked and marked for password validation.
            switch (response.Type)
            {
                case 500: /*Parametro de implementação */
                    response.InputOptions.InputType = "password";
                    response.InputOptions.RequiresPasswordValidation = true;
                    break;
                case 504: /*Insira o valor da operacao*/
                    response.InputOptions.InputType = "number";
                    response.InputOptions.DefaultValue = "0";
                    break;
                case 146: /* Valor da Operacao */
                case 505: /* Data da Operacao (DDMMAAAA) */
                case 512: /* Numero do cheque */
                case 514: /* Numero do documento */
                case 516: /* Codigo de autorizacao */
                    response.InputOptions.InputType = "number";
                    break;
                case 513: /* Codigo da cidade */
                case 515: /* Data de vencimento do documento (DDMMAAAA) */
                    response.InputOptions.InputType = "text";
                    break;
                default: /* informacao em formato livre */
                    response.InputOptions.InputType = "text";
                    break;
            }
        }

        /* Prepares the response like the device is requesting a yes or no question response */
        private void InternalRequireUserYesNoData(string message, SitefResponse response)
        {
            response.InteractionType = TEFInteractionType.RequireUserSelectedData;
            response.Prompt = message;
            response.Options = new List<TEFSelectOption>();
            // Yes is sent as 0, while No (-1) cancels the flow.
            response.Options.Add(new TEFSelectOption() { Value = "0", Label = "Sim" });
            response.Options.Add(new TEFSelectOption() { Value = "-1", Label = "Não" });
        }

        /* Prepares the response to display a message and collect usual input */
        private void InternalShowCancelOptionPassively(string message, SitefResponse response)
        {
            response.InteractionType = TEFInteractionType.ShowCancelOptionPassively;
            response.Prompt = message;
            response.Options = new List<TEFSelectOption>();
            // Cancel here sends -9, which the loop turns into continuation code 1 unless the field
            // type is 5013.
            response.Options.Add(new TEFSelectOption() { Value = "-9", Label = "Cancelar" });
        }

        /* Holds as much information about possible exceptions and result of transaction as possible */
        private SitefResponse InternalParseReturn(int retorno, SitefResponse response)
        {
            // 0 (finished) and -100 leave the response exactly as the loop left it.
            if (retorno == 0)
            {
                return response;
            }

            if (retorno == -100)
            {
                return response;
            }

            string onError = InternalParseError(retorno);
            switch (retorno)
            {
                // These codes end silently with no interaction; -2 is the user's own cancellation.
                case -7:
                case -42:
                case -2:
                    {
                        response.InteractionType = TEFInteractionType.None;
                        break;
                    }
                case -5:
                    {
                        // Labels 160 and 575 hold the coupon number and date.
                        var couponNumber = GetSelecionOptionFromResult(160)?.Value;
                        var couponDate = GetSelecionOptionFromResult(575)?.Value;

                        // With no communication, pending transactions for the coupon are undone
                        // and the user is told; without any, the flow just ends.
                        if (HasPendentTransactions(couponNumber, couponDate))
                        {
                            CancelPendentTransactions(couponNumber, couponDate);
                            this.InternalWarnUser("As transações vinculadas a este cupom foram canceladas", response);
                        }
                        else
                        {
                            response.InteractionType = TEFInteractionType.None;
                        }

                        break;
                    }
                default:
                    {
                        // Any other code, including authorizer denials, becomes an OK message
                        // whose value -999 ends the flow.
                        this.InternalWarnUser(onError, response);
                        break;
                    }
            }

            return response;
        }

        /* Holds the exception made in the InternalParseReturn function in readable messages */
        private string InternalParseError(int errorCode)
        {
            switch (errorCode)
            {
                case -1: return "Módulo não inicializado. O PDV tentou chamar alguma rotina sem antes executar a função configura."; // Sem Inicializacao
                case -2: return "Operação cancelada pelo user.";// Operação Cancelada pelo usuario
                case -3: return "O parâmetro função / modalidade é inexistente/ inválido."; // Função / Modalidade inválidos.
                case -4: return "Falta de memória no PDV.";// Falta de memoria no s.o.
                case -5: return "Sem comunicação com o SiTef.";
                case -6: return "Operação cancelada pelo usuário (no pinpad).";
                case -7: return "Reservado";
                case -8: return "A CliSiTef não possui a implementação da função necessária, provavelmente está desatualizada(a CliSiTefI é mais recente)."; // Função nao disponível na CliSiTef
                case -9: return "A automação chamou a rotina ContinuaFuncaoSiTefInterativo sem antes iniciar uma função iterativa.";
                case -10: return "Algum parâmetro obrigatório não foi passado pela automação comercial.";
                case -12: return "Erro na execução da rotina iterativa. Provavelmente o processo iterativo anterior não foi executado até o final(enquanto o retorno for igual a 10000)."; // Erro em rotinas internas do processamento iterativo
                case -13: return "Documento fiscal não encontrado nos registros da CliSiTef. Retornado em funções de consulta tais como ObtemQuantidadeTransaçõesPendentes.";
                case -15: return "Operação cancelada pela automação comercial. - 20 Parâmetro inválido passado para a função.";
                case -21: return "Utilizada uma palavra proibida, por exemplo SENHA, para coletar dados em aberto no pinpad. Por exemplo na função ObtemDadoPinpadDiretoEx.";
                case -25: return "Erro no Correspondente Bancário: Deve realizar sangria.";
                case -30: return "Erro de acesso ao arquivo.Certifique - se que o usuário que roda a aplicação tem direitos de leitura / escrita.";
                case -40: return "Transação negada pelo servidor SiTef."; // Transacao negada
                case -41: return "Dados inválidos.";
                case -42: return "Reservado";
                case -43: return "Problema na execução de alguma das rotinas no pinpad";
                case -50: return "Transação não segura.";
                case -100: return "Erro interno do módulo.";
            }

            // Codes without their own text: positive ones are authorizer denials, other negative
            // ones get a generic message.
            if (errorCode > 0)
            {
                return "Negada pelo autorizador.";
            }

            return "Erros detectados internamente pela rotina.";
        }

        /* Populates the response with details for later analysis */
        private void InternalParseResponse(SitefResponse response)
        {
            // The timeout countdown only continues across consecutive command-23 steps.
            if (response.Command != 23)
                this.CurrentTimeoutTime = 0;

            switch (response.Command)
            {
                // Command 0 delivers a result field: it is appended with the field type as label,
                // which is how labels such as 133, 134 and 160 reach the results.
                case 0:
                    {
                        if (response.Results == null)
                            response.Results = new List<TEFSelectOption>();

                        response.Results.Add(new TEFSelectOption()
                        {
                            Label = response.Type.ToString(),
                            Value = TEFUtils.BufferToString(response.Buffer)
                        });

                        break;
                    }
                case 1:
                case 2:
                case 3:
                case 4:
                    {
                        InternalDisplayPrompt(TEFUtils.BufferToString(response.Buffer), response);
                        break;
                    }
                case 15: break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 16:
                    {
                        response.Prompt = "";
                        break;
                    }
                case 20:
                    {
                        string message = TEFUtils.BufferToString(response.Buffer);
                        // Field type 5013 or this prompt text marks the library's cancel question;
                        // the response is cloned so it can be returned again while the question
                        // stays open.
                        if (response.Type == 5013 || message.Contains("Operacao Cancelada?"))
                        {
                            this.HasRequestedCancel = true;
                            InternalRequireUserSelectedData(null, message, response);

                            this.CurrentCancelResponse = TEFUtils.CloneObject<SitefResponse>(response);
                        }
                        else
                        {
                            InternalRequireUserYesNoData(message, response);
                        }
                        break;
                    }
                case 37:
                    {
                        // The pinpad answer goes back as the bool text True or False.
                        response.Buffer = TEFUtils.StringToBuffer(InternalConfirmOnDevice(response.Prompt).ToString());
                        break;
                    }
                case 21:
                    {
                        InternalRequireUserSelectedData(response.Buffer, response.Prompt, response);
                        break;
                    }
                case 22:
                    {
                        InternalDisplayMessage(TEFUtils.BufferToString(response.Buffer), response, "");
                        break;
                    }
                case 23:
                    {
                        // The first poll of a run stores the library's prompt for the countdown
                        // text.
                        if(this.CurrentTimeoutTime == 0)
                        {
                            this.TimeoutMessage = response.Prompt;
                        }

                        // Polls 1 to 30 each sleep 700 ms and show the remaining count (29 down to
                        // 0); on the next poll Value becomes -1, and with no interaction the loop
                        // sends the cancel on its next pass.
                        if (this.CurrentTimeoutTime++ < MaximumTimeoutTime)
                        {
                            Thread.Sleep(700);
                            this.InternalShowCancelOptionPassively(string.Format("{0} <br><br> Deseja cancelar a operação? ({1})", this.TimeoutMessage, (MaximumTimeoutTime - this.CurrentTimeoutTime)), response);
                        }                            
                        else
                        {
                            response.Value = "-1";
                            response.InteractionType = TEFInteractionType.None;
                        }
                    }
                    break;
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:
                case 38:
                    {
                        this.InternalRequireUserTypedData(TEFUtils.BufferToString(response.Buffer), response);
                        // Some fields are answered from stored results without asking the user.
                        this.FillRequiredFieldIfExists(response.Type);
                        break;
                    }
                default:
                    {
                        response.Prompt = "";
                        break;
                    }
            }
        }

        /// <summary>
        /// Types 146, 515 and 516 are answered from saved results by calling ContinueTransaction
        /// again, which re-enters the loop on the response field.
        /// </summary>
        private void FillRequiredFieldIfExists(int field)
        {
            switch (field)
            {
                case 515:
                case 516:
                case 146:
                    // Uses the type stored in the response field, which is the same type passed in
                    // when the field is the response being processed.
                    string value = this.GetValueFromResultsIfPossible(response.Type);
                    if (value != null)
                        this.ContinueTransaction(value);
                    break;
            }
        }

        private string GetValueFromResultsIfPossible(int field)
        {
            if (response.Results == null || response.Results.Count == 0)
                return null;

            // 146 takes the value from label 138, 516 the NSU from label 134, and 515 the date
            // from label 575 turned from yyyyMMdd into ddMMyyyy; any other type returns null.
            switch (field)
            {
                case 146:
                    return this.GetSelecionOptionFromResult(138)?.Value;
                case 515:
                    {
                        return TEFUtils.ConvertDateFormat(this.GetSelecionOptionFromResult(575)?.Value, "yyyyMMdd", "ddMMyyyy");
                    }
                case 516:
                    {
                        return this.GetSelecionOptionFromResult(134)?.Value;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        private TEFSelectOption GetSelecionOptionFromResult(int label)
        {
            if (response.Results == null || response.Results.Count == 0)
                return null;

            // Labels are stored as text, so the number is converted before matching; the first
            // match wins.
            return response.Results.FirstOrDefault(x => x.Label == label.ToString());
        }

        private void SaveCurrentTransactionInfo(string valor, string couponNumber, string couponDate, string couponTime, string user, string nsu = null)
        {
            CurrentTransactionParameters = new List<TEFSelectOption>();
            // Labels used elsewhere: 138 value, 160 coupon number, 575 date, 576 time, 570 user,
            // and 134 NSU only when given.
            CurrentTransactionParameters.AddRange(new List<TEFSelectOption>()
            {
                new TEFSelectOption() { Label = "138", Value = valor},
                new TEFSelectOption() { Label = "160", Value = couponNumber},
                new TEFSelectOption() { Label = "575", Value = couponDate},
                new TEFSelectOption() { Label = "576", Value = couponTime},
                new TEFSelectOption() { Label = "570", Value = user }
            });

            if(nsu != null)
            {
                CurrentTransactionParameters.Add(new TEFSelectOption() { Label = "134", Value = nsu });
            }

            // The response shares this list, so command-0 fields later added to the response also
            // appear in CurrentTransactionParameters.
            response.Results = CurrentTransactionParameters;
        }
        #endregion

        #region Center

        private void ResetFlow()
        {
            HasRequestedCancel = false;
            CurrentCancelResponse = null;
        }

        private bool HasIssued(List<TEFSelectOption> results)
        {
            if(results != null)
            {
                // Label 133 is taken as proof the transaction was issued; a null list counts as
                // not issued.
                return results.FirstOrDefault(x => x.Label == "133") != null;
            }

            return false;
        }

        private bool HasPendentTransactions(String couponNumber, String couponDate)
        {
            // Without both coupon number and date there is nothing to query, so no pending
            // transactions are assumed.
            if (String.IsNullOrEmpty(couponNumber) || String.IsNullOrEmpty(couponDate))
                return false;

            return GetPendentTransactionAmount(couponNumber, couponDate) > 0;
        }

        private int GetPendentTransactionAmount(String couponNumber, String couponDate)
        {
            // The date is passed through FormatToTEFDate before the query; negative library codes
            // count as zero pending.
            int result = Interop.ObtemQuantidadeTransacoesPendentes(TEFUtils.StringToBuffer(TEFUtils.FormatToTEFDate(couponDate)), TEFUtils.StringToBuffer(couponNumber));
            if (result < 0)
                return 0;

            return result;
        }

        private void CancelPendentTransactions(String couponNumber, String couponDate)
        {
            // Pending transactions are undone by finalizing with confirm set to false and an empty
            // time.
            if (HasPendentTransactions(couponNumber, couponDate))
                InternalEndTransaction(false, couponNumber, couponDate, "");
        }

        private void CheckIfCancelNeeded(String couponNumber, String couponDate)
        {
            if(String.IsNullOrEmpty(couponNumber) || String.IsNullOrEmpty(couponDate))
                return;

            // Only records the need; the cancel and the warning happen on the next
            // StartTransaction.
            if (HasPendentTransactions(couponNumber, couponDate))
            {
                ShoudWarnCancel = true;
            }
        }

        private void WarnCancelIfNeeded(String couponNumber, String couponDate, SitefResponse response)
        {
            // The flag is cleared after one warning, so each detection warns only once.
            if (ShoudWarnCancel)
            {
                CancelPendentTransactions(couponNumber, couponDate);
                this.InternalWarnUser("As transações vinculadas a este cupom foram canceladas devido ao fechamento do RalsaZo Desktop", response);
                ShoudWarnCancel = false;
            }
        }
        #endregion
    }
}
