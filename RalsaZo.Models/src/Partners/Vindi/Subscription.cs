/*
 * Plain data shapes for a partner's recurring billing. A Subscription points to its Plan, which
 * lists PlanItem entries, and to a CurrentPeriod for the running billing cycle. Phone is a
 * standalone contact shape. No logic runs here; these classes only carry values between partner
 * calls and the rest of the program. Numbers and flags are nullable, so an unset field stays null
 * instead of reading as 0 or false. Every timestamp is kept as a raw string that is never parsed
 * or checked here.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Vindi
{
    /// <summary>
    /// https://atendimento.vindi.com.br/pt-br/articles/9473107-como-utilizar-a-api-de-assinatura
    /// </summary>
    public class Subscription
    {
        public int? id { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Kept as text like every other date in this file, so any format check or conversion to
        /// DateTime must happen in the code that reads it.
        /// </summary>
        public string start_at { get; set; }
        public string end_at { get; set; }
        public string next_billing_at { get; set; }
        public string overdue_since { get; set; }
        public string code { get; set; }
        public string cancel_at { get; set; }
        /// <summary>
        /// Subscription repeats the Plan's interval, trigger, cycle and installment fields, so the
        /// two objects can hold different values; nothing in these classes keeps them in step.
        /// </summary>
        public string interval { get; set; }
        public int? interval_count { get; set; }
        public string billing_trigger_type { get; set; }
        public int? billing_trigger_day { get; set; }
        public int? billing_cycles { get; set; }
        public int? installments { get; set; }
        public bool? invoice_split { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public Customer customer { get; set; }
        public Plan plan { get; set; }
        public List<ProductItem> product_items { get; set; }
        public PaymentMethod payment_method { get; set; }
        public CurrentPeriod current_period { get; set; }
        public PaymentProfile payment_profile { get; set; }
    }

    public class Phone
    {
        public string phone_type { get; set; }
        public string number { get; set; }
        public string extension { get; set; }
    }

    /// <summary>
    /// https://atendimento.vindi.com.br/pt-br/articles/8809394-como-utilizar-a-api-de-planos
    /// </summary>
    public class Plan
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string interval { get; set; }
        public int? interval_count { get; set; }
        public string billing_trigger_type { get; set; }
        public int? billing_trigger_day { get; set; }
        public int? billing_cycles { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int? installments { get; set; }
        public bool? invoice_split { get; set; }
        public string status { get; set; }
        public List<PlanItem> plan_items { get; set; }
    }

    public class PlanItem
    {
        public int? id { get; set; }
        public int? cycles { get; set; }
        public int? product_id { get; set; }
        public int? _destroy { get; set; }
    }
    public class CurrentPeriod
    {
        public int? id { get; set; }
        public string billing_at { get; set; }
        public int? cycle { get; set; }
        public string start_at { get; set; }
        public string end_at { get; set; }
        public int? duration { get; set; }
    }
}
