/*
 * Turns FitBank account entries into ERP bank statements and OFX entry lists, and handles boleto
 * lookup, payment and registration. Both statement loaders default the period to the 30 days
 * ending now and fetch entries through GetAccountEntryList. They sort the entries by date, build
 * one ERP record per entry with codes made from bankingPrefix, the entry ticks, the value's
 * numeric characters and the note id, and pass the list to a data-access loader.
 * BilletRegisterRequest either sends a new registration request to the API or rebuilds a response
 * from the billet's stored partner fields. BilletRegisterRequestSingle chains event creation,
 * billet creation, registration, FillBillet and SaveBillet in that order. The partial class's
 * apiClient, installAttributes, logger and bankingPrefix are shared by all of these methods.
 */
using RalsaZo.Business.Financial;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using static RalsaZo.Library.Text;

namespace RalsaZo.Business.Partners.FitBank
{
    public partial class FitBankBusiness
    {
        /// <summary>
        /// Builds a BankStatement for erpAccount over the requested period. It throws when the
        /// configuration has no account, and returns only the header, without balances, when the
        /// API yields no usable entries.
        /// </summary>
        public BankStatement LoadBankingBankStatement(FinancialAccount erpAccount, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var userConfig = GetConfig();

            // Checked before any API call, so a configuration without an account stops here with
            // an exception.
            if (!HasAccount(userConfig))
            {
                throw new Exception("Conta referenciada inexistente");
            }

            // dateTo defaults to the local time of the call.
            if (!dateTo.HasValue)
            {
                dateTo = DateTime.Now;
            }

            // dateFrom is always derived from dateTo, even when the caller supplied dateTo. For
            // example, dateTo 31/03 gives dateFrom 01/03.
            if (!dateFrom.HasValue)
            {
                dateFrom = dateTo.Value.AddDays(-30);
            }

            // Bank is parsed with int.Parse, so a non-numeric BankNumber throws here. Agency and
            // Account append "-digit" only when a digit exists: AgencyNumber "1234" with digit "5"
            // gives "1234-5", and with no digit gives "1234".
            BankStatement currentFile = new BankStatement
            {
                Source = FinancialDataSourceEnum.FITBANK,
                StartDate = dateFrom.Value.ToString("dd/MM/yyyy"),
                EndDate = dateTo.Value.ToString("dd/MM/yyyy"),
                Bank = int.Parse(erpAccount.Bank.BankNumber),
                AccountID = erpAccount.AccountID,
                Agency = erpAccount.AgencyNumber + (string.IsNullOrEmpty(erpAccount.AgencyDigit) ? string.Empty : ("-" + erpAccount.AgencyDigit)),
                Account = erpAccount.AccountNumber + (string.IsNullOrEmpty(erpAccount.AccountDigit) ? string.Empty : ("-" + erpAccount.AccountDigit)),
            };

            AccountEntryList accountEntry = GetAccountEntryList(userConfig, dateFrom.Value, dateTo.Value);
            if (accountEntry == null) return currentFile;

            // CurrentBalance is the balance reported by the API, stamped with the local time of
            // this call.
            currentFile.CurrentBalance = accountEntry.Balance;
            currentFile.CurrentBalanceUpdate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            // Entries with an EntryId of zero or less are dropped, so they count neither toward
            // Balance nor toward the entry list.
            var entryList = accountEntry.Entries?.Where(t => t.EntryId > 0)?.ToList();
            if (entryList == null || entryList.Count < 1) return currentFile;

            // Balance is reset and then becomes the sum of the entry values in the period, not the
            // account balance. For example, entries of 100 and -30 give 70.
            currentFile.Balance = 0;

            // Sorting by ticks makes entries and the running sum follow chronological order.
            entryList.Sort((x, y) => { return x.EntryDate.Ticks.CompareTo(y.EntryDate.Ticks); });

            // Estrutura de cada registro
            List<BankStatementEntry> entries = new List<BankStatementEntry>();

            // Define transações
            entryList.ForEach(t =>
            {
                currentFile.Balance += t.EntryValue;

                // Code joins bankingPrefix, ticks, the value's numeric characters from
                // GetNumericCharacters, the description and the note id. AlternativeCode is the
                // same text without the description.
                entries.Add(new BankStatementEntry
                {
                    Code = bankingPrefix + t.EntryDate.Ticks + GetNumericCharacters(t.EntryValue.ToString()) + t.Description.ToString() + t.NoteId ?? string.Empty,
                    AlternativeCode = bankingPrefix + t.EntryDate.Ticks + GetNumericCharacters(t.EntryValue.ToString()) + t.NoteId ?? string.Empty,
                    Value = t.EntryValue,
                    Description = t.Description,
                    ReceiptUrl = t.ReceiptUrl,
                    Date = t.EntryDate.ToString("yyyy-MM-dd"),
                    Checknum = t.NoteId ?? string.Empty,
                });
            });

            // The built entries are passed with the account id to LoadBankStatetmentEntries, and
            // its result replaces the header's Entries.
            currentFile.Entries = new BankStatementDataAccess(installAttributes, logger).LoadBankStatetmentEntries(erpAccount.AccountID, entries);

            return currentFile;
        }
        /// <summary>
        /// Queries one period through the paged API and wraps the balance and the entries into an
        /// AccountEntryList. It throws on a null or unsuccessful response.
        /// </summary>
        private AccountEntryList GetAccountEntryList(UserConfig userConfig, DateTime dateFrom, DateTime dateTo)
        {
            // A null userConfig falls back to GetConfig, so callers may omit it.
            userConfig = userConfig ?? GetConfig();

            // Cria requisição API
            AccountEntryPagedRequest request = new AccountEntryPagedRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                OnlyBalance = false,
                StartDate = dateFrom.ToString("yyyy/MM/dd"),
                EndDate = dateTo.ToString("yyyy/MM/dd"),
                PageSize = 200,
                PageIndex = 0
            };

