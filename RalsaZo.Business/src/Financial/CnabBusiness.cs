/*
 * Reads bank CNAB files into recorded payments and builds outgoing CNAB 240 remittance files from
 * selected financial events. Reading works two ways. ReadFileReturn works on a FileReturn built
 * from the stream and matches billets by their SeuNumero. Import parses raw records and pairs each
 * segment A with the next segment B to find an event by document and amount. Both reading paths
 * resolve a bank account, append a FinancialEntryEvent to each matched event and pass it to
 * EventUpdate. Export loads company configuration, address and payment types into fields, then
 * writes a file header, a batch header, one A/B pair per event and two trailers.
 */
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Financial.Cnab;
using static RalsaZo.Utils.CnabUtils.Cnab240;
using RalsaZo.Models.Partners;
using RalsaZo.Business.Configuration;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
using Billet = RalsaZo.Models.Financial.Cnab.Billet;

namespace RalsaZo.Business.Financial
{
    /// <summary>
    /// Keeps no data objects between calls apart from the three cached fields; every data access or
    /// business helper is created per call from installAttributes and logger.
    /// </summary>
    public class CnabBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// These three fields are filled by Export before any record is built, and CnabHeader0 and
        /// CnabHeader10 read them, so the header builders only work after Export's loading step.
        /// </summary>
        private CompanyConfiguration companyConfiguration;
        private CompanyAddress companyAddress;
        private List<PaymentType> paymentTypes;

        public CnabBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Rejects anything without a .txt or .rem extension, then runs account lookup, billet
        /// matching and persistence in that order; each step relies on the previous one having
        /// filled FileReturn.
        /// </summary>
        public FileReturn ReadFileReturn(Stream file, string fileName)
        {
            if (!isCnab(fileName))
            {
                throw new FileFormatException("Formato do arquivo inválido.");
            }

            var fileInfo = new FileReturn(file);

            GetFinancialAccount(fileInfo);

            ListFinancialEvents(fileInfo);

            // Billets whose operation number matches no event are only counted in BilletErrors, so
            // a file where none match ends here with nothing written.
            if (!fileInfo.FinancialEvents.Any())
            {
                fileInfo.Message = "Nenhum boleto para dar baixa";
                throw new Exception(fileInfo.Message);
            }

            PayAccounts(fileInfo);

            // Builds a Portuguese count sentence: with one event it reads "1 Conta foi paga", with
            // three "3 Contas foram pagas".
            fileInfo.Message = $"{fileInfo.FinancialEvents.Count()} Conta{(fileInfo.FinancialEvents.Count() == 1 ? "" : "s")} fo{(fileInfo.FinancialEvents.Count() == 1 ? "i" : "ram")} paga{(fileInfo.FinancialEvents.Count() == 1 ? "" : "s")}";

            return fileInfo;
        }

        private bool isCnab(string fileName)
        {
            // The comparison is case-sensitive, so "RET.TXT" is rejected while "ret.txt" passes.
            return Path.GetExtension(fileName) == ".txt" || Path.GetExtension(fileName) == ".rem";
        }

        #region Importação CNAB

