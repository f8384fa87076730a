/*
 * Checks an Invoice before each fiscal operation: issuing, inquiring, viewing, cancelling, sending
 * events, skipping numbers and checking status. Each check adds its findings to the inherited
 * _validationResult and returns nothing. Each public entry point first checks that the invoice
 * exists and returns early if the result is already invalid. After that its checks run one after
 * another, so several problems can be reported at once. Before issuing, FixDocument changes the
 * invoice itself: it normalises documents and replaces a null recipient, carrier and item list
 * with empty ones, so later checks see that changed object. XML helpers build a new imported
 * Invoice from the det nodes of an NF-e document.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Validation.Base;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal {
    /// <summary>
    /// Overrides the operation entry points of BaseValidation, and each of them chooses its own
    /// subset of the protected virtual checks below. Derived classes can replace any single check
    /// without changing the order in which the checks are called.
    /// </summary>
    public class ValidationNFe : BaseValidation {
        // Valor a partir do qual o destinatario deve ser identificado na NFC-e.
        // NT 2026.002-R2, regra W16-40: "Valor total superior a R$ 10.000,00 sem o
        // preenchimento do destinatario pela operacao de NFC-e (tpNF=1 e mod=65)
        // -> NOK"
        const double NfceRecipientThresholdValue = 10000.00d;

        // Valor máximo total da NF-e / NFC-e e DANFE Simplificado Tipo 2 (tpImp=6).
        // NT 2026.002-R2, regras W16-30 (NFC-e) e BA01-20 / B25-20 (NF-e com tpImp=6).
        const double TotalValueLimit = 200000.00d;

        // UF "EX" = operacao com destinatario estrangeiro (exportacao direta)
        const string ExteriorState = "EX";
        /// <summary>
        /// Every check reads the invoice through the inherited _invoice field and writes to
        /// _validationResult.
        /// </summary>
        public ValidationNFe(Invoice invoice) : base(invoice) { }

        /// <summary>
        /// Full validation before issuing. The invoice is normalised first, so checks such as
        /// IsRecipient and ValidateTransport see the formatted documents and the objects that
        /// FixDocument created. Recipient and delivery groups are checked only when their guard
        /// helpers say those groups will be present.
        /// </summary>
        public override ValidationResult Invoice() {
            //Valida propriedades da nota fiscal
            ValidateInvoice();

            //Corrige pontuação do documento, exemplo: 11.222.333/0001-44 para 11222333000144
            if (_invoice != null)
                FixDocument();
            // A null invoice, or a null Company reported by FixDocument, stops here before any
            // check dereferences _invoice or _invoice.Company.
            if (!_validationResult.isValid)
                return _validationResult;

            //Validação dos atributos da invoice
            ValidateEnvironment();
            // From here on nothing returns early, so every rule below adds its message
            // independently of the others.
            ValidateModel();
            ValidateLocation();
            ValidateCompanyAddress();
            ValidateTransactionNature();
            ValidateCrt();
            ValidateDate();
            ValidateReturnedDocumentModel();
            ValidateContigency();
            ValidateCompany();
            ValidateItem();
            ValidateNFCeCfop5949Exception();
            ValidateIcmsTot();
            ValidateTransport();
            ValidatePayment();
            ValidatePaymentTransactionLinks();
            // Runs after ValidateItem, which may already have given imported items a default unit.
            ValidateNfceRecipientThreshold();
            ValidateTotalValueLimit();
            ValidateDanfeSimplifiedType2(); //NT 2026.002-R2: TIPOIMPRESSAODANFE 6 (DANFE Simplificado Tipo 2)
            //Quando NFCe e cnpj/cpf diferente de vazio, destinatario é obrigatorio
            if (IsRecipient()) {
                // In this path PersonInvoice is never null at this point, because FixDocument
                // creates an empty one. IsRecipient therefore returns true for every NF-e, and
                // only an NFC-e without CNPJ/CPF skips this step.
                ValidateRecipient();

                //Quando NFE destinatario obrigatorio conter endereço
                if (_invoice.InvoiceModel == EnumInvoiceModel.NFe)
                    ValidateBillingAddress();
            }

            //Endereço de entrega é obrigatorio quando tiver o endereco do cliente e diferente da entrega
            //(Acontece quando é NFe entao, destinatario obrigatorio e endereco tambem)
            if (IsDelivery()) {
                // The delivery address is checked only when it actually differs from the billing
                // address. IsDelivery makes that comparison.
                ValidateDelivery();
            }


            return _validationResult;
        }

        /// <summary>
        /// Used before an inquiry. It checks only the invoice's identity fields (environment,
        /// model, location) and requires a protocol.
        /// </summary>
        public override ValidationResult Inquire() {
            //Valida propriedades da nota fiscal
            ValidateInvoice();
            if (!_validationResult.isValid)
                return _validationResult;

            //Validação dos atributos da invoice
            ValidateEnvironment();
            ValidateModel();
            ValidateLocation();
            ValidateProtocol();
            return _validationResult;
        }

        /// <summary>
        /// Used before viewing an issued invoice. It needs the access key (Danfe) instead of item
        /// or tax data. Exceptions are turned into messages, so the caller always gets a result
        /// back.
        /// </summary>
        public override ValidationResult InquireInvoice() {
            try {
                //Valida propriedades da nota fiscal
                ValidateInvoice();
                if (!_validationResult.isValid)
                    return _validationResult;
                //Validação dos atributos da invoice
                ValidateEnvironment();
                ValidateModel();
                ValidateLocation();
                ValidateDanfe();

                return _validationResult;
            }
            catch (System.Reflection.TargetInvocationException exception) {
                // A TargetInvocationException wraps the real error, so the inner message is shown
                // when there is one, and the outer message otherwise.
                string innerExceptionMessage = exception.InnerException?.Message ?? exception.Message;
                _validationResult.AddMessage("Erro ao realizar a consulta dos dados para visualização da nota fiscal: " + innerExceptionMessage);
                return _validationResult;
            }
            catch (Exception exception) {
                _validationResult.AddMessage("Erro inesperado ao validar nota fiscal: " + exception.Message);
                return _validationResult;
            }
        }

        /// <summary>
        /// Cancellation needs a protocol. Event() reuses this same path.
        /// </summary>
        public override ValidationResult Cancel() {
            //Valida propriedades da nota fiscal
            ValidateInvoice();
            if (!_validationResult.isValid)
                return _validationResult;

            //Validação dos atributos da invoice
            ValidateEnvironment();
            ValidateModel();
            ValidateLocation();
            // Returns with this message so that ValidateProtocol does not add its own, different
            // message for a missing protocol.
            if (_invoice.Protocol == null) {
                _validationResult.AddMessage("Protocolo de envio obrigatório. A nota fiscal precisa ter sido enviada antes de consultar a situação.");
                return _validationResult;
            }

            ValidateProtocol();
            return _validationResult;
        }

        /// <summary>
        /// Status inquiry needs only the identity fields and no protocol. SkipNumber() reuses it.
        /// </summary>
        public override ValidationResult InquireSituation() {
            ValidateInvoice();
            if (!_validationResult.isValid)
                return _validationResult;

            ValidateEnvironment();
            ValidateModel();
            ValidateLocation();
            return _validationResult;
        }

        public override ValidationResult SkipNumber() {
            return InquireSituation();
        }

        public override ValidationResult Event() {
            return Cancel();
        }

        /// <summary>
        /// The precondition for every entry point: all other checks dereference _invoice without
        /// testing it for null.
        /// </summary>
        protected virtual void ValidateInvoice() {
            _validationResult.AssertArgumentNotNull(_invoice, "Objeto invoice obrigatório");
        }

        /// <summary>
        /// Enum.IsDefined accepts only values declared in EnumEnvironment. A value such as 3 is
        /// reported even though it converts to the enum type.
        /// </summary>
        protected virtual void ValidateEnvironment() {
            _validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumEnvironment), _invoice.Environment), "Ambiente inválido, favor especificar 1 para produção ou 2 para homologação");
        }

        /// <summary>
        /// Rejects any model number that is not a declared member of EnumInvoiceModel.
        /// </summary>
        protected virtual void ValidateModel() {
            _validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumInvoiceModel), _invoice.InvoiceModel), "Modelo da invoice especificada é inválida. (NFe = 1, NFCe = 2, NFSe = 3, CFe = 4, MDFe = 5, CTe = 6, DFe = 7)");
            // NT 2026.007-R1 (regra 6): sem CBS, o "contribuinte exclusivo do IBS"
            // só pode emitir NF-e (modelo 55). NFC-e (modelo 65) segue restrita a NFE/NFE2.
            if (_invoice.Company != null && _invoice.Company.IbsCbsExclusiveTaxpayer) {
                // Applies only when the company is loaded and flagged as an exclusive IBS/CBS
                // taxpayer. All other models pass this rule.
                _validationResult.AssertArgumentTrue(_invoice.InvoiceModel != EnumInvoiceModel.NFCe, "Contribuinte exclusivo do IBS/CBS não pode emitir NFC-e (modelo 65), conforme NT 2026.007.");
            }
        }

        /// <summary>
        /// The state code must be a declared member of EnumState. The city code is only checked for
        /// being positive, not against a list of cities.
        /// </summary>
        protected virtual void ValidateLocation() {
            _validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumState), _invoice.StateCode), "Código IBGE do estado inválido");

            _validationResult.AssertArgumentTrue((_invoice.CityCode > 0), "Código IBGE da cidade inválido");
        }

        /// <summary>
        /// The number and series are needed to build the access key. The series must also parse as
        /// an integer; a non-numeric series such as "A1" is reported.
        /// </summary>
        protected virtual void ValidateInvoiceKey() {
            _validationResult.AssertArgumentNotNull(_invoice.InvoiceNumber, "Número da NFe obrigatório para geração da chave");
            if (_invoice.InvoiceNumber != null) {
                _validationResult.AssertArgumentTrue(_invoice.InvoiceNumber.GetValueOrDefault(0) > 0, "Número do Documento Fiscal inválido");
            }

            _validationResult.AssertArgumentNotNull(_invoice.InvoiceSerie, "Série da NFe obrigatório para geração da chave");
            if (!String.IsNullOrEmpty(_invoice.InvoiceSerie)) {
                _validationResult.AssertArgumentTrue(int.TryParse(_invoice.InvoiceSerie, out int serie) && (serie <= 889 || serie >= 0), "");
            }
        }

        /// <summary>
        /// The company tax regime code must lie in the range 1 to 4.
        /// </summary>
        protected virtual void ValidateCrt() {
            _validationResult.AssertArgumentRange(_invoice.CompanyCrt, 1, 4, "Código do regime tributário inválido");
        }

        /// <summary>
        /// The nature object must exist, and then its Name must be non-empty. The inner check runs
        /// only when the object exists, so no null dereference happens.
        /// </summary>
        protected virtual void ValidateTransactionNature() {
            _validationResult.AssertArgumentNotNull(_invoice.TransactionNature, "Natureza da operação obrigatório");
            if (_invoice.TransactionNature != null) {
                _validationResult.AssertArgumentNotNullEmpty(_invoice.TransactionNature.Name, "Nome natureza da operação obrigatório");
            }
        }

        /// <summary>
        /// A missing issue date is replaced by DateTime.MinValue for the range check. The upper
        /// bound is one day past the local clock, so an issue date two days ahead is reported.
        /// </summary>
        protected virtual void ValidateDate() {
            var issueDate = _invoice.IssueDate ?? DateTime.MinValue;
            _validationResult.AssertArgumentRange(issueDate, DateTime.MinValue, DateTime.Now.AddDays(1), "Data de emissão inválido");

            // The entry/exit date is optional. When present it is passed through the same range
            // helper with the widest possible bounds.
            if (_invoice.InputOutputDate != null) {
                _validationResult.AssertArgumentRange(_invoice.InputOutputDate.Value, DateTime.MinValue, DateTime.MaxValue, "Data de entrega inválido");
            }

            // The entry/exit date is sent only with its hour, on an NFe that is not simplified type 2
            // (AutonomousNFe.setIde); there it may not come before the issue date. Otherwise it
            // is not sent, and a coupon or work order puts its own earlier date in it.
            if (_invoice.UseInputOutputHour && _invoice.InvoiceModel != EnumInvoiceModel.NFCe && !_invoice.IsDanfeSimplifiedType2() && _invoice.IssueDate > _invoice.InputOutputDate) {
                // Both dates are known to be non-null here, because the lifted comparison above is
                // false when either is null. The date is already earlier than the lower bound, so
                // this range assertion always records its message.
                _validationResult.AssertArgumentRange(_invoice.InputOutputDate.Value, _invoice.IssueDate.Value, DateTime.MaxValue, "Data de entrega não pode ser anterior a data de emissão");
            }
        }

        /// <summary>
        /// The Danfe key is required. A list of related keys separated by ";" is checked item by
        /// item for a length that is a multiple of 44, and a single key for exactly 44. For
        /// "K1;K2;" with two 44-character keys, the trailing empty part has length 0, 0 % 44 is 0,
        /// and the list passes.
        /// </summary>
        protected virtual void ValidateDanfe() {
            _validationResult.AssertArgumentNotNullEmpty(_invoice.Danfe, "Chave danfe obrigatório");

            if (!string.IsNullOrEmpty(_invoice.ReturnAccessKey)) {
                if (_invoice.ReturnAccessKey.Split(';').Length > 1) {
                    _validationResult.AssertArgumentFalse(_invoice.ReturnAccessKey.Split(';').Any(x => (x.Length % 44) != 0), "Chaves Danfes relacionados são inválidos");
                }
                else {
                    _validationResult.AssertArgumentFalse(_invoice.ReturnAccessKey.Length != 44, "Chave Danfe relacionado é inválido");
                }
            }
        }

        // NT 2026.002-R2, regra BA02-35.
        //
        // A partir de 05/10/2026 a SEFAZ so aceita a referencia por chave de acesso
        // de NFC-e (mod=65) ou CF-e SAT (mod=59) em nota fiscal complementar ou de
        // devolucao.
        //
        // Esta validacao varre cada chave de acesso informada em ReturnAccessKey,
        // quebrando por ";", e checa as posicoes "20-21" de cada chave de 44 digitos.
        // Se a chave for de NFC-e ou CF-e SAT e a finalidade informada nao for
        // complementar ou devolucao, adiciona mensagem. A rejeicao definitiva e
        // feita pela SEFAZ; aqui damos um aviso antecipado.
        protected virtual void ValidateReturnedDocumentModel() {
            // Applies only to NF-e with OperationTypeID 2. Any other model or operation type
            // returns without a message.
            if (_invoice.InvoiceModel != EnumInvoiceModel.NFe) {
                return;
            }
            if (_invoice.OperationTypeID != 2) {
                return;
            }
            // With no referenced keys there is nothing to inspect.
            if (string.IsNullOrEmpty(_invoice.ReturnAccessKey)) {
                return;
            }
            string[] keys = _invoice.ReturnAccessKey.Split(';');
            foreach (string rawKey in keys) {
                // Entries are trimmed, and empty entries or entries that are not exactly 44
                // characters are skipped silently. ValidateDanfe reports malformed key lengths on
                // the viewing path.
                string key = rawKey?.Trim();
                if (string.IsNullOrEmpty(key) || key.Length != 44) {
                    continue;
                }
                // O modelo do documento referenciado fica nas posicoes 20-21 da chave
                // de 44 caracteres (modelo 55, 57, 65 ou 59).
                string referencedModel = key.Substring(20, 2);
                // So valida quando a chave aponta para NFC-e (65) ou CF-e SAT (59).
                if (referencedModel != "65" && referencedModel != "59") {
                    continue;
                }
                // A missing purpose code, or the codes "2" and "4", let the reference through. Any
                // other code with a 65 or 59 key adds one message per key.
                if (string.IsNullOrEmpty(_invoice.TargetIssueCode) || _invoice.TargetIssueCode == "2" || _invoice.TargetIssueCode == "4") {
                    continue;
                }
                string referencedModelName = referencedModel == "65" ? "NFC-e" : "CF-e SAT";
                _validationResult.AddMessage(
                    $"Chave de acesso referenciada ({key}) é de uma {referencedModelName} (modelo {referencedModel}). " +
                    "A partir de 05/10/2026 a Sefaz só permite esse tipo de referência em nota fiscal complementar ou de " +
                    "devolução (NT 2026.002, regra BA02-35)."
                );
            }
        }

        /// <summary>
        /// The contingency reason becomes mandatory only once a contingency date is set. Without a
        /// date, neither field is checked.
        /// </summary>
        protected virtual void ValidateContigency() {
            if (_invoice.ContingencyDate != null) {
                _validationResult.AssertArgumentRange(_invoice.ContingencyDate.Value, DateTime.MinValue, DateTime.MaxValue, "Data de contingência inválido");
                _validationResult.AssertArgumentNotNullEmpty(_invoice.ContingencyReason, "Razão da contingência obrigatório");
            }
        }

        /// <summary>
        /// A null company is reported, and the method returns because every later line reads
        /// Company fields.
        /// </summary>
        protected virtual void ValidateCompany() {
            _validationResult.AssertArgumentNotNull(_invoice.Company, "Informações do emitente obrigatório");
            if (_invoice.Company == null)
                return;

            // An IE can only be checked against the issuer's UF. Without an address the method
            // returns, which also skips the CNPJ and name checks below.
            if (_invoice.CompanyFatAddress == null && !string.IsNullOrEmpty(_invoice.Company.Ie)) {
                _validationResult.AddMessage("Endereço do emitente é obrigatório para validação da IE");
                return;
            }

            _validationResult.AssertArgumentNotNullEmpty(_invoice.Company.Cnpj, "Documento CNPJ/CPF do emitente obrigatório");
            // The Cnpj field may hold either a CNPJ or a CPF. It is reported only when it matches
            // neither format.
            if (!string.IsNullOrEmpty(_invoice.Company.Cnpj) && !ValidationTools.IsCnpj(_invoice.Company.Cnpj) && !ValidationTools.IsCpf(_invoice.Company.Cnpj)) {
                _validationResult.AddMessage("Documento CNPJ/CPF do emitente inválido");
            }

            _validationResult.AssertArgumentNotNullEmpty(_invoice.Company.OfficialName, "Nome do emitente obrigatório");
            if (!string.IsNullOrEmpty(_invoice.Company.OfficialName)) {
                _validationResult.AssertArgumentMinimum(_invoice.Company.OfficialName.Length, 2, "Nome do emitente inválido");
            }

            // The IE is checked with its punctuation removed, using the rules of the issuer
            // address's state.
            if (!String.IsNullOrEmpty(_invoice.Company.Ie) && _invoice.CompanyFatAddress != null && !ValidationTools.IsIe(_invoice.CompanyFatAddress.StateUF, _invoice.Company.Ie.GetNumericCharacters())) {
                _validationResult.AddMessage("Documento IE do emitente inválido");
            }

        }

        /// <summary>
        /// Each field is first checked for presence and then for shape. The shape check runs only
        /// when the value exists, so one missing field yields exactly one message.
        /// </summary>
        protected virtual void ValidateCompanyAddress() {
            _validationResult.AssertArgumentNotNull(_invoice.CompanyFatAddress, "Endereço do emitente obrigatório");

            if (_invoice.CompanyFatAddress != null) {
                _validationResult.AssertArgumentNotNullEmpty(_invoice.CompanyFatAddress.StateUF, "Estado da emissão obrigatório");
                if (!string.IsNullOrEmpty(_invoice.CompanyFatAddress.StateUF)) {
                    _validationResult.AssertArgumentRange(_invoice.CompanyFatAddress.StateUF.Length, 2, 2, "Estado da emissão inválido");
                }

                // The IBGE state code must lie between 11 and 53.
                _validationResult.AssertArgumentRange(_invoice.CompanyFatAddress.StateIbgeCode, 11, 53, "Código do estado da emissão inválido");

                // The city code is checked by the digit count of its decimal text. For example,
                // 3550308 has 7 digits and passes, while 355030 has 6 and is reported.
                _validationResult.AssertArgumentRange(_invoice.CompanyFatAddress.CityIbgeCode.ToString().Length, 7, 7, "Código IBGE da cidade do emitente inválido");

                _validationResult.AssertArgumentNotNullEmpty(_invoice.CompanyFatAddress.StreetName, "Logradouro do emitente obrigatório");
                if (!String.IsNullOrEmpty(_invoice.CompanyFatAddress.StreetName)) {
                    _validationResult.AssertArgumentMinimum(_invoice.CompanyFatAddress.StreetName.Length, 2, "Logradouro do emitente inválido");
                }

                _validationResult.AssertArgumentNotNullEmpty(_invoice.CompanyFatAddress.StreetNumber, "Número do logradouro do emitente obrigatório");
                _validationResult.AssertArgumentNotNullEmpty(_invoice.CompanyFatAddress.Quarter, "Bairro do emitente obrigatório");

                _validationResult.AssertArgumentNotNullEmpty(_invoice.CompanyFatAddress.City, "Cidade do emitente obrigatório");
                if (!String.IsNullOrEmpty(_invoice.CompanyFatAddress.City)) {
                    _validationResult.AssertArgumentMinimum(_invoice.CompanyFatAddress.City.Length, 2, "Cidade do emitente inválido");
                }

                // Only null is reported as missing. An empty string skips the length check below,
                // because that check requires a non-empty value.
                _validationResult.AssertArgumentNotNull(_invoice.CompanyFatAddress.ZipCode, "CEP do emitente obrigatório");
                if (!String.IsNullOrEmpty(_invoice.CompanyFatAddress.ZipCode)) {
                    // Punctuation is removed before counting, so "01310-100" becomes "01310100",
                    // which has 8 digits. Seven or eight digits are accepted.
                    _validationResult.AssertArgumentRange(_invoice.CompanyFatAddress.ZipCode.GetNumericCharacters().Length, 7, 8, "CEP do emitente inválido");
                }
            }
        }

        /// <summary>
        /// Called only for an NF-e with a recipient. A foreign recipient (IsExterior) is excused
        /// from the IBGE city code and the CEP, which it cannot have.
        /// </summary>
        protected virtual void ValidateBillingAddress() {
			_validationResult.AssertArgumentNotNull(_invoice.BillingAddress, "Endereço do destinatário obrigatório");

            if (_invoice.BillingAddress != null) {
                _validationResult.AssertArgumentNotNullEmpty(_invoice.BillingAddress.Address, "Logradouro do destinatário obrigatório");
                if (!String.IsNullOrEmpty(_invoice.BillingAddress.Address)) {
                    _validationResult.AssertArgumentMinimum(_invoice.BillingAddress.Address.Length, 2, "Logradouro do destinatário inválido");
                }

                _validationResult.AssertArgumentNotNullEmpty(_invoice.BillingAddress.Number, "Número do logradouro do destinatário obrigatório");

                _validationResult.AssertArgumentNotNullEmpty(_invoice.BillingAddress.District, "Bairro do destinatário obrigatório");
                if (!String.IsNullOrEmpty(_invoice.BillingAddress.District)) {
                    _validationResult.AssertArgumentMinimum(_invoice.BillingAddress.District.Length, 2, "Bairro do destinatário inválido");
                }

                if (!_invoice.IsExterior) {
                    // Unlike the issuer check, this is only a minimum of 7 characters for the city
                    // code's decimal text.
                    _validationResult.AssertArgumentMinimum(_invoice.BillingAddress.CityIbgeCode.ToString().Length, 7, "Código IBGE da cidade do destinatário inválido");
                }

                _validationResult.AssertArgumentNotNullEmpty(_invoice.BillingAddress.City, "Cidade do destinatário obrigatório");
                if (!String.IsNullOrEmpty(_invoice.BillingAddress.City)) {
                    _validationResult.AssertArgumentMinimum(_invoice.BillingAddress.City.Length, 2, "Cidade do destinatário inválido");
                }

                _validationResult.AssertArgumentNotNullEmpty(_invoice.BillingAddress.State, "Estado do destinatário obrigatório");
                if (!String.IsNullOrEmpty(_invoice.BillingAddress.State)) {
                    _validationResult.AssertArgumentRange(_invoice.BillingAddress.State.Length, 2, 2, "Estado do destinatário inválido");
                }

                if (!_invoice.IsExterior) {
                    // Null is reported as missing, while an empty CEP skips the digit-count check.
                    _validationResult.AssertArgumentNotNull(_invoice.BillingAddress.Zipcode, "CEP do destinatário obrigatório");
                    if (!String.IsNullOrEmpty(_invoice.BillingAddress.Zipcode)) {
                        _validationResult.AssertArgumentRange(_invoice.BillingAddress.Zipcode.GetNumericCharacters().Length, 7, 8, "CEP do destinatário inválido");
                    }
                }
            }
        }

        /// <summary>
        /// Checks recipient data. The document is compulsory and must be valid only for domestic
        /// NF-e. Name rules and ICMS contributor rules apply to every model that reaches this
        /// check.
        /// </summary>
        protected virtual void ValidateRecipient() {
            _validationResult.AssertArgumentNotNull(_invoice.PersonInvoice, "Informações do destinatário obrigatório");

            if (_invoice.PersonInvoice != null) {
                // A CNPJ is preferred over a CPF. Each is left-padded with zeros to its full
                // length, so a CPF of "1234567890" becomes "01234567890" before validation.
                var cnpjCpf = string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) ? _invoice.PersonInvoice.Cpf?.PadLeft(11, '0') : _invoice.PersonInvoice.Cnpj.PadLeft(14, '0');

                if (_invoice.InvoiceModel == EnumInvoiceModel.NFe && !_invoice.IsExterior) {
                    _validationResult.AssertArgumentNotNullEmpty(cnpjCpf, "Documento CNPJ/CPF do destinatário obrigatório");
                    if (cnpjCpf != null && !ValidationTools.IsCnpj(cnpjCpf) && !ValidationTools.IsCpf(cnpjCpf)) {
                        _validationResult.AddMessage("Documento CNPJ/CPF do destinatário inválido");
                    }

                }

                _validationResult.AssertArgumentNotNullEmpty(_invoice.PersonInvoice.OfficialName, "Nome do destinatário obrigatório");
                if (!string.IsNullOrEmpty(_invoice.PersonInvoice.OfficialName)) {
                    _validationResult.AssertArgumentMinimum(_invoice.PersonInvoice.OfficialName.Length, 2, "Nome do destinatário inválido");
                }

                // A missing contributor type counts as None. Only codes strictly between None and
                // Taxpayer are reported as invalid.
                var icmsContributorTypeId = _invoice.IcmsContributorTypeID ?? (int)IcmsContributorTypeEnum.None;

                if (icmsContributorTypeId < (int)IcmsContributorTypeEnum.Taxpayer && icmsContributorTypeId > (int)IcmsContributorTypeEnum.None) {
                    _validationResult.AddMessage("Tipo icms informado inválido");
                }

                // A recipient registered as an ICMS taxpayer must have a state registration (IE).
                if (icmsContributorTypeId == (int)IcmsContributorTypeEnum.Taxpayer) {
                    _validationResult.AssertArgumentNotNullEmpty(_invoice.PersonInvoice.Ie, "Cliente cadastrado como contribuinte, inscrição estadual obrigatório");
                }
            }
        }

        /// <summary>
        /// The delivery document is required only on NF-e and is waived for foreign recipients. A
        /// filled document is still checked for CNPJ/CPF format even for a foreign recipient.
        /// </summary>
        protected virtual void ValidateDelivery() {
            if (_invoice.InvoiceModel == EnumInvoiceModel.NFe) {
                if (!IsExteriorRecipient()) {
                    _validationResult.AssertArgumentNotNullEmpty(_invoice.DeliveryCnpjCpf, "Documento CNPJ/CPF da entrega obrigatório");
                }

                if (!string.IsNullOrEmpty(_invoice.DeliveryCnpjCpf) && !ValidationTools.IsCnpj(_invoice.DeliveryCnpjCpf) && !ValidationTools.IsCpf(_invoice.DeliveryCnpjCpf)) {
                    _validationResult.AddMessage("Documento CNPJ/CPF da entrega inválido");
                }
            }

            // Without a delivery address the method returns after this message, because every
            // later line reads its fields.
            _validationResult.AssertArgumentNotNull(_invoice.DeliveryAddress, "Endereço da entrega obrigatório");
            if (_invoice.DeliveryAddress == null) {
                return;
            }
            _validationResult.AssertArgumentNotNullEmpty(_invoice.DeliveryAddress.Address, "Logradouro da entrega obrigatório");

            if (!string.IsNullOrEmpty(_invoice.DeliveryAddress.Address)) {
                _validationResult.AssertArgumentMinimum(_invoice.DeliveryAddress.Address.Length, 2, "Logradouro da entrega inválido");
            }
            _validationResult.AssertArgumentNotNull(_invoice.DeliveryAddress, "Endereço da entrega obrigatório");
            _validationResult.AssertArgumentNotNullEmpty(_invoice.DeliveryAddress.Number, "Número do logradouro da entrega obrigatório");

            _validationResult.AssertArgumentNotNullEmpty(_invoice.DeliveryAddress.District, "Bairro da entrega obrigatório");
            if (!String.IsNullOrEmpty(_invoice.DeliveryAddress.District)) {
                _validationResult.AssertArgumentMinimum(_invoice.DeliveryAddress.District.Length, 2, "Bairro da entrega inválido");
            }

            // Unlike the billing address, the delivery city code is checked even for foreign
            // recipients.
            _validationResult.AssertArgumentMinimum(_invoice.DeliveryAddress.CityIbgeCode.ToString().Length, 7, "Código IBGE da cidade da entrega inválido");

            _validationResult.AssertArgumentNotNullEmpty(_invoice.DeliveryAddress.City, "Cidade da entrega obrigatório");
            if (!String.IsNullOrEmpty(_invoice.DeliveryAddress.City)) {
                _validationResult.AssertArgumentMinimum(_invoice.DeliveryAddress.City.Length, 2, "Cidade da entrega inválido");
            }

            // The state must be exactly two characters. A longer name such as "SP " with a
            // trailing space is reported.
            _validationResult.AssertArgumentNotNullEmpty(_invoice.DeliveryAddress.State, "Estado da entrega obrigatório");
            if (!String.IsNullOrEmpty(_invoice.DeliveryAddress.State)) {
                _validationResult.AssertArgumentRange(_invoice.DeliveryAddress.State.Length, 2, 2, "Estado da entrega inválido");
            }
        }

        /// <summary>
        /// Item checks. itemCounter is 1-based and matches the item's position in the list, so each
        /// message names the item it refers to.
        /// </summary>
        protected virtual void ValidateItem() {
            _validationResult.AssertArgumentNotNull(_invoice.Items, "Lista de itens obrigatório");

            // An invoice that already has both a protocol and a Danfe key skips the per-item
            // checks. A null list skips them too, after being reported above.
            if ((_invoice.Protocol != null && _invoice.Danfe != null) || _invoice.Items == null)
                return;

            _validationResult.AssertArgumentMinimum(_invoice.Items.Count, 1, "Lista de itens deve ter pelo menos 1 item");
            var itemCounter = 1;
            foreach (InvoiceItem invoiceItem in _invoice.Items) {
                _validationResult.AssertArgumentNotNull(invoiceItem.Item, $"Item inválido! Item={itemCounter}");
                // An imported invoice gets a default "UN" unit on the item itself. Otherwise the
                // item is reported and its remaining checks are skipped, with the counter advanced
                // before continue so later numbers stay right.
                if (invoiceItem.ItemUnit == null) {
                    if (_invoice.IsImported.GetValueOrDefault(false)) {
                        invoiceItem.ItemUnit = new ItemUnit {
                            Code = "UN",
                            Name = "Unidade"
                        };
                    }
                    else {
                        _validationResult.AddMessage($"Unidade do item não pode ser nula. Item={itemCounter}");
                        itemCounter++;
                        continue;
                    }
                }
                

                _validationResult.AssertArgumentNotNull(invoiceItem.InvoiceItemTaxList, $"Item inválido! Item={itemCounter}");

                if (invoiceItem.WeaponInfo != null && invoiceItem.WeaponInfo.Count > 0) {
                    _validationResult.AssertArgumentNotNull(invoiceItem.WeaponDescription, string.Format("É necessário preencher a descrição do armamento. Edite o item e tente novamente. Item={0}", itemCounter));
                    _validationResult.AssertArgumentNotNull(invoiceItem.WeaponType, string.Format("É necessário preencher o tipo do armamento. Edite o item e tente novamente. Item={0}", itemCounter));
                }

                if (invoiceItem.Item != null) {
                    // Unit codes may not contain spaces and may have at most 6 characters. For
                    // example, "CX 10" and "PACOTE1" are both reported.
                    if (invoiceItem.ItemUnit?.Code?.IndexOf(' ') > -1 || invoiceItem.ItemUnit?.Code?.Length > 6) {
                        _validationResult.AddMessage($"Unidade do Item com descrição inválida. Não é permitido utilizar espaços na descrição da unidade e deve possuir no máximo 6 dígitos. Item={itemCounter}");
                    }

                    // The internal code takes precedence. The barcode is used only when the
                    // internal code is empty.
                    _validationResult.AssertArgumentNotNullEmpty(!string.IsNullOrEmpty(invoiceItem.InternalCode) ? invoiceItem.InternalCode : invoiceItem.Item.BarCode, $"Código do item obrigatório. Item={itemCounter}");
                    _validationResult.AssertArgumentNotNullEmpty(invoiceItem.Item.Name, $"Descrição do item obrigatório. Item={itemCounter}");

                    _validationResult.AssertArgumentNotNullEmpty(invoiceItem.NcmCode, "Não é possível salvar a nota. Um ou mais itens sem preenchimento do NCM. Edite o item e tente novamente.");
                    if (!string.IsNullOrEmpty(invoiceItem.NcmCode)) {
                        // An NCM of exactly 2 or 8 characters is accepted. Any other length, such
                        // as 6, is reported.
                        _validationResult.AssertArgumentTrue(invoiceItem.NcmCode.Length == 2 || invoiceItem.NcmCode.Length == 8, $"NCM do item inválido. Item={itemCounter}");
                    }

                    _validationResult.AssertArgumentNotNullEmpty(invoiceItem.TaxCfopCode, $"CFOP do item obrigatório. Item={itemCounter}");
                    // Both unit messages below depend only on whether the unit has a code. Inside
                    // the if branch the assertion always holds.
                    if (invoiceItem.ItemUnit != null && !string.IsNullOrEmpty(invoiceItem.ItemUnit.Code))
                    {
                        _validationResult.AssertArgumentNotNullEmpty(invoiceItem.ItemUnit.Code, $"Unidade comercial obrigatório. Item={itemCounter}");
                    }
                    else
                    {
                        _validationResult.AddMessage($"Unidade comercial obrigatório. Item={itemCounter}");
                    }
                    
                    _validationResult.AssertArgumentTrue(invoiceItem.Amount > 0 || !_invoice.IsComplementary, $"Quantidade de comercialização do item não pode ser zero. Item={itemCounter}");

                    if (invoiceItem.ItemUnit != null && !string.IsNullOrEmpty(invoiceItem.ItemUnit.Code))
                    {
                        _validationResult.AssertArgumentNotNullEmpty(invoiceItem.ItemUnit.Code, $"Unidade tributável obrigatório. Item={itemCounter}");
                    }
                    else
                    {
                        _validationResult.AddMessage($"Unidade tributável obrigatório. Item={itemCounter}");
                    }
                    

                    double exp = Math.Pow(10, 2);
                    // Value × amount is rounded to cents, away from zero. For example, value 0.125
                    // × amount 1 gives 12.5 cents, which rounds to 13, so the result is 0.13.
                    double valor = Math.Round(invoiceItem.Value * invoiceItem.Amount * exp, MidpointRounding.AwayFromZero) / exp;
                    double value = 0.0d;

                    _validationResult.AssertArgumentTrue(Double.TryParse(valor.ToString(), out value), $"Impossível calcular o valor do produto. Item={itemCounter}");

                    // The first tax entry of each tribute is used. The IPI lookup yields null for
                    // NFC-e, so IPI rules never apply to NFC-e.
                    var icms = invoiceItem.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);
                    var ipi = invoiceItem.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.IPI && _invoice.InvoiceModel != EnumInvoiceModel.NFCe);
                    var pis = invoiceItem.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.PIS);
                    var cofins = invoiceItem.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.COFINS);

                    _validationResult.AssertArgumentNotNull(icms, $"ICMS do item obrigatório. Item={itemCounter}");
                    // The ST basis mode is required only for the ICMS CSTs 201, 202 and 203.
                    if (icms != null && (icms.Cst == (int)EnumTTaxCst.Tributada201 ||
                        icms.Cst == (int)EnumTTaxCst.Tributada202 ||
                        icms.Cst == (int)EnumTTaxCst.Tributada203
                        )
                    ) {
                        _validationResult.AssertArgumentNotNull(icms.IcmsSTTaxModeID, $"Modalidade de determinação da BC do ICMS ST obrigatório. Item={itemCounter}");

                        if (icms.IcmsSTTaxModeID != null) {
                            _validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(IcmsSTTaxBasisModeEnum), icms.IcmsSTTaxModeID.GetValueOrDefault(default)), $"Modalidade de determinação da BC do ICMS ST inválido. Item={itemCounter}");
                            // When an aliquot modality above zero is given, the ST mode must also
                            // lie between 2 and 5, which is narrower than the set of defined
                            // values.
                            if (icms.AliquotModality.GetValueOrDefault(0) > 0) {
                                _validationResult.AssertArgumentRange(icms.IcmsSTTaxModeID.GetValueOrDefault(default), 2, 5, $"Modalidade de determinação da BC do ICMS ST inválido para modalidade alíquota especificada. Item={itemCounter}");//PERCENTUAL_MARGEM_VALOR_AGREGADO = 2, PAUTA = 3, PRECO_MAXIMO_CONSUMIDOR = 4, VALOR_DA_OPERACAO = 5
                            }
                        }
                    }

                    if (_invoice.InvoiceModel != EnumInvoiceModel.NFCe && ipi != null) {
                        // A missing IPI CST is treated as 99, which is in the allowed list, so a
                        // null CST passes.
                        _validationResult.AssertArgumentTrue(new[] { 0, 1, 2, 3, 4, 5, 49, 50, 51, 52, 53, 54, 55, 99 }.Contains(ipi.Cst.GetValueOrDefault(99)), $"Configuração do IPI inválido, cst informado não é válido para o IPI. Item={itemCounter}");
                    }

                    _validationResult.AssertArgumentNotNull(pis, $"PIS obrigatório. Item={itemCounter}");
                    _validationResult.AssertArgumentNotNull(cofins, $"Cofins obrigatório. Item={itemCounter}");

                    if (invoiceItem.FiscalProductCode == 4) {
                        // Para os produtos tipo "Automóvel" é obrigatório o detalhamento de veículo(s)
                        _validationResult.AssertArgumentNotNull(invoiceItem.VehicleInfo, "Não é possível salvar a nota. Um ou mais itens sem preenchimento do Detalhamento de Veículos. Edite o item e tente novamente.");
                    }

                    // Every batch entry must carry a manufacture date, an expiry date, a batch
                    // code and a quantity. These messages do not include the item number.
                    if (invoiceItem.BacthInfo != null) {
                        invoiceItem.BacthInfo.ForEach(batchInfo => {
                            _validationResult.AssertArgumentNotNull(batchInfo.ManufactureDate, "A data de fabricação do item obrigatória");
                            _validationResult.AssertArgumentNotNull(batchInfo.ExpirationDate, "A data de vencimento do item obrigatória");
                            _validationResult.AssertArgumentNotNull(batchInfo.Bacth, "Lote do item obrigatório");
                            _validationResult.AssertArgumentNotNull(batchInfo.Amount, "Quantidade do item obrigatória");
                        });
                    }
                }

                itemCounter++;
            }
        }

        /// <summary>
        /// On NFC-e, items with CFOP 5949 are allowed only when Cfop5949ExceptionRule.IsAllowed
        /// accepts the issuer UF and the item's ICMS CST. Both values may be null when the address
        /// or the ICMS entry is missing.
        /// </summary>
        protected virtual void ValidateNFCeCfop5949Exception() {
            if (_invoice.InvoiceModel != EnumInvoiceModel.NFCe || _invoice.Items == null) {
                return;
            }

            // The UF is read once for all items, and a missing address passes null to the rule.
            string stateUF = _invoice.CompanyFatAddress?.StateUF;
            var itemCounter = 1;
            foreach (InvoiceItem invoiceItem in _invoice.Items) {
                if (invoiceItem.TaxCfopCode == "5949") {
                    var icms = invoiceItem.InvoiceItemTaxList?.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);
                    _validationResult.AssertArgumentTrue(
                        Cfop5949ExceptionRule.IsAllowed(stateUF, icms?.Cst),
                        $"CFOP 5949 não é permitido para a UF/CST-CSOSN informado em NFC-e. Item={itemCounter}");
                }

                itemCounter++;
            }
        }

        /// <summary>
        /// The comparison is strict. A total of exactly 10000.00 passes, while 10000.01 needs a
        /// CNPJ or CPF.
        /// </summary>
        protected virtual void ValidateNfceRecipientThreshold() {
            // NT 2026.002-R2, regra W16-40.
            // Em uma NFC-e (modelo 65), se o valor total da nota for
            // superior a R$ 10.000,00 o destinatario DEVE ser identificado via CNPJ
            // ou CPF (PersonInvoice.Cnpj ou PersonInvoice.Cpf). Caso contrario, a
            // implementacao deve considerar a operacao como NOK.
            //
            // Esta validacao e um "pre-check" preventivo: evita enviar a SEFAZ uma
            // NFC-e que certamente gerara rejeicao posterior. Apenas NFC-e (modelo 65)
            // sao afetadas; NF-e, NFS-e etc. nao se enquadram na regra W16-40.
            if (_invoice.InvoiceModel != EnumInvoiceModel.NFCe) {
                return;
            }

            if (_invoice.Total <= NfceRecipientThresholdValue) {
                return;
            }

            // A PersonInvoice object alone is not enough, because FixDocument may have created an
            // empty one. At least one of CNPJ or CPF must be non-empty.
            bool hasIdentifiedRecipient = _invoice.PersonInvoice != null
                && (!string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) || !string.IsNullOrEmpty(_invoice.PersonInvoice.Cpf));

            _validationResult.AssertArgumentTrue(
                hasIdentifiedRecipient,
                $"Documento CNPJ/CPF do destinatário obrigatório para NFC-e com valor total acima de R$ {NfceRecipientThresholdValue:N2} (NT 2026.002, regra W16-40)."
            );
        }

        /// <summary>
        /// Applies to NFC-e and to any invoice printed as DANFE Simplificado Tipo 2. A total of
        /// exactly 200000.00 is still accepted.
        /// </summary>
        protected virtual void ValidateTotalValueLimit() {
            // NT 2026.002-R2, regras W16-30 (NFC-e) e BA01-20 / B25-20 (NF-e com DANFE Simplificado Tipo 2).
            // O valor total da nota fiscal (modelo 55 emitido com tpImp=6, ou modelo 65 NFC-e) nao pode
            // ultrapassar R$ 200.000,00. A propria SEFAZ rejeita documentos acima desse teto, entao
            // este e um pre-check preventivo.
            if (_invoice.InvoiceModel != EnumInvoiceModel.NFCe && !_invoice.IsDanfeSimplifiedType2()) {
                return;
            }

            _validationResult.AssertArgumentTrue(
                _invoice.Total <= TotalValueLimit,
                $"Valor total da nota fiscal não pode ser superior a R$ {TotalValueLimit:N2} (NT 2026.002, regra W16-30)."
            );
        }

        /// <summary>
        /// Runs only for the simplified type 2 DANFE. Each rule adds its own message independently,
        /// so an invoice can collect several rejections at once.
        /// </summary>
        protected virtual void ValidateDanfeSimplifiedType2() {
            // NT 2026.002-R2, regras BA01-20 / B25-20, B25a-10, B25b-20, E01-20, BA01-10,
            // J01-10, L01-10, W01-72 e W17-10.
            // Quando o emitente informa que o DANFE sera do tipo Simplificado (tpImp=6):
            // NAO pode ser de entrada (B25-20);
            // NAO pode ser operacao interestadual ou com o exterior (B25-20);
            // finalidade deve ser 1-Normal (B25-20); destinado a consumidor final (B25a-10);
            // IndPres deve ser 1, 4 ou 5 (B25b-20); destinatario
            // OBRIGATORIO quando IndPres=4 (E01-20); sem grupos de veiculos/armamentos (J01-10, L01-10);
            // sem grupo de referencia (BA01-10).
            if (!_invoice.IsDanfeSimplifiedType2()) {
                return;
            }

            // The assertion expects OperationTypeID 2. Any other value produces the
            // entry-operation message.
            _validationResult.AssertArgumentTrue(
                _invoice.OperationTypeID == 2,
                "NF-e com DANFE Simplificado Tipo 2 (tpImp=6): não é permitida operação de entrada (rejeição B25-20)"
            );

            _validationResult.AssertArgumentTrue(
                IsInternalOperationForSimplifiedDanfe(),
                "NF-e com DANFE Simplificado Tipo 2 (tpImp=6): não é permitida operação interestadual ou com o exterior (rejeição B25-20)"
            );

            _validationResult.AssertArgumentTrue(
                _invoice.TargetIssueCode == "1",
                "NF-e com DANFE Simplificado Tipo 2 (tpImp=6): a finalidade deve ser 1-Normal (rejeição B25-20)"
            );

            _validationResult.AssertArgumentTrue(
                _invoice.IsConsumer == 1,
                "NF-e com DANFE Simplificado Tipo 2 (tpImp=6): a operação deve ser destinada a consumidor final (rejeição B25a-10)"
            );

            // A missing presence code counts as Presential, so it passes the presence check and
            // does not require an identified recipient.
            int presenceCode = _invoice.InvoiceConsumerPresenceCode ?? (int)EnumInvoiceConsumerPresenceCode.Presential;
            _validationResult.AssertArgumentTrue(
                presenceCode == (int)EnumInvoiceConsumerPresenceCode.Presential
                    || presenceCode == (int)EnumInvoiceConsumerPresenceCode.NonPresentialWithDelivery
                    || presenceCode == (int)EnumInvoiceConsumerPresenceCode.PresentialOutsideEstablishment,
                "NF-e com DANFE Simplificado Tipo 2 (tpImp=6): o indicador de presença deve ser 1-Presencial, 4-Não presencial com entrega ou 5-Presencial fora do estabelecimento (rejeição B25b-20)"
            );

            // HasIdentifiedRecipient also accepts DocumentNumber, unlike the CNPJ/CPF-only
            // threshold rule for NFC-e.
            if (presenceCode == (int)EnumInvoiceConsumerPresenceCode.NonPresentialWithDelivery) {
                _validationResult.AssertArgumentTrue(
                    HasIdentifiedRecipient(),
                    "NF-e com DANFE Simplificado Tipo 2 (tpImp=6): a operação não presencial (indPres=4) exige a identificação do destinatário (rejeição E01-20)"
                );
            }

            // Any non-blank ReturnAccessKey fails. A key made only of spaces counts as blank.
            _validationResult.AssertArgumentTrue(
                string.IsNullOrWhiteSpace(_invoice.ReturnAccessKey),
                "NF-e com DANFE Simplificado Tipo 2 (tpImp=6): não pode referenciar outros documentos fiscais (rejeição BA01-10)"
            );

            // W01-72 / W17-10
            _validationResult.AssertArgumentTrue(
                _invoice.CompanyFatAddress == null
                    || NfceQrCodeUrlResolver.TryResolve(
                        _invoice.CompanyFatAddress.StateUF,
                        _invoice.Environment,
                        out _,
                        out _),
                "NF-e com DANFE Simplificado Tipo 2 (tpImp=6): a UF do emitente não tem URL de consulta do QR Code configurada (provider de NFC-e)"
            );

            // Each item is checked for vehicle and weapon groups, and the message gives the item's
            // 1-based position.
            if (_invoice.Items != null) {
                int itemCounter = 1;
                foreach (var item in _invoice.Items) {
                    _validationResult.AssertArgumentTrue(
                        item.VehicleInfo == null,
                        $"NF-e com DANFE Simplificado Tipo 2 (tpImp=6): não admite grupo de veículos novos (rejeição J01-10) [nItem: {itemCounter}]"
                    );
                    _validationResult.AssertArgumentTrue(
                        item.WeaponInfo == null || item.WeaponInfo.Count == 0,
                        $"NF-e com DANFE Simplificado Tipo 2 (tpImp=6): não admite grupo de armamentos (rejeição L01-10) [nItem: {itemCounter}]"
                    );
                    itemCounter++;
                }
            }
        }

        /// <summary>
        /// A foreign operation is never internal. When either UF is missing, the operation is
        /// assumed internal, so this rule stays silent.
        /// </summary>
        private bool IsInternalOperationForSimplifiedDanfe() {
            if (_invoice.IsExterior) {
                return false;
            }

            // Dados insuficientes para comparar UFs.
            if (_invoice.BillingAddress == null
                || _invoice.CompanyFatAddress == null
                || string.IsNullOrEmpty(_invoice.BillingAddress.State)
                || string.IsNullOrEmpty(_invoice.CompanyFatAddress.StateUF)) {
                return true;
            }

            // UFs are compared ignoring case, so "sp" and "SP" count as the same state.
            if (string.Equals(_invoice.BillingAddress.State, _invoice.CompanyFatAddress.StateUF, StringComparison.OrdinalIgnoreCase)) {
                return true;
            }

            // Consumidor final presencial com entrega na UF do emitente continua
            // operacao interna.
            if (_invoice.DeliveryAddress != null
                && string.Equals(_invoice.DeliveryAddress.State, _invoice.CompanyFatAddress.StateUF, StringComparison.OrdinalIgnoreCase)
                && _invoice.IsConsumer == 1) {
                return _invoice.InvoiceConsumerPresenceCode.GetValueOrDefault()
                    == (int)EnumInvoiceConsumerPresenceCode.Presential;
            }

            return false;
        }

        /// <summary>
        /// A value made only of whitespace does not identify the recipient. Any one of CNPJ, CPF or
        /// DocumentNumber is enough.
        /// </summary>
        private bool HasIdentifiedRecipient() {
            var person = _invoice.PersonInvoice;
            return person != null
                && (!string.IsNullOrWhiteSpace(person.Cnpj)
                    || !string.IsNullOrWhiteSpace(person.Cpf)
                    || !string.IsNullOrWhiteSpace(person.DocumentNumber));
        }

        /// <summary>
        /// ICMS taxes are grouped by whether the item's CFOP is ST. The sum of each group, with
        /// null counted as 0, must not be negative. For example, taxes of 10 and -15 sum to -5,
        /// which is reported.
        /// </summary>
        protected virtual void ValidateIcmsTot() {
            if (_invoice.Items == null) {
                return;
            }

            List<InvoiceItemTax> icms = new List<InvoiceItemTax>();
            _invoice.Items.Where(x => x.IsCfopST == false).ToList().ForEach(x => icms.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ICMS)));

            _validationResult.AssertArgumentTrue(icms.Sum(c => c.Tax.GetValueOrDefault()) >= 0, "Alíquota informada na matriz fiscal incorreta. Os valores de impostos calculados na nota estão incorretos");

            List<InvoiceItemTax> icmsSt = new List<InvoiceItemTax>();
            _invoice.Items.Where(x => x.IsCfopST == true).ToList().ForEach(x => icmsSt.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ICMS)));

            _validationResult.AssertArgumentTrue(icmsSt.Sum(c => c.Tax.GetValueOrDefault()) >= 0, "Alíquota informada na matriz fiscal incorreta. Os valores de impostos calculados na nota estão incorretos");


        }

        /// <summary>
        /// NFC-e has no carrier group to check. The operation is classified as interstate only when
        /// both UFs are known and differ, ignoring case; otherwise it is internal.
        /// </summary>
        protected virtual void ValidateTransport() {
            if (_invoice.InvoiceModel == EnumInvoiceModel.NFCe)
                return;

            int transactionOperationType = 0;
            if (_invoice.BillingAddress != null && _invoice.CompanyFatAddress != null && !string.IsNullOrEmpty(_invoice.BillingAddress.State) && !string.IsNullOrEmpty(_invoice.CompanyFatAddress.StateUF)) {
                transactionOperationType = (_invoice.BillingAddress.State.ToLower() == _invoice.CompanyFatAddress.StateUF.ToLower() ? (int)TransactionOperationType.Internal : (int)TransactionOperationType.Interstate);
            }
            else {
                transactionOperationType = (int)TransactionOperationType.Internal;
            }

            string carrierNumberPlate;
            // With no carrier document, or the placeholder "0", the method returns before the
            // shipping mode is checked.
            if (_invoice.InvoiceCarrier == null || string.IsNullOrEmpty(_invoice.InvoiceCarrier.CnpjCpf) || _invoice.InvoiceCarrier.CnpjCpf.Equals("0")) {
                return;
            }
            else if (ValidationTools.IsCnpj(_invoice.InvoiceCarrier.CnpjCpf))
            {
                // The carrier document is cut to the length for its type: 14 for a CNPJ, 11
                // otherwise. The cut text is what gets checked against both formats below.
                carrierNumberPlate = _invoice.InvoiceCarrier.CnpjCpf.FormatMaxLength(14);
            }
            else
            {
                carrierNumberPlate = _invoice.InvoiceCarrier.CnpjCpf.FormatMaxLength(11);
            }


            _validationResult.AssertArgumentNotNull(_invoice.InvoiceCarrier, "Informações sobre a entrega obrigatório");
            if (_invoice.InvoiceCarrier == null)
                return;

            // The shipping mode must lie in the range 79 to 82.
            _validationResult.AssertArgumentRange(_invoice.InvoiceCarrier.ShippingTypeID, 79, 82, "Modalidade do frete inválido");

            if (string.IsNullOrEmpty(_invoice.InvoiceCarrier.CnpjCpf) || _invoice.InvoiceCarrier.CnpjCpf.Equals("0")) 
            {
                return;
            }

            _validationResult.AssertArgumentFalse(!ValidationTools.IsCnpj(carrierNumberPlate) && !ValidationTools.IsCpf(carrierNumberPlate), "Documento CNPJ/CPF da transportadora inválido");
            _validationResult.AssertArgumentNotNullEmpty(_invoice.InvoiceCarrier.Name, "Nome da transportadora obrigatório");

            //Quando a operação é interestadual, os dados do veículo de transporte NÃO devem ser informados nem na Transportadora nem no Grupo Veiculo
            _validationResult.AssertStateFalse(transactionOperationType == (int)TransactionOperationType.Interstate && (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.VehiclePlate) || !string.IsNullOrEmpty(_invoice.InvoiceCarrier.VehicleState)), "Em operações interestaduais, não devem ser informados os dados do veículo utilizado para transporte pela transportadora");
        }

        /// <summary>
        /// Applies only to NF-e, which must have a payment list, even an empty one.
        /// </summary>
        protected virtual void ValidatePayment() {
            if (_invoice.InvoiceModel != EnumInvoiceModel.NFe)
                return;

            _validationResult.AssertArgumentNotNull(_invoice.Payments, "Informações sobre pagamento obrigatório");
            if (_invoice.Payments == null)
                return;

            //Atualmente só é permitido pagamento caso exista, nos outros casos deve estar zerado:
            //Obs.: Processo automatizado onde é descontado juros/descontos/parcelas AUT-1359

            _validationResult.AssertArgumentFalse((_invoice.Payments.Count > 0 || _invoice.Duplicates.Count > 0) && (_invoice.TargetIssueCode == "3" || _invoice.TargetIssueCode == "4") && !_invoice.IsImported.GetValueOrDefault(), "Atenção! Para esse tipo de nota, não deve ser informado pagamento");
        }

        /// <summary>
        /// Links are optional, and an empty or null list returns at once. Once present, the model
        /// must be NF-e or NFC-e and the count must not exceed 99. The early return already
        /// guarantees a count of at least 1.
        /// </summary>
        protected virtual void ValidatePaymentTransactionLinks() {
            var paymentTransactionLinks = _invoice.PaymentTransactionLinks;
            if (paymentTransactionLinks == null || paymentTransactionLinks.Count == 0) {
                return;
            }

            _validationResult.AssertArgumentTrue(
                _invoice.InvoiceModel == EnumInvoiceModel.NFe || _invoice.InvoiceModel == EnumInvoiceModel.NFCe,
                "Grupo de vinculação com a transação de pagamento (gPgtoVinc) disponível apenas para NF-e e NFC-e");

            _validationResult.AssertArgumentRange(
                paymentTransactionLinks.Count,
                1,
                99,
                "Grupo de vinculação com a transação de pagamento (gPgto) deve ter de 1 a 99 ocorrências");

            // nPagList is indexed in step with the links, so position i gives the nPag of link i
            // in both the range check and the message suffix.
            var nPagList = PaymentTransactionLink.ResolveNPag(paymentTransactionLinks);

            for (int i = 0; i < paymentTransactionLinks.Count; i++) {
                // Null entries are reported by their 1-based position. Their nPag and detail
                // checks are skipped.
                if (paymentTransactionLinks[i] == null) {
                    _validationResult.AddMessage($"Dados da transação de pagamento (gPgto) obrigatórios [posição: {i + 1}]");
                    continue;
                }

                _validationResult.AssertArgumentRange(
                    nPagList[i],
                    1,
                    999,
                    $"Numerador do pagamento (nPag) deve estar entre 1 e 999 [nPag: {nPagList[i]}]");

                // The per-link field rules are delegated to ValidationPaymentTransactionLink. Each
                // message from it is tagged with that link's nPag.
                ValidationPaymentTransactionLink.Validate(
                    _validationResult,
                    paymentTransactionLinks[i],
                    $" [nPag: {nPagList[i]}]");
            }

            // Rejeição 215 (XSD da SEFAZ): nPag e idTransacao não podem se repetir no grupo gPgtoVinc
            _validationResult.AssertArgumentFalse(
                nPagList.GroupBy(x => x).Any(g => g.Count() > 1),
                "Rejeição 215: Falha no esquema XML (atributo nPag duplicado no grupo gPgtoVinc)");

            // Duplicate transaction ids are compared in their formatted form, and only among
            // non-null links.
            _validationResult.AssertArgumentFalse(
                paymentTransactionLinks.Where(x => x != null).GroupBy(x => x.IdTransacaoFormatted).Any(g => g.Count() > 1),
                "Rejeição 215: Falha no esquema XML (atributo idTransacao duplicado no grupo gPgtoVinc)");
        }

        /// <summary>
        /// A null protocol gets a message about sending first. An empty protocol string is caught
        /// by the NotNullEmpty assertion.
        /// </summary>
        protected virtual void ValidateProtocol() {

            if (_invoice.Protocol == null) {
                _validationResult.AddMessage("Protocolo de envio obrigatório. Certifique-se de que a nota foi enviada com sucesso antes de consultar.");
                return;
            }
            _validationResult.AssertArgumentNotNullEmpty(_invoice.Protocol, "Protocolo de envio obrigatório");
        }

        /// <summary>
        /// Only an NFC-e may omit the recipient. When both CNPJ and CPF are empty it is treated as
        /// an anonymous sale, and the recipient checks are skipped. CNPJ takes priority over CPF
        /// when both are present.
        /// </summary>
        private bool IsRecipient() {
            if (_invoice.PersonInvoice == null) {
                return false;
            }

            if (_invoice.InvoiceModel == EnumInvoiceModel.NFCe && string.IsNullOrEmpty(string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) ? _invoice.PersonInvoice.Cpf : _invoice.PersonInvoice.Cnpj)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A recipient counts as foreign when the invoice is flagged IsExterior or the billing
        /// state is "EX", ignoring case.
        /// </summary>
        private bool IsExteriorRecipient() {
            return _invoice.IsExterior || string.Equals(_invoice.BillingAddress?.State, ExteriorState, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A delivery group needs a recipient, a billing address and a delivery address.
        /// </summary>
        private bool IsDelivery() {
            if (_invoice.PersonInvoice == null || _invoice.BillingAddress == null || _invoice.DeliveryAddress == null) {
                return false;
            }

            // A document counts here when it is non-null, even if it is empty.
            if (_invoice.PersonInvoice.Cnpj != null || _invoice.PersonInvoice.Cpf != null) {
                // A null delivery field takes the billing value, so only a filled field that
                // differs counts. For example, billing number "10" against delivery number "12"
                // returns true, while a null delivery number matches.
                if (!string.Equals(_invoice.BillingAddress.Address, (_invoice.DeliveryAddress.Address ?? _invoice.BillingAddress.Address), StringComparison.CurrentCultureIgnoreCase) ||
                    !string.Equals(_invoice.BillingAddress.Number, (_invoice.DeliveryAddress.Number ?? _invoice.BillingAddress.Number), StringComparison.CurrentCultureIgnoreCase) || 
                    !string.Equals(_invoice.BillingAddress.Complement, (_invoice.DeliveryAddress.Complement ?? _invoice.BillingAddress.Complement), StringComparison.CurrentCultureIgnoreCase)) {

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Normalises the invoice in place before validation. It creates missing recipient, carrier
        /// and item objects, so the later checks can read their fields without null tests.
        /// </summary>
        private void FixDocument() {
            if (_invoice.Company == null) {
                // This message is added before Invoice() tests isValid, and the method returns so
                // that the next line does not dereference a null Company.
                _validationResult.AddMessage("Informações do emitente não podem ser nulas");
                return;
            }
            _invoice.Company.Cnpj = _invoice.Company.Cnpj.FixCnpjCpf();

            if (_invoice.PersonInvoice == null) {
                _invoice.PersonInvoice = new PersonInvoice();
            }

            // Documents of a foreign recipient are kept as given, because foreign identifiers need
            // not follow CNPJ/CPF punctuation.
            _invoice.PersonInvoice.Cnpj = _invoice.IsExterior == true ? _invoice.PersonInvoice?.Cnpj : _invoice.PersonInvoice?.Cnpj.FixCnpjCpf();
            _invoice.PersonInvoice.Cpf = _invoice.IsExterior == true ? _invoice.PersonInvoice?.Cnpj : _invoice.PersonInvoice?.Cpf.FixCnpjCpf();

            if (_invoice.InvoiceCarrier == null) {
                _invoice.InvoiceCarrier = new InvoiceCarrier();
            }

            _invoice.InvoiceCarrier.CnpjCpf = _invoice.InvoiceCarrier?.CnpjCpf.FixCnpjCpf();

            // The delivery and pickup documents are formatted the same way as the recipient's, so
            // they are checked by digits alone.
            _invoice.DeliveryCnpjCpf = _invoice.DeliveryCnpjCpf.FixCnpjCpf();
            _invoice.RemoveCnpjCpf = _invoice.RemoveCnpjCpf.FixCnpjCpf();

            if (_invoice.Items == null) {
                _invoice.Items = new List<InvoiceItem>();
            }

            // Line breaks in item names become single spaces. "\r\n" is replaced first, so one
            // Windows line break gives one space rather than two.
            _invoice.Items?.ForEach(x => {
                if (!string.IsNullOrEmpty(x.Item?.Name)) {
                    x.Item.Name = x.Item.Name.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
                }
            });

        }

        // Preenche ItemUnit a partir dos elementos uCom/uTrib do XML da NFe
        private void PopulateItemUnitFromXml(InvoiceItem item, XmlNode itemNode)
        {
            // Missing input leaves the item unchanged.
            if (itemNode == null || item == null)
            {
                return;
            }

            // local-name() matching ignores the NF-e namespace. The first matching descendant of
            // the det node is used.
            XmlNode uComNode = itemNode.SelectSingleNode(".//*[local-name()='uCom']");
            XmlNode uTribNode = itemNode.SelectSingleNode(".//*[local-name()='uTrib']");

            if (uComNode != null || uTribNode != null)
            {
                // The commercial unit (uCom) takes priority over the taxable unit (uTrib), and its
                // code is also used as the unit name.
                string rawCode = uComNode?.InnerText ?? uTribNode?.InnerText ?? "UN";
                string unitCode = rawCode;

                // An existing unit that already has a code is kept. Only a null unit, or one with
                // an empty code, takes the code from the XML.
                if (item.ItemUnit == null)
                {
                    item.ItemUnit = new ItemUnit
                    {
                        Code = unitCode,
                        Name = unitCode,
                        IsPreDefined = false
                    };
                }
                else if (string.IsNullOrEmpty(item.ItemUnit.Code))
                {
                    item.ItemUnit.Code = unitCode;
                    item.ItemUnit.Name = unitCode;
                }
            }
            else if (item.ItemUnit == null)
            {
                // With neither element present, only a null unit is replaced by the "UN" default.
                // An existing unit is left as it is.
                item.ItemUnit = new ItemUnit
                {
                    Code = "UN",
                    Name = "Unidade",
                    IsPreDefined = false
                };
            }
        }

        // Monta um InvoiceItem a partir de um nó <det> do XML
        private InvoiceItem ParseInvoiceItemFromXml(XmlNode itemNode)
        {
            // Builds one item from the fields found under a det node. Fields that are absent stay
            // null or zero.
            var parsedItem = new InvoiceItem();

            XmlNode cProdNode = itemNode.SelectSingleNode(".//*[local-name()='cProd']");
            XmlNode xProdNode = itemNode.SelectSingleNode(".//*[local-name()='xProd']");
            XmlNode ncmNode = itemNode.SelectSingleNode(".//*[local-name()='NCM']");
            XmlNode cfopNode = itemNode.SelectSingleNode(".//*[local-name()='CFOP']");
            XmlNode qComNode = itemNode.SelectSingleNode(".//*[local-name()='qCom']");
            XmlNode vUnComNode = itemNode.SelectSingleNode(".//*[local-name()='vUnCom']");

            parsedItem.InternalCode = cProdNode?.InnerText;
            if (parsedItem.Item == null)
            {
                parsedItem.Item = new Item();
            }
            parsedItem.Item.Name = xProdNode?.InnerText;
            parsedItem.NcmCode = ncmNode?.InnerText;
            parsedItem.TaxCfopCode = cfopNode?.InnerText;

            // Quantity and unit value are set only when the text parses as a double. Otherwise
            // they keep the defaults of a new InvoiceItem.
            if (double.TryParse(qComNode?.InnerText, out var amount))
            {
                parsedItem.Amount = amount;
            }

            if (double.TryParse(vUnComNode?.InnerText, out var unitValue))
            {
                parsedItem.Value = unitValue;
            }

            // Called last, so the unit is filled after the other fields are read.
            PopulateItemUnitFromXml(parsedItem, itemNode);

            return parsedItem;
        }

        // Importa uma NFe a partir do conteúdo XML
        public Invoice ImportInvoiceFromXml(string xmlContent)
        {
            // Produces an Invoice with only items filled from the XML. The other invoice fields
            // stay at the defaults of new Invoice().
            var invoice = new Invoice();

            var xmlDocument = new XmlDocument();
            // With no resolver, external resources that the document refers to are not fetched
            // while it loads.
            xmlDocument.XmlResolver = null;
            // Malformed XML throws from LoadXml and reaches the caller. No invoice is returned in
            // that case.
            xmlDocument.LoadXml(xmlContent);

            // The IsImported flag changes validation later: ValidateItem then gives items a
            // default unit, and ValidatePayment allows payments for purpose codes "3" and "4".
            invoice.IsImported = true;

            // Every det element in the document, at any depth, becomes one item, in document
            // order.
            XmlNodeList itemNodes = xmlDocument.SelectNodes("//*[local-name()='det']");

            if (itemNodes != null)
            {
                invoice.Items = new List<InvoiceItem>();

                foreach (XmlNode itemNode in itemNodes)
                {
                    var parsedItem = ParseInvoiceItemFromXml(itemNode);

                    // Any item still left without a unit gets the same "UN" default, so every
                    // imported item has a unit.
                    if (parsedItem.ItemUnit == null)
                    {
                        parsedItem.ItemUnit = new ItemUnit
                        {
                            Code = "UN",
                            Name = "Unidade",
                            IsPreDefined = false
                        };
                    }

                    invoice.Items.Add(parsedItem);
                }
            }

            return invoice;
        }
    }
}