            // Only page 0 with a page size of 200 is requested. No further pages are fetched.
            AccountEntryPagedResponse accountEntryResponse = apiClient.AccountEntryPaged(request);

            if (accountEntryResponse == null || !accountEntryResponse.Success)
            {
                throw new Exception(GetApiErrorMessage("Falha ao obter extrato", accountEntryResponse, ""));
            }

            var accountEntryList = new AccountEntryList
            {
                Balance = accountEntryResponse.Balance,
                Entries = new List<Entry>()
            };

            // The response carries entries as a JSON string. When it deserializes to null or an
            // empty list, Entries stays an empty list rather than null.
            var entries = JsonHelper.Deserialize<List<Entry>>(accountEntryResponse.Entry);

            if (entries != null && entries.Any())
            {
                accountEntryList.Entries.AddRange(entries);
            }

            return accountEntryList;
        }
        /// <summary>
        /// OFX variant of the statement loader. Unlike LoadBankingBankStatement, it throws when
        /// there are no entries, keeps entries regardless of EntryId, and takes header dates from
        /// the first and last entries rather than from the requested period. For example, a request
        /// for March with entries on 03/03 and 20/03 gives StartDate 03/03 and EndDate 20/03.
        /// </summary>
        public OfxFile LoadBankingOfxFile(FinancialAccount erpAccount, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var userConfig = GetConfig();

            if (!HasAccount(userConfig))
            {
                throw new Exception("Conta referenciada inexistente");
            }

            if (!dateTo.HasValue)
            {
                dateTo = DateTime.Now;
            }

            if (!dateFrom.HasValue)
            {
                dateFrom = dateTo.Value.AddDays(-30);
            }


            AccountEntryList accountEntryList = GetAccountEntryList(userConfig, dateFrom.Value, dateTo.Value);

            if(accountEntryList == null)
            {
                throw new Exception("Falha ao obter transações.");
            }

            var entryList = accountEntryList.Entries;
            if (entryList == null || entryList.Count < 1)
            {
                throw new Exception("Conta Digital não possui transações.");
            }

            // Sorting must come before First and Last so that they are the earliest and latest
            // entries.
            entryList.Sort((x, y) => { return x.EntryDate.Ticks.CompareTo(y.EntryDate.Ticks); });

            var entryFirst = entryList.First();

            var entryLast = entryList.Last();

            // Define que as transações virão da FitBank
            OfxFile currentFile = new OfxFile
            {
                Source = FinancialDataSourceEnum.FITBANK,
                StartDate = entryFirst.EntryDate.ToString("dd/MM/yyyy"),
                EndDate = entryLast.EntryDate.ToString("dd/MM/yyyy"),
                Bank = int.Parse(erpAccount.Bank.BankNumber),
                AccountID = erpAccount.AccountID,
                Agency = erpAccount.AgencyNumber + (string.IsNullOrEmpty(erpAccount.AgencyDigit) ? string.Empty : ("-" + erpAccount.AgencyDigit)),
                Account = erpAccount.AccountNumber + (string.IsNullOrEmpty(erpAccount.AccountDigit) ? string.Empty : ("-" + erpAccount.AccountDigit)),
            };

            // Estrutura de cada registro
            List<OfxFileEntry> entries = new List<OfxFileEntry>();

            // Define transações
            entryList.ForEach(t =>
            {
                // Cria uma data sem milissegundos
                var effectDate = new DateTime(t.EntryDate.Year, t.EntryDate.Month, t.EntryDate.Day, t.EntryDate.Hour, t.EntryDate.Minute, t.EntryDate.Second);

                // Code is "prefix-type-noteId" when NoteId is present; otherwise ticks, value
                // digits and description stand in for the note id. AlternativeCode uses effectDate
                // ticks, so an entry at 10:15:30.250 contributes the ticks of 10:15:30.000.
                entries.Add(new OfxFileEntry
                {
                    Code = string.Format("{0}-{1}-{2}", bankingPrefix, t.Type, string.IsNullOrEmpty(t.NoteId) ? ($"{t.EntryDate.Ticks}{GetNumericCharacters(t.EntryValue.ToString())}{t.Description.ToString()}") : t.NoteId),
                    AlternativeCode = bankingPrefix + effectDate.Ticks + GetNumericCharacters(t.EntryValue.ToString()) + t.NoteId ?? string.Empty,
                    Value = t.EntryValue,
                    Description = t.Description,
                    Date = t.EntryDate.ToString("yyyy-MM-dd"),
                    Checknum = t.NoteId ?? string.Empty,
                });
            });


            // Atualiza lançamentos e basea demais campos com os já preenchidos anteriormente
            currentFile.Entries = new OfxDataAccess(installAttributes, logger).LoadOfxEntriesFull(erpAccount.AccountID, entries);

            // Runs after LoadOfxEntriesFull because it overwrites account, bank, agency and
            // account fields on every entry that loader returned. BankName falls back to "FITBANK"
            // when the bank slug is null.
            currentFile.Entries.ForEach(e =>
            {
                e.AccountID = currentFile.AccountID;
                e.BankID = currentFile.Bank;
                e.Agency = currentFile.Agency;
                e.Account = currentFile.Account;
                e.BankName = erpAccount.Bank.Slug ?? "FITBANK";
            });

            return currentFile;
        }