        /// <summary>
        /// Reports its outcome only by throwing: with no return statement, every run that passes
        /// the checks ends in an AggregateException whose message carries the paid and unpaid
        /// counts.
        /// </summary>
        public int Import(Stream file)
        {
            List<Cnab> cnabs = RalsaZo.Utils.CnabUtils.Cnab240.Cnab.Import(file);
            List<Exception> exceptions = new List<Exception>();
            int success = 0, failed = 0;

            // Header records of type 0 and 1 must both be present; the bank code and account
            // number are read from the first type-0 header.
            var header0 = cnabs?.FirstOrDefault(x => x.IsHead0());
            var header1 = cnabs?.FirstOrDefault(x => x.IsHead1());
            var listBody3A = cnabs?.Where(x => x.IsBody3A()).ToList();

            if (header0 is null || header1 is null)
                throw new Exception("O arquivo informado não parece ser um CNAB");

            if (listBody3A is null)
                throw new Exception("Não existe remessa");

            int codigoBanco = header0.Payment.HeaderControl.CodigoBanco;
            string codigoConta = header0.Payment.HeaderControl.AccountCnab.Codigo;

            if (codigoBanco <= 0 || string.IsNullOrEmpty(codigoConta))
                throw new Exception("No arquivo não foi informado o banco/conta");

            // Leading zeros are stripped from the account number before lookup, so "0001234" is
            // searched as "1234".
            var financialAccount = FinancialAccounGet(codigoBanco, codigoConta.ToString().TrimStart('0'));

            foreach (var body in listBody3A)
            {
                // Pairs each A segment with the B segment whose Registro is one higher, which
                // matches Export numbering A then B consecutively; for an A at 7 the B sought is
                // 8.
                int nextValue = body.Payment.BodyControl.Servico.Registro + 1;

                var search = cnabs?
                    .FirstOrDefault(x => x.Payment.BodyControl.Servico.Registro == nextValue && x.IsBody3B());

                // Any exception for one pair, including a missing B segment or no matching event,
                // is swallowed and counted as failed so the remaining pairs still run.
                try
                {
                    FinancialEvent financialEvent = FinancialEventList(search, body, financialAccount);

                    if (financialEvent is null)
                        throw new Exception("Nenhuma conta para dar baixa");

                    PayAccounts(financialEvent);
                    success++;
                }
                catch
                {
                    failed++;
                }
            }

            throw new AggregateException($"{success} Conta{(success == 1 ? "" : "s")} fo{(success == 1 ? "i" : "ram")} paga{(success == 1 ? "" : "s")}</br>{failed} Conta{(failed == 1 ? "" : "s")} não fo{(failed == 1 ? "i" : "ram")} paga{(failed == 1 ? "" : "s")}</br>", exceptions);
        }


        #endregion

        #region Exportação de CNAB

