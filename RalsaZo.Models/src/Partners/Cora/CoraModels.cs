/*
 * Cora partner models: an access token that tracks its own expiry, authorization and error
 * replies, and the request, stored and response forms of a billet with its customer, services,
 * payment terms and payment options. CoraAccessToken is the only type with logic. Assigning
 * expires_in or refresh_expires_in stamps an absolute expiry from the local clock, and the two
 * Is…Expired properties compare that expiry with DateTime.Now. Several constructors create nested
 * objects up front so callers can fill sub-fields without null checks. Money amounts are int.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Cora
{
    public class CoraAccessToken
    {
        /// <summary>
        /// An expiry date that is never set stays DateTime.MinValue, so IsTokenExpired reads true
        /// for a token built without expires_in. Each date is written both by its seconds setter
        /// and by its own setter, so whichever assignment comes last wins.
        /// </summary>
        private DateTime _expireDate;
        private DateTime _expireRefreshDate;
        private int _expiresIn;
        private int _refreshExpiresIn;

        public string access_token { get; set; }
        /// <summary>
        /// Assignment also sets ExpireDate to the local time of that assignment plus the given
        /// seconds. For example, expires_in 300 set at 10:00:00 gives 10:05:00. The stamp marks
        /// when the value was assigned, not when the token was issued.
        /// </summary>
        public int expires_in
        {
            get => _expiresIn; set
            {
                _expiresIn = value;
                _expireDate = DateTime.Now.AddSeconds(value);
            }
        }

        /// <summary>
        /// A direct set overrides the value computed from expires_in. When restoring a stored
        /// token, assign this after expires_in, because a later expires_in assignment recomputes it
        /// from the current time.
        /// </summary>
        public DateTime ExpireDate
        {
            get => _expireDate;
            set
            {
                _expireDate = value;
            }
        }

        /// <summary>
        /// Same stamping as expires_in, applied to ExpireRefreshDate. A value of zero stamps the
        /// current time, which IsRefreshTokenExpired treats as never expiring.
        /// </summary>
        public int refresh_expires_in
        {
            get => _refreshExpiresIn; set
            {
                _refreshExpiresIn = value;
                _expireRefreshDate = DateTime.Now.AddSeconds(value);
            }
        }

        public DateTime ExpireRefreshDate
        {
            get => _expireRefreshDate;
            set
            {
                _expireRefreshDate = value;
            }
        }

        public string refresh_token { get; set; }
        public string token_type { get; set; }
        public int NotBeforePolicy { get; set; }
        public string session_state { get; set; }
        public string scope { get; set; }

        /// <summary>
        /// Uses total minutes of the difference, so any time past expiry reads true.
        /// </summary>
        public bool IsTokenExpired { get => DateTime.Now.Subtract(ExpireDate).TotalMinutes > 0; }
        /// <summary>
        /// Zero in refresh_expires_in returns false before any date is checked. Otherwise, with
        /// refresh_expires_in 1800 set at 10:00:00, a read at 10:30:01 gives a difference of about
        /// 0.017 minutes, which is above zero, so it reads true.
        /// </summary>
        public bool IsRefreshTokenExpired
        {
            get
            {
                if(refresh_expires_in == 0)
                {
                    return false;
                }

                // Uses the same total-minutes test as IsTokenExpired.
                return DateTime.Now.Subtract(ExpireRefreshDate).TotalMinutes > 0;
            }
        }
    }

    public class CoraTokenInvalid
    {
        public string error { get; set; }
        public string error_description { get; set; }
    }

    /// <summary>
    /// Install record with an active flag, an install id and a CoraAccessToken2. The constructor
    /// creates the token object so its fields can be set without a null check.
    /// </summary>
    public class Item
    {
        public Item()
        { 
            CoraAccessToken = new CoraAccessToken2();
        }

        public bool IsActive { get; set; }
        public int InstallId { get; set; }
        public CoraAccessToken2 CoraAccessToken { get; set; }
    }

    /// <summary>
    /// Holds only the three lifetime integers, with no token strings and none of CoraAccessToken's
    /// expiry logic.
    /// </summary>
    public class CoraAccessToken2
    {
        public int expires_in { get; set; }
        public int refresh_expires_in { get; set; }
        public int NotBeforePolicy { get; set; }
    }

    /// <summary>
    /// Item is created on construction, so a new response has a non-null Item even when success is
    /// false, until someone assigns null.
    /// </summary>
    public class CoraAuthorizationResponse
    {
        public CoraAuthorizationResponse()
        {
            Item = new Item();
        }

        public Item Item { get; set; }
        public bool success { get; set; }
    }

    public class Document
    {
        /// <summary>
        /// Número do documento do cliente (CPF/ CNPJ)
        /// </summary>
        public string identity { get; set; }
        /// <summary>
        /// Tipo de documento do cliente (CPF ou CNPJ)
        /// </summary>
        public string type { get; set; }
    }

    public class Customer
    {
        /// <summary>
        /// Creates document and address up front; these defaults last only until the property is
        /// reassigned, and assigning null replaces them.
        /// </summary>
        public Customer()
        {
            document = new Document();
            address = new Address();
        }
        /// <summary>
        /// Nome do cliente
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }
        public Document document { get; set; }
        public Address address { get; set; }
    }

    public class Service
    {
        public string name { get; set; }
        public string description { get; set; }
        /// <summary>
        /// An int, like the other Cora amounts, so a fractional value cannot be stored.
        /// </summary>
        public int amount { get; set; }
    }


    public class Fine
    {
        public int amount { get; set; }
    }
    public class Interest
    {
        /// <summary>
        /// The only non-integer value in the billet terms, sitting beside Fine's int amount.
        /// </summary>
        public double rate { get; set; }
    }
    public class PaymentTerms
    {
        public PaymentTerms()
        {
            fine = new Fine();
            interest = new Interest();
        }
        /// <summary>
        /// A plain string, so its format is whatever the caller writes; nothing here parses or
        /// checks it.
        /// </summary>
        public string due_date { get; set; }
        public Fine fine { get; set; }
        public Interest interest { get; set; }
    }

    public class SendCoraBillet
    {
        /// <summary>
        /// Creates the customer, the payment terms and an empty services list, but payment_forms
        /// stays null until assigned.
        /// </summary>
        public SendCoraBillet()
        {
            customer = new Customer();
            payment_terms = new PaymentTerms();
            services = new List<Service>();
        }
        /// <summary>
        /// Identificador da transação para controle por parte da empresa
        /// </summary>
        public string code { get; set; }
        public Customer customer { get; set; }
        public List<Service> services { get; set; }
        public PaymentTerms payment_terms { get; set; }
        public List<string> payment_forms { get; set; }
    }

    public class BankSlip
    {
        /// <summary>
        /// Código de Barras da boleto
        /// </summary>
        public string barcode { get; set; }
        /// <summary>
        /// linha digitável boleto
        /// </summary>
        public string digitable { get; set; }
        public bool registered { get; set; }
        /// <summary>
        /// Endereço para acesso do PDF do boleto
        /// </summary>
        public string url { get; set; }
    }

    public class PaymentOptions
    {
        public BankSlip bank_slip { get; set; }
    }

    /// <summary>
    /// Shares its name with Beblue's Payment; code importing both namespaces must qualify it.
    /// </summary>
    public class Payment
    {
        public string id { get; set; }
        public string status { get; set; }
        public DateTime created_at { get; set; }
        public DateTime finalized_at { get; set; }
        public int total_paid { get; set; }
        public string method { get; set; }
        public int order { get; set; }
        public int interest { get; set; }
        public int fine { get; set; }
    }

    public class BilletCora
    {
        /// <summary>
        /// Creates every nested object and list, so a new BilletCora starts with empty collections
        /// rather than null ones.
        /// </summary>
        public BilletCora()
        {
            customer = new Customer();
            payment_terms = new PaymentTerms();
            services = new List<Service>();
            payment_options = new PaymentOptions();
            payments = new List<Payment>();
        }
        /// <summary>
        /// Identificador único do boleto
        /// </summary>
        public string id { get; set; }
        public string status { get; set; }
        public DateTime created_at { get; set; }
        public int total_amount { get; set; }
        public int total_paid { get; set; }
        public string occurrence_date { get; set; }
        /// <summary>
        /// Identificador da transação para controle por parte da empresa
        /// </summary>
        public string code { get; set; }
        public Customer customer { get; set; }
        public List<Service> services { get; set; }
        public PaymentTerms payment_terms { get; set; }
        public PaymentOptions payment_options { get; set; }
        public List<Payment> payments { get; set; }
    }

    public class DocumentResponse
    {
        /// <summary>
        /// Número do documento do cliente (CPF/ CNPJ)
        /// </summary>
        public string identity { get; set; }
        /// <summary>
        /// Tipo de documento do cliente (CPF ou CNPJ)
        /// </summary>
        public string type { get; set; }
    }

    public class CustomerResponse
    {
        /// <summary>
        /// Creates the document and address response objects. telephone and code are typed object,
        /// so their runtime type depends on what gets assigned.
        /// </summary>
        public CustomerResponse()
        {
            document = new DocumentResponse();
            address = new AddressResponse();
        }
        /// <summary>
        /// Nome do cliente
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }
        /// <summary>
        /// Telefone
        /// </summary>
        public object telephone { get; set; }
        public DocumentResponse document { get; set; }
        public AddressResponse address { get; set; }
        /// <summary>
        /// Identificador da transação para controle por parte da empresa
        /// </summary>
        public object code { get; set; }
    }

    public class PaymentTermsResponse
    {
        public string due_date { get; set; }
        /// <summary>
        /// fine and interest are object here, unlike the typed Fine and Interest in PaymentTerms.
        /// </summary>
        public object fine { get; set; }
        public object interest { get; set; }
    }

    public class BankSlipResponse
    {
        /// <summary>
        /// Código de Barras da boleto
        /// </summary>
        public string barcode { get; set; }
        /// <summary>
        /// linha digitável boleto
        /// </summary>
        public string digitable { get; set; }
        public bool registered { get; set; }
        /// <summary>
        /// Endereço para acesso do PDF do boleto
        /// </summary>
        public string url { get; set; }
    }

    public class PaymentOptionsResponse
    {
        public PaymentOptionsResponse()
        {
            // Holds a BankSlip, not a BankSlipResponse; the two have the same members.
            bank_slip = new BankSlip();
        }

        public BankSlip bank_slip { get; set; }
    }

    public class CoraBilletResponse
    {
        /// <summary>
        /// Creates services, payment terms, payment options and an empty payments list, but
        /// customer stays null until assigned.
        /// </summary>
        public CoraBilletResponse()
        {
            services = new List<Service>();
            payment_terms = new PaymentTerms();
            payment_options = new PaymentOptionsResponse();
            payments = new List<object>();

        }
        /// <summary>
        /// Identificador único do boleto
        /// </summary>
        public string id { get; set; }
        public string status { get; set; }
        public DateTime created_at { get; set; }
        public int total_amount { get; set; }
        public int total_paid { get; set; }
        public object occurrence_date { get; set; }
        /// <summary>
        /// Identificador da transação para controle por parte da empresa
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// customer and payment_terms use the typed Customer and PaymentTerms rather than the
        /// Response variants, and payments holds plain object entries, not Payment.
        /// </summary>
        public Customer customer { get; set; }
        public List<Service> services { get; set; }
        public PaymentTerms payment_terms { get; set; }
        public PaymentOptionsResponse payment_options { get; set; }
        public List<object> payments { get; set; }
    }

    public class CoraCancelBillet
    {
        /// <summary>
        /// Identificador o Boleto 
        /// </summary>
        public string code { get; set; }
        public string message { get; set; }
    }
}