        /// <summary>
        /// Consulta saldo geral da conta
        /// </summary>
        public AccountEntryPagedResponse AccountBalance(UserConfig userConfig = null)
        {
            // Falls back to GetConfig when no configuration is passed, and throws when it has no
            // account.
            userConfig = userConfig ?? GetConfig();

            if (!HasAccount(userConfig))
            {
                throw new Exception("Conta referenciada inexistente");
            }

            // OnlyBalance is true and no dates or paging are sent.
            AccountEntryPagedRequest request = new AccountEntryPagedRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                OnlyBalance = true
            };

            // The response is returned as is, without a Success check, so the caller must inspect
            // it.
            return apiClient.AccountEntryPaged(request);
        }

        #region Boleto

        /// <summary>
        /// Verifica se a FitBank possui Boleto ativo no seu estabelecimento
        /// </summary>
        public bool HasBankSlip(UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();

            // True only when an account exists and BilletConfig is present with Active true. A
            // null BilletConfig gives false.
            if (HasAccount(userConfig))
            {
                return userConfig.BilletConfig?.Active == true;
            }

            return false;
        }

        /// <summary>
        /// Queries boleto data by barcode. It throws when the response is not successful or carries
        /// no Infos, and otherwise deserializes the Infos JSON string into a BilletInfo.
        /// </summary>
        public BilletInfo BilletGetInfosByBarCode(string barCode, UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();

            PaymentInfosGetByBarcodeRequest request = new PaymentInfosGetByBarcodeRequest()
            {
                Barcode = barCode
            };

            PaymentInfosGetByBarcodeResponse response = apiClient.PaymentInfosGetByBarcode(request);

            if (response?.Success != true)
            {
                throw new Exception(GetApiErrorMessage("Erro ao consultar código de barras", response, ""));
            }

            if (string.IsNullOrEmpty(response?.Infos)) throw new Exception("Boleto não encontrado");

            return RalsaZo.Utils.JsonHelper.Deserialize<BilletInfo>(response.Infos);
        }

        /// <summary>
        /// Pays a boleto from the account configured by GetPixConfig rather than GetConfig. Payment
        /// date defaults to installAttributes.GetNow(), and throws when the API response is not
        /// successful.
        /// </summary>
        public PaymentBilletOutGenerateResponse BilletPayment(BilletInfo billetInfo, decimal paymentValue, DateTime? paymentDate = null, UserConfig userConfig = null, string email = null)
        {
            userConfig = userConfig ?? GetPixConfig();

            if (!paymentDate.HasValue)
            {
                paymentDate = installAttributes.GetNow();
            }

            // The payer name sent to the API is the company name.
            var company = new CompanyBusiness(installAttributes, logger).GetFull();
            // DueDate falls back to the payment date when billetInfo has none. Discount, extra,
            // rate and subtype are always sent as zero, and MailToSend is empty when no email is
            // given.
            PaymentBilletOutGenerateRequest billetPaymentRequest = new PaymentBilletOutGenerateRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                Name = company.Name,
                Barcode = billetInfo.Barcode,
                PaymentDate = paymentDate.Value.ToString("yyyy/MM/dd"),
                DueDate = billetInfo.DueDate == null ? paymentDate.Value.ToString("yyyy/MM/dd") : billetInfo.DueDate.Value.ToString("yyyy/MM/dd"),
                Tags = new PaymentTags
                {
                    Pagamento = "Pagamento"
                },
                PrincipalValue = paymentValue,
                MailToSend = !string.IsNullOrEmpty(email) ? email : "",
                DiscountValue = 0,
                ExtraValue = 0,
                Description = "",
                RateValue = 0,
                RateValueType = 0,
                PaymentSubType = 0
            };

            PaymentBilletOutGenerateResponse results = apiClient.PaymentBilletOutGenerate(billetPaymentRequest);
            if (results?.Success != true)
            {
                throw new Exception(GetApiErrorMessage("Erro ao pagar boleto", results, ""));
            }
            return results;
        }

        /// <summary>
        /// Registra a tentativa de um novo boleto na Fitbank, se já existir partnerBilletID e Url o objeto será retornado com essas informações
        /// </summary>
        /// <param name="billet">Boleto gerado no erp</param>
        /// <param name="userConfig">Configurações do usuário associadas ao CNPJ e Conta Fitbank , caso não seja passado será buscado automaticamente</param>
        public BilletGenerateResponse BilletRegisterRequest(Billet billet, UserConfig userConfig = null)
        {
            // Only a null configuration is rejected here; unlike the other methods, HasAccount is
            // not checked.
            userConfig = userConfig ?? GetConfig();

            if (userConfig == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }

            // The company is loaded before the branch, even when the stored billet data is
            // returned. The uniqueId built next, from the current Unix seconds, ClientId and
            // EventID, becomes the product code.
            var company = (new CompanyBusiness(installAttributes, logger).GetFull());

            // Cria identificador único para o pagador
            var uniqueId = (new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds() + installAttributes.ClientId + billet.EventID).ToString();

            // A billet without PartnerBilletID is registered with the API; otherwise the stored
            // data is returned without any API call.
            if (string.IsNullOrEmpty(billet.PartnerBilletID))
            {
                // Text fields are upper-cased, emails lower-cased, and documents, phones and zip
                // codes passed through Application.OnlyNumbers. The address line is street, a
                // comma, then the trimmed number or "S/N" when the number is blank, so "Rua A"
                // with number " " gives "RUA A,S/N". MailToSend prefers the billet email over the
                // company email.
                BilletGenerateRequest billetRequest = new BilletGenerateRequest()
                {
                    CustomerName = billet.Name.ToUpper(),
                    CustomerTaxNumber = Application.OnlyNumbers(billet.Document),
                    CustomerMail = billet.Email?.ToLower(),
                    CustomerPhone = Application.OnlyNumbers(billet.Phone),
                    SupplierTaxNumber = Application.OnlyNumbers(company.CNPJ),
                    SupplierFullName = company.Name.ToUpper(),
                    SupplierTradingName = company.AlternativeName.ToUpper(),
                    SupplierLegalName = company.Name.ToUpper(),
                    SupplierMail = company.Email?.ToLower(),
                    SupplierPhone = Application.OnlyNumbers(company.Phone),
                    AddressLine1 = $"{billet.Street.ToUpper()},{(string.IsNullOrEmpty(billet.Number.Trim()) ? "S/N" : billet.Number.Trim())}".ToUpper(),
                    AddressLine2 = billet.Complement?.ToUpper(),
                    Neighborhood = billet.District?.ToUpper(),
                    City = billet.City?.ToUpper(),
                    State = billet.State?.ToUpper(),
                    ZipCode = Application.OnlyNumbers(billet.Zipcode),
                    MailToSend = !string.IsNullOrEmpty(billet.Email) ? billet.Email?.ToLower() : company.Email?.ToLower(),
                    PhoneToSend = Application.OnlyNumbers(billet.Phone),
                    ExternalNumber = billet.EventID.ToString(),
                    Identifier = GetIdentifier("billet", "event", billet.EventID.ToString()),
                    DueDate = billet.ExpireDate.ToString("yyyy/MM/dd"),
                    TotalValue = billet.Value,
                    Comments = billet.Description,
                    Products = new List<BilletProduct>()
                    {
                        new BilletProduct
                        {
                            // One product carries the whole value, with the company as both seller
                            // and receiver. ReceiverPersonType is 1 when the company CNPJ
                            // validates, else 0, and ProductName defaults to "BOLETO AVULSO" when
                            // there is no description.
                            SellerPersonType = 1,
                            SellerName = company.Name.ToUpper(),
                            SellerTaxNumber = Application.OnlyNumbers(company.CNPJ),
                            ReceiverName = company.Name.ToUpper(),
                            ReceiverTaxNumber = Application.OnlyNumbers(company.CNPJ),
                            ReceiverPersonType = Library.Validation.IsCnpj(Application.OnlyNumbers(company.CNPJ)) ? 1 : 0,
                            Reference = GetIdentifier("billet", "event", billet.EventID.ToString()),
                            ProductCode = uniqueId,
                            ProductName = string.IsNullOrEmpty(billet.Description) ? "BOLETO AVULSO" : billet.Description,
                            ProductQty = 1,
                            ProductValue = billet.Value
                        }
                    },
                    RateValue = 0,
                    RateSent = 0,
                    Tags = new List<string>()
                };

                //Setar multa somente se for maior que 0
                if (billet.PercentFines != null && billet.PercentFines > 0)
                {
                    // FineDate is ExpireDate plus DaysToFines, or plus one day when DaysToFines is
                    // null or not positive; for example, expiry 10/05 with no days gives 11/05. It
                    // uses dd/MM/yyyy, unlike DueDate. FinePercent is the percentage rounded to
                    // two decimals through its "0.00" text.
                    billetRequest.FineDate = billet.ExpireDate.AddDays(billet.DaysToFines == null || billet.DaysToFines <= 0 ? 1 : (int)billet.DaysToFines).ToString("dd/MM/yyyy");
                    billetRequest.FinePercent = billet.PercentFines == null || billet.PercentFines <= 0 ? 0.01M : decimal.Parse(((decimal)billet.PercentFines).ToString("0.00"));
                }

                // The request is logged without null fields before the API call.
                var serializedObject = JsonHelper.Serialize(billetRequest, removeNull: true);
                logger.WriteEvent($"BilletRegisterRequest Request {serializedObject}", " ");

                BilletGenerateResponse registerBankSlip = apiClient.BilletGenerate(billetRequest);

                // BankSlip is deserialized from the Boleto JSON string only on success, and stays
                // null when Boleto is empty.
                if (registerBankSlip != null && registerBankSlip.Success)
                {
                    registerBankSlip.BankSlip = string.IsNullOrEmpty(registerBankSlip.Boleto) ? null : RalsaZo.Utils.JsonHelper.Deserialize<BankSlip>(registerBankSlip.Boleto);
                }


                // A failed registration, or one that returns no Url, is logged and turned into an
                // exception.
                if (!registerBankSlip.Success || registerBankSlip.Url == null)
                {
                    logger.WriteEvent($"BilletRegisterRequest Response {registerBankSlip}", " ");
                    throw new Exception(GetApiErrorMessage("Erro ao registrar boleto", registerBankSlip, ""));
                }

                // ChangeImageinPDF may replace the Url; any exception it throws is swallowed,
                // leaving the Url returned by the API.
                try
                {
                    if (!string.IsNullOrEmpty(registerBankSlip.Url))
                    {
                        registerBankSlip.Url = ChangeImageinPDF(registerBankSlip.Url, "BOLETO");
                    }
                }
                catch
                { }

                return registerBankSlip;
            }

            // For an already registered billet, the stored partner id, URL, our number, line code
            // and QR code are mapped into the same response shape that FillBillet reads back.
            return new BilletGenerateResponse
            {
                DocumentNumber = billet.PartnerBilletID,
                Url = billet.Url,
                BankSlip = new BankSlip()
                {
                    NossoNumero = billet.OurNumber,
                    CodigoBarra = new BankSlipBarcode
                    {
                        TypefulLine = billet.Linecode,
                        Image = billet.QRcode,
                    }
                },
            };
        }

        /// <summary>
        /// Monta um novo boleto avulso a partir do cliente e do endereço informados
        /// </summary>
        /// <param name="dueDate"></param>
        /// <param name="value"></param>
        /// <param name="client"></param>
        /// <param name="clientAddress"></param>
        public Billet BilletCreateSingle(DateTime dueDate, decimal value, Client client, ClientAddress clientAddress)
        {
            // Builds an unsaved billet with zero ids, NOT_ISSUED status and a null
            // PartnerBilletID, so BilletRegisterRequest would register it with the API. Name
            // prefers OfficialName and Document prefers Cpf over Cnpj; EventID and Description are
            // left unset.
            return new Billet
            {
                SaleOrderID = 0,
                BilletID = 0,
                Value = value,
                ExpireDate = dueDate,
                ClientID = client.ClientID.GetValueOrDefault(),
                Name = client.OfficialName ?? client.Name,
                Street = clientAddress.Address,
                Number = clientAddress.Number,
                Complement = clientAddress.Complement,
                District = clientAddress.District,
                Zipcode = clientAddress.Zipcode,
                City = clientAddress.City,
                State = clientAddress.State,
                PartnerID = (int)PartnersEnum.FitBank,
                PartnerBilletID = null,
                Status = BilletStatusEnum.NOT_ISSUED.ToString(),
                Document = client.Cpf ?? client.Cnpj,
                Email = client.Email,
            };
        }

        /// <summary>
        /// Cria, registra e salva um boleto avulso, retornando a URL do boleto
        /// </summary>
        /// <param name="dueDate"></param>
        /// <param name="value"></param>
        /// <param name="client"></param>
        /// <param name="clientAddress"></param>
        public string BilletRegisterRequestSingle(DateTime dueDate, decimal value, Client client, ClientAddress clientAddress)
        {
            // Creates a credit financial event first, because the event's id and description feed
            // the registration request.
            var financialEvent = CreateEvent(dueDate, value, client, $"Boleto Avulso - {PartnersEnum.FitBank}", true);
            var billet = CreateBillet(dueDate, value, client, clientAddress);
            // These must be set before BilletRegisterRequest, which uses EventID for
            // ExternalNumber, Identifier and the product code, and Description for comments and
            // product name.
            billet.Description = financialEvent.Description;
            billet.EventID = financialEvent.EventID;
            var registerBankSlip = BilletRegisterRequest(billet);
            // FillBillet must run before SaveBillet so the saved record holds the partner id,
            // codes and URL. The returned URL is the one registration produced.
            FillBillet(billet, registerBankSlip);
            SaveBillet(billet);
            return billet.Url;
        }

        /// <summary>
        /// Copies the registration response into the billet: partner id, document number, our
        /// number, QR image, line code and URL, all null-tolerant on BankSlip. It always sets
        /// Status to the text "NOT_ISSUED" and stores the whole response serialized in Json.
        /// </summary>
        public void FillBillet(Billet billet, BilletGenerateResponse registerBankSlip)
        {
            billet.PartnerID = (int)PartnersEnum.FitBank;
            billet.PartnerBilletID = registerBankSlip.DocumentNumber;
            billet.OurNumber = registerBankSlip.BankSlip?.NossoNumero;
            billet.Status = "NOT_ISSUED";
            billet.QRcode = registerBankSlip.BankSlip?.CodigoBarra?.Image;
            billet.Linecode = registerBankSlip.BankSlip?.CodigoBarra?.TypefulLine;
            billet.Url = registerBankSlip.Url;
            billet.Json = JsonHelper.Serialize(registerBankSlip);
        }

        /// <summary>
        /// Delegates to FinancialEventBusiness.CreateIndependentEvent with the client as
        /// counterpart.
        /// </summary>
        public FinancialEvent CreateEvent(DateTime dueDate, decimal value, Client client, string description, bool isCredit)
        {
            return new FinancialEventBusiness(installAttributes, logger).CreateIndependentEvent(dueDate, value, client, description, isCredit);
        }

        /// <summary>
        /// Overload for events without a client, passing an optional beneficiary name and id
        /// instead.
        /// </summary>
        public FinancialEvent CreateEvent(DateTime dueDate, decimal value, string description, bool isCredit, string beneficiaryName = "", int beneficiaryId = 0)
        {
            return new FinancialEventBusiness(installAttributes, logger).CreateIndependentEvent(dueDate, value, description, isCredit, beneficiaryName, beneficiaryId);
        }

        /// <summary>
        /// Builds the billet through BilletBusiness.CreateBilletIndependent rather than
        /// BilletCreateSingle.
        /// </summary>
        private Billet CreateBillet(DateTime dueDate, decimal value, Client client, ClientAddress clientAddress)
        {
            return new BilletBusiness(installAttributes, logger).CreateBilletIndependent(dueDate, value, client, clientAddress);
        }

        private void SaveBillet(Billet billet)
        {
            new BilletBusiness(installAttributes, logger).Save(billet);
        }

        /// <summary>
        /// Maps a status given as a name or as its digit after trimming and upper-casing, so " paid
        /// " and "5" both give PAID. Any other text, such as "2", yields the enum's default value.
        /// </summary>
        private BilletStatusEnum MapBilletStatus(string status)
        {
            switch (status.Trim().ToUpper())
            {
                case "NOT_ISSUED":
                case "1":
                    return BilletStatusEnum.NOT_ISSUED;
                case "REGISTERED":
                case "3":
                    return BilletStatusEnum.REGISTERED;
                case "PAID":
                case "5":
                    return BilletStatusEnum.PAID;
                case "CANCELLED":
                case "7":
                    return BilletStatusEnum.CANCELED;
                default:
                    return default(BilletStatusEnum);
            }
        }

        #endregion
    }
}
