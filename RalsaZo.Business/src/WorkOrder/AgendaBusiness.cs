/*
 * Builds the calendar events shown in an agenda view and saves agenda entries, emailing guest
 * clients when an entry is saved. Holidays come from the Google Calendar events API and are cached
 * in Redis for a day. User agenda entries, payables, receivables, sale-order deliveries and
 * purchase-order deliveries are each loaded from their own data or business layer and mapped into
 * ScheduleEvent objects with fixed colours and CSS class names. GetSchedules picks one source by
 * type, or merges all of them. SaveAgenda and SaveSchedule write through AgendaDataAccess and then
 * call SendEmails, which fills HTML templates with event and company data and sends one message
 * per guest.
 */
using RalsaZo.Business.Financial;
using RalsaZo.Business.Stock;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.WorkOrder;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners.Google;
using RalsaZo.Models.Person;
using RalsaZo.Models.Stock;
using RalsaZo.Models.WorkOrder;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.WorkOrder
{
    public class AgendaBusiness
    {
        /// <summary>
        /// Every data-access and business object created here receives this value, and the email
        /// code reads its SourceId, ClientId and Domain from it.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        public AgendaBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// With forceClearCache false, a cached list is returned without any HTTP call; with true,
        /// the cache read is skipped and the stored list is replaced.
        /// </summary>
        public List<ScheduleEvent> GetHolidays(bool forceClearCache = false)
        {
            List<ScheduleEvent> list;
            string key = "Schedule_Holidays";

            //Retorna lista de feriados em cache
            if (!forceClearCache)
            {
                // A null result means nothing is cached under this key, so the method falls
                // through and fetches from the API.
                list = RedisHelper.GetCache<List<ScheduleEvent>>(logger, key);

                if (list != null)
                {
                    return list;
                }
            }

            //Monta cliente e requisição
            string calendarApiUrl = RalsaZo.Library.Configuration.GetString("Google:Calendar:ApiUrl");
            string calendarApiKey = RalsaZo.Library.Configuration.GetString("Google:Calendar:ApiKey");
            // The base URL and API key come from configuration, and the path selects the public
            // Brazilian holiday calendar's events endpoint.
            var client = new RestClient(new RestClientOptions($"{calendarApiUrl}pt_BR.brazilian%23holiday%40group.v.calendar.google.com/events?key={calendarApiKey}") { MaxTimeout = -1 });
            var request = new RestRequest("", Method.Get);

            //Executa requisição, deserializa resposta e monta lista de retorno
            var result = client.Execute<CalendarEvents>(request);
            list = new List<ScheduleEvent>();
            // Holidays are all-day entries, so start.date holds only a date string, and
            // DateTime.Parse gives midnight of that day. The entries are marked non-editable so
            // the calendar cannot move them.
            result.Data.items.ForEach(item =>
            {
                list.Add(new ScheduleEvent
                {
                    id = item.id,
                    title = item.summary,
                    start = DateTime.Parse(item.start.date),
                    allDay = true,
                    editable = false,
                    backgroundColor = "#ff5a5a",
                    borderColor = "#cb0202"
                });
            });

            //Armazena lista em cache por 24 horas
            RedisHelper.SetCache(logger, key, list, TimeSpan.FromHours(24));

            return list;
        }

        /// <summary>
        /// start and end are passed to every source as its date filter, but userID and showAll only
        /// affect agenda entries. Any type not handled below gives an empty list rather than an
        /// error.
        /// </summary>
        public List<ScheduleEvent> GetSchedules(AgendaTypesEnum type, int userID, DateTime? start = null, DateTime? end = null, bool showAll = false)
        {
            switch (type)
            {
                case AgendaTypesEnum.ShowAll:
                    return GetShowAllEvent(userID, start, end, showAll);

                case AgendaTypesEnum.Schedule:
                    return GetScheduleEventList(userID, start, end, showAll);

                case AgendaTypesEnum.Payable:
                    return GetPayableEventList(start, end);

                case AgendaTypesEnum.Receivable:
                    return GetReceivableEventList(start, end);

                case AgendaTypesEnum.Sales:
                    return GetSaleOrderQueryEventList(start, end);

                case AgendaTypesEnum.Purchases:
                    return GetPurchaseOrderQueryEventList(start, end);

                default:
                    return new List<ScheduleEvent>();
            }
        }

        /// <summary>
        /// Each source builds its own list, so the same-day stacking done inside each source never
        /// looks at the other sources. A payable and a sale on the same day can therefore share a
        /// time slot.
        /// </summary>
        List<ScheduleEvent> GetShowAllEvent(int userID, DateTime? start = null, DateTime? end = null, bool showAll = false)
        {
            List<ScheduleEvent> list = new List<ScheduleEvent>();
            list.AddRange(GetScheduleEventList(userID, start, end, showAll));
            list.AddRange(GetPayableEventList(start, end));
            list.AddRange(GetReceivableEventList(start, end));
            list.AddRange(GetSaleOrderQueryEventList(start, end));
            list.AddRange(GetPurchaseOrderQueryEventList(start, end));
            return list;
        }

        /// <summary>
        /// Converts every agenda row for the user within the optional range into a calendar event
        /// with the "schedule" class.
        /// </summary>
        List<ScheduleEvent> GetScheduleEventList(int userID, DateTime? start = null, DateTime? end = null, bool showAll = false)
        {
            var list = new List<ScheduleEvent>();
            var agendaList = new AgendaDataAccess(installAttributes, logger).ListByUserId(userID, start, end, showAll);

            if (!agendaList.Any())
            {
                return list;
            }

            agendaList.ForEach(a => list.Add(CreateScheduleEventFromAgenda(a)));
            return list;
        }

        List<ScheduleEvent> GetPayableEventList(DateTime? start = null, DateTime? end = null)
        {
            var list = new List<ScheduleEvent>();
            // Page 1 with size int.MaxValue asks for every matching payable in a single page,
            // filtered by due date.
            var page = new FinancialEventBusiness(installAttributes, logger).GetPayablePagedList(1, int.MaxValue, dueDateFrom: start, dueDateTo: end);

            if (!page.Items.Any())
            {
                return list;
            }

            // For each payable, the list is searched for the first event already added on the same
            // calendar day, and its start is passed as maxDate. The first payable on a day
            // therefore starts at 00:00, and one that follows on that day starts at 01:30, 1.5
            // hours after that first match.
            page.Items.ForEach(a => list.Add(CreateScheduleEventFromFinancialEvent(a, list.FirstOrDefault(x => x.start.HasValue && x.start.Value.Date.Year == a.Date.Year && x.start.Value.Date.Month == a.Date.Month && x.start.Value.Date.Day == a.Date.Day)?.start)));
            return list;
        }

        List<ScheduleEvent> GetReceivableEventList(DateTime? start = null, DateTime? end = null)
        {
            var list = new List<ScheduleEvent>();
            // Same single-page fetch as payables, but for receivables filtered by due date.
            var page = new FinancialEventBusiness(installAttributes, logger).GetReceivablePagedList(1, int.MaxValue, dueDateFrom: start, dueDateTo: end);

            if (!page.Items.Any())
            {
                return list;
            }

            // Same-day placement works as for payables: the first match on the day sets the base,
            // and the new event is placed 1.5 hours after it.
            page.Items.ForEach(a => list.Add(CreateScheduleEventFromFinancialEvent(a, list.FirstOrDefault(x => x.start.HasValue && x.start.Value.Date.Year == a.Date.Year && x.start.Value.Date.Month == a.Date.Month && x.start.Value.Date.Day == a.Date.Day)?.start)));
            return list;
        }

        List<ScheduleEvent> GetSaleOrderQueryEventList(DateTime? start = null, DateTime? end = null)
        {
            var list = new List<ScheduleEvent>();
            // Sale orders are filtered by delivery date, not creation date, and all of them are
            // fetched in one page.
            var page = new SaleOrderQueryBusiness(installAttributes, logger).GetPagedList(1, int.MaxValue, deliveryDateFrom: start, deliveryDateTo: end);

            if (!page.Items.Any())
            {
                return list;
            }

            // Matches on DeliveryDate's day to choose a start 1.5 hours after the first sale
            // already placed on that day.
            page.Items.ForEach(a => list.Add(CreateScheduleEventFromSaleOrderQuery(a, list.FirstOrDefault(x => x.start.HasValue && x.start.Value.Date.Year == a.DeliveryDate.Year && x.start.Value.Date.Month == a.DeliveryDate.Month && x.start.Value.Date.Day == a.DeliveryDate.Day)?.start)));
            return list;
        }

        List<ScheduleEvent> GetPurchaseOrderQueryEventList(DateTime? start = null, DateTime? end = null)
        {
            var list = new List<ScheduleEvent>();
            // Purchase orders are also filtered by delivery date and fetched in one page.
            var page = new PurchaseOrderQueryBusiness(installAttributes, logger).GetPagedList(1, int.MaxValue, deliveryDateFrom: start, deliveryDateTo: end);

            if (!page.Items.Any())
            {
                return list;
            }

            // Same delivery-date stacking as sales, kept separate from the sales list.
            page.Items.ForEach(a => list.Add(CreateScheduleEventFromPurchaseOrderQuery(a, list.FirstOrDefault(x => x.start.HasValue && x.start.Value.Date.Year == a.DeliveryDate.Year && x.start.Value.Date.Month == a.DeliveryDate.Month && x.start.Value.Date.Day == a.DeliveryDate.Day)?.start)));
            return list;
        }

        /// <summary>
        /// An id that is not a number returns null, and nothing is saved or emailed. An id of 0 or
        /// less inserts a new row, and a positive id updates the whole row. Emails are built from
        /// the incoming event, not from the stored row that is returned.
        /// </summary>
        public ScheduleEvent SaveAgenda(ScheduleEvent scheduleEvent)
        {
            if (!long.TryParse(scheduleEvent.id, out long agendaID))
            {
                return null;
            }

            var dataAccess = new AgendaDataAccess(installAttributes, logger);
            var returnAgenda = agendaID > 0 ? dataAccess.Update(scheduleEvent) : dataAccess.Insert(scheduleEvent);
            SendEmails(scheduleEvent);
            return CreateScheduleEventFromAgenda(returnAgenda);
        }

        public ScheduleEvent SaveSchedule(ScheduleEvent scheduleEvent)
        {
            if (!long.TryParse(scheduleEvent.id, out long agendaID))
            {
                return null;
            }

            var dataAccess = new AgendaDataAccess(installAttributes, logger);
            // A positive id updates only the start, end and all-day flag. This lets a drag or
            // resize in the calendar move an entry without rewriting its other fields, while
            // non-positive ids still insert the full event.
            var returnAgenda = agendaID > 0 ? dataAccess.ScheduleEventUpdate(int.Parse(scheduleEvent.id), scheduleEvent.start.Value, scheduleEvent.end, scheduleEvent.allDay) : dataAccess.Insert(scheduleEvent);
            SendEmails(scheduleEvent);
            return CreateScheduleEventFromAgenda(returnAgenda);
        }

        /// <summary>
        /// A non-integer id makes this a silent no-op.
        /// </summary>
        public void DeleteSchedule(ScheduleEvent scheduleEvent)
        {
            if (!int.TryParse(scheduleEvent.id, out int agendaID))
            {
                return;
            }

            var dataAccess = new AgendaDataAccess(installAttributes, logger);
            dataAccess.Delete(agendaID);
        }

        /// <summary>
        /// When ColorCode is empty, both fill and border fall back to the same dark grey. The entry
        /// keeps its stored Editable flag, unlike the generated financial and order events.
        /// </summary>
        ScheduleEvent CreateScheduleEventFromAgenda(Agenda a)
        {
            List<string> className = new List<string>();
            className.Add("schedule");

            return new ScheduleEvent
            {
                id = a.AgendaID.ToString(),
                userID = a.UserID,
                userName = a.UserName,
                title = a.Title,
                start = a.Start,
                end = a.End,
                allDay = a.AllDay,
                editable = a.Editable,
                backgroundColor = string.IsNullOrEmpty(a.ColorCode) ? "#373737" : a.ColorCode,
                borderColor = string.IsNullOrEmpty(a.ColorCode) ? "#373737" : a.ColorCode,
                textColor = "#fff",
                guests = a.GuestList,
                guestClients = a.GuestClientList,
                className = className
            };
        }

        /// <summary>
        /// maxDate is the start of an event already placed on the same day. When it is given, this
        /// event begins 1.5 hours after it; otherwise it begins at midnight of the due date. Every
        /// event lasts 1.5 hours, so the block looks like a timed slot.
        /// </summary>
        ScheduleEvent CreateScheduleEventFromFinancialEvent(FinancialEvent a, DateTime? maxDate = null)
        {
            List<string> className = new List<string>();
            className.Add(a.IsCredit ? "receivable" : "payable");

            DateTime start = maxDate.HasValue ? maxDate.Value.AddHours(1.5) : new DateTime(a.Date.Year, a.Date.Month, a.Date.Day);

            return new ScheduleEvent
            {
                id = a.EventID.ToString(),
                userID = 0,
                userName = string.Empty,
                title = string.Format("{0}\r\n{1}", a.Value.ToString("R$ #,##0.00"), a.Description),
                start = start,
                end = start.AddHours(1.5),
                allDay = false,
                editable = false,
                backgroundColor = a.IsCredit ? "#56d78c" : "#f77777",
                borderColor = a.IsCredit ? "#56d78c" : "#f77777",
                textColor = "#fff",
                className = className,
                guests = new List<ScheduleEventGuest>()
            };
        }

        /// <summary>
        /// Uses the delivery date for placement, with the same 1.5-hour block rule as financial
        /// events.
        /// </summary>
        ScheduleEvent CreateScheduleEventFromSaleOrderQuery(SaleOrderQuery a, DateTime? maxDate = null)
        {
            List<string> className = new List<string>();
            className.Add("sales");

            DateTime start = maxDate.HasValue ? maxDate.Value.AddHours(1.5) : new DateTime(a.DeliveryDate.Year, a.DeliveryDate.Month, a.DeliveryDate.Day);

            return new ScheduleEvent
            {
                id = a.SaleOrderQueryID.ToString(),
                userID = 0,
                userName = string.Empty,
                title = string.Format("PEDIDO: {0}\r\n{1}", a.SaleOrderQueryID.ToString("0000"), a.ClientName),
                start = start,
                end = start.AddHours(1.5),
                allDay = false,
                editable = false,
                backgroundColor = "#838383",
                borderColor = "#838383",
                textColor = "#fff",
                className = className,
                guests = new List<ScheduleEventGuest>()
            };
        }

        /// <summary>
        /// Mirrors the sale-order mapping but uses the supplier name and the "purchases" class,
        /// with the same grey colours.
        /// </summary>
        ScheduleEvent CreateScheduleEventFromPurchaseOrderQuery(PurchaseOrderQuery a, DateTime? maxDate = null)
        {
            List<string> className = new List<string>();
            className.Add("purchases");

            DateTime start = maxDate.HasValue ? maxDate.Value.AddHours(1.5) : new DateTime(a.DeliveryDate.Year, a.DeliveryDate.Month, a.DeliveryDate.Day);

            return new ScheduleEvent
            {
                id = a.PurchaseOrderQueryID.ToString(),
                userID = 0,
                userName = string.Empty,
                title = string.Format("PEDIDO: {0}\r\n{1}", a.PurchaseOrderQueryID.ToString("0000"), a.SupplierName),
                start = start,
                end = start.AddHours(1.5),
                allDay = false,
                editable = false,
                backgroundColor = "#838383",
                borderColor = "#838383",
                textColor = "#fff",
                className = className,
                guests = new List<ScheduleEventGuest>()
            };
        }

        /// <summary>
        /// When the event itself is cancelled, every guest not marked cancelled gets the
        /// cancellation template. Otherwise those guests get the invite, and guests marked
        /// cancelled get a separate cancellation message. The shared body is filled once, and only
        /// [ClientName] is replaced per guest on a copy, so the base text can be reused across the
        /// loop.
        /// </summary>
        void SendEmails(ScheduleEvent scheduleEvent)
        {
            var company = GetCompany();
            string mailContent = Application.GetEmailTemplate(scheduleEvent.isCanceled ? "InviteCancelationToGuestClient.html" : "InviteToGuestClient.html", installAttributes.SourceId);
            mailContent = mailContent.Replace("[Host]", WebUtility.HtmlEncode(scheduleEvent.userName));
            // The "CANCELAMENTO " prefix goes only into the body's subject placeholder. The mail
            // subject passed below is the plain title.
            mailContent = mailContent.Replace("[Subject]", WebUtility.HtmlEncode($"{(scheduleEvent.isCanceled ? "CANCELAMENTO " : "")}{scheduleEvent.title}"));
            mailContent = mailContent.Replace("[EventDate]", BuildEventDate(scheduleEvent));
            mailContent = mailContent.Replace("[CompanyLogo]", AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId));
            mailContent = mailContent.Replace("[CompanyName]", WebUtility.HtmlEncode(company.Name));
            mailContent = mailContent.Replace("[CompanyAddress]", WebUtility.HtmlEncode(BuildCompanyAddress(company)));
            mailContent = mailContent.Replace("[CompanyPhone]", WebUtility.HtmlEncode(company.Phone));
            mailContent = mailContent.Replace("[CompanyEmail]", WebUtility.HtmlEncode(company.Email));

            // Only guests not marked cancelled reach this loop, with whichever template was chosen
            // above.
            scheduleEvent.guestClients.FindAll(g => !g.IsCanceled).ForEach(g =>
            {
                var mailContentGuest = mailContent.Replace("[ClientName]", WebUtility.HtmlEncode(g.ClientName));
                SendInviteEmail(scheduleEvent.title, g.Email, mailContentGuest, company.Email);
            });

            // This second pass runs only when the event is active but some guests were removed. It
            // rebuilds the body from the cancellation template so those guests are told they are
            // no longer invited.
            if (scheduleEvent.isCanceled == false)
            {
                if (scheduleEvent.guestClients.Any(g => g.IsCanceled))
                {
                    mailContent = Application.GetEmailTemplate("InviteCancelationToGuestClient.html", installAttributes.SourceId);
                    mailContent = mailContent.Replace("[Host]", WebUtility.HtmlEncode(scheduleEvent.userName));
                    mailContent = mailContent.Replace("[Subject]", WebUtility.HtmlEncode("CANCELAMENTO " + scheduleEvent.title));
                    mailContent = mailContent.Replace("[EventDate]", BuildEventDate(scheduleEvent));
                    mailContent = mailContent.Replace("[CompanyLogo]", AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId));
                    mailContent = mailContent.Replace("[CompanyName]", WebUtility.HtmlEncode(company.Name));
                    mailContent = mailContent.Replace("[CompanyAddress]", WebUtility.HtmlEncode(BuildCompanyAddress(company)));
                    mailContent = mailContent.Replace("[CompanyPhone]", WebUtility.HtmlEncode(company.Phone));
                    mailContent = mailContent.Replace("[CompanyEmail]", WebUtility.HtmlEncode(company.Email));

                    scheduleEvent.guestClients.FindAll(g => g.IsCanceled).ForEach(g =>
                    {
                        var mailContentGuest = mailContent.Replace("[ClientName]", WebUtility.HtmlEncode(g.ClientName));
                        SendInviteEmail(scheduleEvent.title, g.Email, mailContentGuest, company.Email);
                    });
                }
            }
        }

        /// <summary>
        /// A fresh config is built per message, so the To and BCC lists start empty for each guest.
        /// The sender is the client's redirect address, shown with the company email as display
        /// name.
        /// </summary>
        void SendInviteEmail(string mailSubject, string mailTo, string mailContent, string companyEmail)
        {
            var emailConfig = EmailConfig.CreateFromAppSettings();
            emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId), companyEmail);

            // When the sender address is not on the product's own domain, a fixed representative
            // sender on that domain is set.
            if (!emailConfig.From.Contains("ralsazo.com"))
            {
                emailConfig.FromRepresentative = "ralsazo@erp.ralsazo.com";
            }

            emailConfig.BCCAddressList.Add(new MailAddress("agenda.copy@ralsazo.com"));
            emailConfig.ToAddressList.Add(new MailAddress(mailTo));
            Application.SendEmail(logger, emailConfig, mailSubject, mailContent);
        }

        /// <summary>
        /// Loads the company record once per SendEmails call, and its fields fill every placeholder
        /// for all guests.
        /// </summary>
        Company GetCompany() => new CompanyDataAccess(installAttributes, logger).Get();

        string BuildEventDate(ScheduleEvent scheduleEvent)
        {
            StringBuilder eventDate = new StringBuilder();

            try
            {
                if (scheduleEvent.start.HasValue)
                    eventDate.Append(scheduleEvent.start.Value.ToString("dd/MM/yyyy HH:mm"));

                if (scheduleEvent.allDay)
                {
                    if (scheduleEvent.start.HasValue)
                        eventDate.Append(" - ");
                    eventDate.Append("O dia Todo");
                }
                else
                {
                    if (scheduleEvent.end.HasValue)
                        if (scheduleEvent.start.HasValue)
                            eventDate.Append(" até " + scheduleEvent.end.Value.ToString((scheduleEvent.end.Value.DayOfYear == scheduleEvent.start.Value.DayOfYear ? "HH:mm" : "dd/MM/yyyy HH:mm")));
                        else
                            eventDate.Append("Até " + scheduleEvent.end.Value.ToString("dd/MM/yyyy HH:mm"));
                }
            }
            catch(Exception ex)
            {
                // Any failure is logged and the text built so far is returned, so a bad date never
                // stops the emails.
                logger.WriteError(ex, "Agenda - Montando data do evento para email", "Erro ao montar data do evento: " + ex.Message, MethodBase.GetCurrentMethod());
            }

            return eventDate.ToString();
        }

        /// <summary>
        /// Uses the first address only. With Address "Rua A", Number "10", no Complement, Quarter
        /// "Centro", City "X" and State "SP", the result is "Rua A, 10 - Centro - X/SP".
        /// </summary>
        string BuildCompanyAddress(Company company)
        {
            string companyAddress = "";

            // A missing company or address list returns an empty string, so the [CompanyAddress]
            // placeholder is cleared rather than left in the email.
            if (company == null || company.Addresses == null)
            {
                return companyAddress;
            }

            try
            {
                var defaultAddress = company.Addresses.FirstOrDefault();
                companyAddress = $"{defaultAddress.Address}{(!string.IsNullOrEmpty(defaultAddress.Number) ? ", " + defaultAddress.Number : "")}{(!string.IsNullOrEmpty(defaultAddress.Complement) ? ", " + defaultAddress.Complement : "")}{(!string.IsNullOrEmpty(defaultAddress.Quarter) ? " - " + defaultAddress.Quarter : "")} - {defaultAddress.City}/{defaultAddress.State}";
            }
            catch (Exception ex)
            {
                // An empty address list makes defaultAddress null, and that exception ends up
                // here, so the method still returns an empty string.
                logger.WriteError(ex, "Agenda - Montando endereço da empresa para email de evento", "Erro ao montar endereço da empresa: " + ex.Message, MethodBase.GetCurrentMethod());
            }

            return companyAddress;
        }
    }
}