        /// <summary>
        /// Needs a default bank account, and throws before writing anything without one. Per-event
        /// failures are collected and handed back through aggregateException instead of stopping
        /// the file.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, List<FinancialEvent> financials, out AggregateException aggregateException, bool update)
        {
            // Loads the data the header and body builders read from fields; this must happen
            // before CnabHeader0 and CnabHeader10 run.
            companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            companyAddress = new CompanyAddressBusiness(installAttributes, logger).Get(null, true);
            paymentTypes = new PaymentTypeBusiness(installAttributes, logger).ListAll();

            var account = FinancialAccounGetMain();

            // The events to write come from ExportCnab on the data layer, while each one's payment
            // type is taken again from the caller's list by EventID below.
            List<FinancialEvent> finacialEventCnab = ExportEventCnab(financials);
            
            var sequencialHeader = 1;
            // Shared sequence number for body records; each event consumes two values, A then B,
            // so the third event gets 5 and 6.
            var sequencial = 1;

            List<Exception> exceptions = new List<Exception>();
            var sb = new StringBuilder();

            var exportSuccess = false;

            #region Construção do Arquivo
            
            try
            {
            #region Header

            // Record order is fixed: file header (type 0), batch header (type 1), body pairs,
            // batch trailer (5), file trailer (9).
            sb.AppendLine(CnabHeader0(account, sequencialHeader));//0
            sequencialHeader++;
            sb.AppendLine(CnabHeader10(account));

            #endregion

            #region Body
            
            foreach (FinancialEvent financialEvent in finacialEventCnab)
            {
                try
                {
                    // The payment type ID comes from the caller's matching event and is swapped
                    // for the full entry in paymentTypes; any exception here is caught below and
                    // that event is skipped.
                    int paymentTypeID = financials.FirstOrDefault(x => x.EventID == financialEvent.EventID).PaymentType.PaymentTypeID;
                    financialEvent.PaymentType = paymentTypes.FirstOrDefault(x => x.PaymentTypeID == paymentTypeID);
                    // Segmento A
                    var nova = CnabBody3A(financialEvent, account, sequencial);
                    sequencial++;

                    // Segmento B
                    nova += "\n" + CnabBody3B(financialEvent, account, sequencial);
                    sequencial++;

                    sb.AppendLine(nova);
                    // Set once any event is written, so the file is returned as long as at least
                    // one pair succeeded.
                    exportSuccess = true;
                }
                catch (Exception e) 
                {
                    exceptions.Add(new Exception($"A conta {financialEvent.EventID} - {e.Message}"));
                }
            }
            #endregion

            #region Trailler

            sb.AppendLine(CnabTrailerLote(account));
            sb.Append(CnabTrailerFile(account));

            #endregion
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            #endregion

            // Holds every per-event failure and is assigned even when the export succeeds, so
            // callers can still show skipped events.
            aggregateException = new AggregateException(exceptions);

            // When nothing was written, the collected messages are joined one per line into the
            // thrown error; if no event was tried at all, the second message asks to check payment
            // details.
            if (!exportSuccess && exceptions.Any())
            {
                var errors = new StringBuilder();

                foreach (var error in exceptions)
                {
                    errors.AppendLine(error.Message);
                }

                throw new Exception($"Não foi possivel fazer download das remessas selecionadas:\n{errors}");
            }

            if (!exportSuccess)
            {
                throw new Exception("Não foi possivel fazer download das remessas selecionadas\nPor favor verifique as informações de pagamento");
            }

            // AppendLine uses the platform newline while A and B are joined by \n; the text is
            // returned as UTF-8 bytes.
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Finds the event through the B segment's CPF/CNPJ without leading zeros and the A
        /// segment's amount divided by 100, lowers its Balance, and appends one entry event built
        /// from the A segment.
        /// </summary>
        private FinancialEvent FinancialEventList(Cnab search, Cnab body, FinancialAccount financialAccount)
        {
            var financialEvent = GetFinancialEventsByOperationNumber(search.Payment.BodyControl.Favorecido.CPFCNPJ.TrimStart('0'), body.Payment.BodyControl.Credito.ValorPagamento / 100);

            financialEvent.EntryEvents = financialEvent.EntryEvents ?? new List<FinancialEntryEvent>();
            // Balance is the amount still open, so the payment is taken off it: a payment of
            // 100.00 against a stored balance of 150.00 leaves Balance at 50.00. The amount is read in
            // cents and divided by 100 as a double, so 15000 becomes 150.00.
            financialEvent.Balance = financialEvent.Balance - ((double)body.Payment.BodyControl.Credito.ValorPagamento / 100);

            var finantialEventEntryEvent = ConvertCnabToFinancial(body, financialEvent, financialAccount);

            financialEvent.EntryEvents.Add(finantialEventEntryEvent);

            return financialEvent;
        }

        /// <summary>
        /// Reloads paymentTypes because CnabToPaymentType reads that field and Import never runs
        /// Export's loading step; the A segment's Camara code picks the type, so an unknown code
        /// throws and the pair fails.
        /// </summary>
        private FinancialEntryEvent ConvertCnabToFinancial(Cnab cnab, FinancialEvent financialEvent, FinancialAccount financialAccount)
        {
            paymentTypes = new PaymentTypeBusiness(installAttributes, logger).ListAll();
            var ptm = CnabToPaymentType(cnab.Payment.BodyControl.Favorecido.Camara);

            // All amounts arrive in cents and are divided by 100, so 15000 is recorded as 150.00;
            // a payment date with year 1 is DateTime's default and is replaced by the current
            // time.
            var financialEventEntryEvent = new FinancialEntryEvent
            {
                EventID = financialEvent.EventID,
                Balance = (double)cnab.Payment.BodyControl.Credito.ValorPagamento / 100, // o valor lançado é o valor total do boleto
                Single = true,
                Value = (double)cnab.Payment.BodyControl.Credito.ValorPagamento / 100,
                Discount = (double)cnab.Payment.BodyControl.ValorDesconto > 0 ? ((double)cnab.Payment.BodyControl.ValorDesconto / 100) : 0,
                Interest = 0,
                TotalValue = (double)cnab.Payment.BodyControl.Credito.ValorPagamento / 100,
                Entry = new FinancialEntry
                {
                    Date = cnab.Payment.BodyControl.Credito.DataPagamento.Year  == 1 ? DateTime.Now: cnab.Payment.BodyControl.Credito.DataPagamento,
                    IsCredit = false,
                    Type = FinancialEntryTypesEnum.Event,
                    AccountID = financialAccount.AccountID,
                    Account = financialAccount,
                    PaymentTypeID = ptm.PaymentTypeID,
                    Value = (double)cnab.Payment.BodyControl.Credito.ValorPagamento / 100
                }
            };
            
            // Amortized is value less discount plus interest, and Interest is always 0 here: a
            // 150.00 payment with a 10.00 discount amortizes 140.00.
            financialEventEntryEvent.Amortized = Math.Round(financialEventEntryEvent.Value - financialEventEntryEvent.Discount + financialEventEntryEvent.Interest, 2);

            return financialEventEntryEvent;
        }

        #region Construção dos segmento de envio

        /// <summary>
        /// Builds the type-0 file header from the default account and company configuration;
        /// sequencialHeader becomes the file sequence number (NSA), which Export passes as 1.
        /// </summary>
        private string CnabHeader0(FinancialAccount account, int sequencialHeader)
        {
            Cnab cnab = new Cnab();

            cnab.Payment.HeaderControl.CodigoBanco = Convert.ToInt32(account?.BankID);
            cnab.Payment.HeaderControl.TipoRegistro = "0";
            cnab.Payment.HeaderControl.InscricaoTipo = "1";
            cnab.Payment.HeaderControl.TipoServico = " ";
            cnab.Payment.HeaderControl.InscricaoNumero = companyConfiguration.Cnpj;
            cnab.Payment.HeaderControl.Convenio = account?.BankAgreementWallet;
            cnab.Payment.HeaderControl.Agency.Codigo = account.AgencyNumber;
            cnab.Payment.HeaderControl.Agency.DV = account.AgencyDigit;
            cnab.Payment.HeaderControl.AccountCnab.Codigo = account.AccountNumber;
            cnab.Payment.HeaderControl.AccountCnab.DV = account.AccountDigit;
            cnab.Payment.HeaderControl.NomeEmpresa = companyConfiguration.OfficialName;
            cnab.Payment.HeaderControl.NomeBanco = account.BankName;
            cnab.Payment.HeaderControl.CodigoRemessaRetorno = "1";
            cnab.Payment.HeaderControl.DataGeracao = DateTime.Now;
            cnab.Payment.HeaderControl.NSA = sequencialHeader;

            return Cnab.CnabExport(cnab);
        }

        /// <summary>
        /// Builds the type-1 batch header, which also carries the company address held in
        /// companyAddress.
        /// </summary>
        private string CnabHeader10(FinancialAccount account)
        {
            Cnab cnab = new Cnab();

            cnab.Payment.HeaderControl.CodigoBanco = Convert.ToInt32(account?.BankID);
            cnab.Payment.HeaderControl.TipoRegistro = "1";
            cnab.Payment.HeaderControl.TipoServico = "0";
            cnab.Payment.HeaderControl.TipoInscricao = "2";
            cnab.Payment.HeaderControl.InscricaoNumero = companyConfiguration.Cnpj;
            cnab.Payment.HeaderControl.Convenio = account?.BankAgreementWallet;
            cnab.Payment.HeaderControl.Agency.Codigo = account?.AgencyNumber;
            cnab.Payment.HeaderControl.Agency.DV = account?.AgencyDigit;
            cnab.Payment.HeaderControl.Conta = account?.AccountNumber;
            // The first character of AccountDigit becomes the account check digit and the last
            // becomes the agency/account digit: "45" gives "4" and "5", while a one-character "7"
            // fills both with "7".
            cnab.Payment.HeaderControl.ContaDigitoVerificador = account?.AccountDigit[0].ToString();
            cnab.Payment.HeaderControl.AgenciaContaDigito = account?.AccountDigit[account.AccountDigit.Length - 1].ToString();
            cnab.Payment.HeaderControl.NomeEmpresa = companyConfiguration.OfficialName;
            cnab.Payment.HeaderControl.Mensagem = string.Empty;
            cnab.Payment.HeaderControl.Logradouro = companyAddress.AddressName;
            cnab.Payment.HeaderControl.Numero = companyAddress.StreetNumber;
            cnab.Payment.HeaderControl.Complemento = companyAddress.AddressComplement;
            cnab.Payment.HeaderControl.Cidade = companyAddress.City;
            cnab.Payment.HeaderControl.Cep = companyAddress.ZipCode;
            cnab.Payment.HeaderControl.Estado = companyAddress.StateUF;

            return Cnab.CnabExport(cnab);
        }

        /// <summary>
        /// Builds segment A with the beneficiary's first bank details; the clearing code comes from
        /// CnabFromPaymentType, which throws for anything but TED, DOC or PIX and so drops the
        /// event in Export.
        /// </summary>
        private string CnabBody3A(FinancialEvent financialEvent, FinancialAccount account, int getSequenci)
        {
            Cnab cnab = new Cnab();

            cnab.Payment.BodyControl.Controle.Banco = Convert.ToInt32(account?.BankID);
            cnab.Payment.BodyControl.Controle.Registro = 3;
            cnab.Payment.BodyControl.Servico.Registro = getSequenci;
            cnab.Payment.BodyControl.Servico.Segmento = "A";            
            cnab.Payment.BodyControl.Favorecido.Camara = CnabFromPaymentType(financialEvent.PaymentType);
            cnab.Payment.BodyControl.Favorecido.Banco = string.Empty;
            cnab.Payment.BodyControl.Agency.Codigo = account?.AgencyNumber;
            cnab.Payment.BodyControl.Agency.DV = account?.AgencyDigit;
            cnab.Payment.BodyControl.Favorecido.ContaCorrente = financialEvent?.Client?.ClientBankDetailsList?.FirstOrDefault()?.AccountNumber;
            cnab.Payment.BodyControl.Favorecido.DV = financialEvent?.Client?.ClientBankDetailsList?.FirstOrDefault()?.AccountDigit;
            cnab.Payment.BodyControl.CheckingAccount.DV = financialEvent?.Client?.ClientBankDetailsList?.FirstOrDefault()?.Bank.BankNumber;
            cnab.Payment.BodyControl.Favorecido.Nome = financialEvent?.Person?.OfficialName;
            // The client document number joins the person's document, the event date text and the
            // settled amount; for a value of 200 and a balance of 50 the amount part is 150.
            cnab.Payment.BodyControl.Credito.NroDocumentoCliente = $"{financialEvent?.Person?.DocumentNumber}{financialEvent.Date.ToString()}{(decimal)financialEvent.Value - (decimal)financialEvent.Balance}"; // pode ser alterado
            cnab.Payment.BodyControl.Credito.DataPagamento = financialEvent.Date;//pode ser alterado
            cnab.Payment.BodyControl.Moeda.Quantidade = 0;
            cnab.Payment.BodyControl.Moeda.ValorPagamento = (decimal)financialEvent.Value;
            cnab.Payment.BodyControl.Credito.DocumentoBanco = string.Empty;
            // ValorReal is the amount already settled, Value minus Balance, while ValorPagamento
            // above carries the full value.
            cnab.Payment.BodyControl.Credito.ValorReal = (decimal)financialEvent.Value - (decimal)financialEvent.Balance;
            cnab.Payment.BodyControl.Informacao2 = financialEvent?.Observation;
            cnab.Payment.BodyControl.CodigoFinalidadeDoc = string.Empty;
            cnab.Payment.BodyControl.CodigoFinalidadeTED = string.Empty;
            cnab.Payment.BodyControl.CodigoFinalidadeComplementar = string.Empty;

            return Cnab.CnabExport(cnab);
        }

        /// <summary>
        /// Builds segment B with the beneficiary's registration type, document and first client
        /// address; its sequence number is the A segment's plus one, which Import relies on to pair
        /// them.
        /// </summary>
        private string CnabBody3B(FinancialEvent financialEvent, FinancialAccount account, int getSequenci)
        {
            Cnab cnab = new Cnab();

            cnab.Payment.BodyControl.Controle.Banco = Convert.ToInt32(account?.BankID);
            cnab.Payment.BodyControl.Controle.Registro = 3;
            cnab.Payment.BodyControl.Servico.Registro = getSequenci;
            cnab.Payment.BodyControl.Servico.Segmento = "B";
            cnab.Payment.BodyControl.Favorecido.TipoInscricao = InscricaoTipoGet(financialEvent);
            cnab.Payment.BodyControl.Favorecido.CPFCNPJ = financialEvent?.Person?.DocumentNumber;
            cnab.Payment.BodyControl.Endereco.Lograduro = financialEvent?.Client?.ClientAddressList.FirstOrDefault().Address;
            cnab.Payment.BodyControl.Endereco.Numero = financialEvent?.Client?.ClientAddressList.FirstOrDefault().Number;
            cnab.Payment.BodyControl.Endereco.Complemento = financialEvent?.Client?.ClientAddressList.FirstOrDefault().Complement;
            cnab.Payment.BodyControl.Endereco.Bairro = financialEvent?.Client?.ClientAddressList.FirstOrDefault().District;
            cnab.Payment.BodyControl.Endereco.Cidade = financialEvent?.Client?.ClientAddressList.FirstOrDefault().City;
            cnab.Payment.BodyControl.Endereco.CEP = financialEvent?.Client?.ClientAddressList.FirstOrDefault().Zipcode;
            cnab.Payment.BodyControl.Endereco.Estado = financialEvent?.Client?.ClientAddressList.FirstOrDefault().State;
            cnab.Payment.BodyControl.DataVencimento = (DateTime)financialEvent?.Date;//pode ser alterado

            return Cnab.CnabExport(cnab);
        }

        

        /// <summary>
        /// Batch trailer (type 5) carrying only the bank code.
        /// </summary>
        private string CnabTrailerLote(FinancialAccount account)//5
        {
            Cnab cnab = new Cnab();

            cnab.Payment.TrailerLoteControl.Banco = Convert.ToInt32(account?.BankID);
            cnab.Payment.TrailerLoteControl.Registro = "5";

            return Cnab.CnabExport(cnab);
        }

        

        /// <summary>
        /// File trailer (type 9), again carrying only the bank code.
        /// </summary>
        private string CnabTrailerFile(FinancialAccount account)//9
        {
            Cnab cnab = new Cnab();

            cnab.Payment.TrailerFileControl.Banco = Convert.ToInt32(account?.BankID);
            cnab.Payment.TrailerFileControl.Registro = "9";

            return Cnab.CnabExport(cnab);
        }

        /// <summary>
        /// Maps the client's document type to the CNAB registration code: CNPJ gives "1", CPF "2",
        /// passport "3" and any other nonzero ID "9".
        /// </summary>
        private string InscricaoTipoGet(FinancialEvent financialEvent)
        {
            // 0 TXT == Indefinido qualquer, faz redundancia com a que não é encontrada
            if (financialEvent?.Client?.DocumentType?.DocumentTypeID is 0) return "0";

            switch (financialEvent.Client.DocumentType.DocumentTypeID)
            {
                case (int)DocumentTypeEnum.Cpf:
                    return "2";
                case (int)DocumentTypeEnum.Passport:
                    return "3";
                case (int)DocumentTypeEnum.Cnpj:
                    return "1";
                default:
                    return "9";
            }
        }

        #endregion

        #region Método que faz o acerto entre inscrição tipo CNAB e CPF/CNPJ

        /// <summary>
        /// Translates a payment type name, ignoring case, to the CNAB clearing code: TED 018, DOC
        /// 700, PIX 009. CnabToPaymentType does the reverse lookup.
        /// </summary>
        private string CnabFromPaymentType(PaymentType paymentType)
        {
            switch (paymentType.Name.ToUpper())
            {
                case "TED":
                    return "018";
                case "DOC":
                    return "700";
                case "PIX":
                    return "009";
                default:
                    throw new Exception("Forma de pagamento informado é inválido!");
            }
        }

        /// <summary>
        /// Reads paymentTypes, so that field must be loaded first; it throws both for an unknown
        /// code and for a known code whose type is missing from the list.
        /// </summary>
        private PaymentType CnabToPaymentType(string payment)
        {
            PaymentType paymentType;

            switch (payment)
            {
                case "018":
                    paymentType = paymentTypes.FirstOrDefault(x => string.Equals(x.Name, "ted", StringComparison.CurrentCultureIgnoreCase));
                    break;
                case "700":
                    paymentType = paymentTypes.FirstOrDefault(x => string.Equals(x.Name, "doc", StringComparison.CurrentCultureIgnoreCase));
                    break;
                case "009":
                    paymentType = paymentTypes.FirstOrDefault(x => string.Equals(x.Name, "pix", StringComparison.CurrentCultureIgnoreCase));
                    break;
                default:
                    throw new Exception("Forma de pagamento informado é inválido!");
            }

            if (paymentType is null)
                throw new Exception("Forma de pagamento informado é inválido!");

            return paymentType;
        }

        #endregion

        #endregion

        #region Methods Query

        /// <summary>
        /// An ID of 0 from the lookup means no event matches that document and amount, so the pair
        /// is rejected.
        /// </summary>
        private FinancialEvent GetFinancialEventsByOperationNumber(string document, decimal value)
        {
            var dataAccess = new FinancialEventDataAccess(installAttributes, logger);
            var eventID = dataAccess.EventGetIDByDocumentAndValue(document, value);
            
            if (eventID is 0) throw new Exception("Operação inexistente/Já realizada!\n");
            
            return dataAccess.Get(eventID);
        }
        
        /// <summary>
        /// Throws with the bank and account in the message when GetByBankNumber finds nothing, so
        /// Import stops before reading any body record.
        /// </summary>
        private FinancialAccount FinancialAccounGet(int codigoBanco, string codigoConta)
        {
            var result = new FinancialAccountBusiness(installAttributes, logger).GetByBankNumber(codigoBanco, codigoConta);

            if (result is null)
                throw new Exception($"Não existe conta corrente cadastrada.\nBanco: {codigoBanco} Conta Corrente: {codigoConta}");

            return result;
        }
        
        /// <summary>
        /// Chooses the first account flagged IsDefault; a list without one throws.
        /// </summary>
        private FinancialAccount FinancialAccounGetMain()
        {
            var result = new FinancialAccountBusiness(installAttributes, logger).List();
            
            if (result is null)
                throw new Exception("Não existe uma conta de banco configurada!");

            var account = result.Where(x => x.IsDefault).FirstOrDefault();

            if (account is null)
                throw new Exception("Não existe uma conta de banco principal!");

            return account;
        }

        private List<FinancialEvent> ExportEventCnab(List<FinancialEvent> finacialEvent)
        {
            return new FinancialEventDataAccess(installAttributes, logger).ExportCnab(finacialEvent);
        }

        /// <summary>
        /// Unlike Import, this uses the account code exactly as read from the file, without
        /// trimming zeros.
        /// </summary>
        private void GetFinancialAccount(FileReturn fileReturn)
        {
            fileReturn.FinancialAccount = new FinancialAccountBusiness(installAttributes, logger).GetByBankNumber(fileReturn.Bank, $"{fileReturn.CheckingAccount.Conta.Codigo}");
            
            if (fileReturn.FinancialAccount is null)
            {
                fileReturn.Message = "Conta referenciada no arquivo inexistente";
                throw new Exception(fileReturn.Message);
            }
        }

        /// <summary>
        /// Looks up each billet by its trimmed SeuNumero; an event with ID 0 counts as not found,
        /// adds to BilletErrors and is left out of FinancialEvents.
        /// </summary>
        private void ListFinancialEvents(FileReturn fileReturn)
        {
            foreach (var billet in fileReturn.Billets)
            {
                var financialEvent = GetFinancialEventsByOperationNumber(billet);

                if (financialEvent.EventID is 0)
                {
                    fileReturn.BilletErrors += 1;
                    continue;
                }

                financialEvent.EntryEvents = financialEvent.EntryEvents ?? new List<FinancialEntryEvent>();
            
                var finantialEventEntryEvent = FactoryEntryEvent(fileReturn, billet, financialEvent);

                financialEvent.EntryEvents.Add(finantialEventEntryEvent);

                fileReturn.FinancialEvents.Add(financialEvent);
            }
        }

        /// <summary>
        /// Discount and Interest split the gap between the billet's ValorReal and the amount paid,
        /// so at most one of them is nonzero; the payment type is fixed to Bill.
        /// </summary>
        private static FinancialEntryEvent FactoryEntryEvent(FileReturn fileReturn, Billet billet, FinancialEvent financialEvent)
        {
            var financialEventEntryEvent = new FinancialEntryEvent
            {
                EventID = financialEvent.EventID,
                Balance = billet.Credito.ValorPagamento,
                Single = true,
                Value = billet.Credito.ValorPagamento,
                Discount = (billet.Credito.ValorReal - billet.Credito.ValorPagamento) > 0 ? billet.Credito.ValorReal - billet.Credito.ValorPagamento : 0,
                Interest = (billet.Credito.ValorPagamento - billet.Credito.ValorReal) > 0 ? billet.Credito.ValorPagamento - billet.Credito.ValorReal : 0,
                Entry = new FinancialEntry
                {
                    Date = billet.Credito.DataPagamento,
                    IsCredit = false,
                    Type = FinancialEntryTypesEnum.Event,
                    AccountID = fileReturn.FinancialAccount.AccountID,
                    Account = fileReturn.FinancialAccount,
                    PaymentTypeID = (int)PaymentTypesEnum.Bill, 
                    Value = billet.Credito.ValorPagamento
                }
            };

            // Adding the discount and subtracting the interest brings Amortized back to ValorReal:
            // paying 95 on 100 gives 95 + 5 - 0 = 100, and paying 105 gives 105 + 0 - 5 = 100.
            financialEventEntryEvent.Amortized = Math.Round(financialEventEntryEvent.Value + financialEventEntryEvent.Discount - financialEventEntryEvent.Interest, 2);
            
            return financialEventEntryEvent;
        }

        private FinancialEvent GetFinancialEventsByOperationNumber(Billet billet)
        {
            return new FinancialEventDataAccess(installAttributes, logger).ListByOperationNumber(billet.Credito.SeuNumero.Trim());
        }

        /// <summary>
        /// Persists each matched event, with its appended entry event, through a new data access
        /// instance per event.
        /// </summary>
        private void PayAccounts(FileReturn fileReturn)
        {
            foreach (var financialEvent in fileReturn.FinancialEvents)
            {
                new FinancialEventDataAccess(installAttributes, logger).EventUpdate(financialEvent);
            }
        }

        /// <summary>
        /// Single-event form used by Import, called for each pair as soon as it is built.
        /// </summary>
        private void PayAccounts(FinancialEvent financialEvent)
        {
            new FinancialEventDataAccess(installAttributes, logger).EventUpdate(financialEvent);
        }
        
        #endregion
    }
}
