/*
 * Reads and writes agenda entries through stored procedures, and every call is scoped by the
 * install's ClientId from the injected InstallAttributes. Insert and Update turn a ScheduleEvent
 * into named parameters plus two table-valued guest parameters built by the private table helpers.
 * They run the procedure and then reload the saved row through Get, so callers get what the
 * database stored. ListByUserId reads three result sets in one call and attaches guest rows to
 * each agenda in memory. ScheduleEventUpdate and Delete send only the agenda key and, for the
 * former, the new times.
 */
using RalsaZo.Common;
using RalsaZo.Models.Common;
using RalsaZo.Models.WorkOrder;
using System;
using RalsaZo.Erp.Interfaces.Logging;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.WorkOrder
{
    public class AgendaDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which is sent as installID with every procedure call in this class.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed to each Database call rather than used directly here.
        /// </summary>
        private readonly ILogger logger;

        public AgendaDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Agenda Get(int agendaID)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("agendaID", agendaID);

            // Insert, Update and ScheduleEventUpdate all end by calling this, so their return
            // value is the row as re-read from AgendaGet.
            return Database.QuerySingleOrDefault<Agenda>("AgendaGet", dynamicParameters, logger);
        }

        public List<Agenda> ListByUserId(int userID, DateTime? start = null, DateTime? end = null, bool showAll = false)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("userID", userID);

            // Each date bound is added only when supplied, so a missing start or end is left out
            // of the call rather than sent as null.
            if (start.HasValue)
                dynamicParameters.Add("start", start.Value);
            if (end.HasValue)
                dynamicParameters.Add("end", end.Value);

            dynamicParameters.Add("showAll", showAll);

            // One call returns three result sets, read in this order: agendas, user guests, then
            // client guests. The generic arguments must follow the order in which
            // AgendaListByUserID returns them.
            var datalist = Database.QueryMultiple<Agenda, ScheduleEventGuest, ScheduleEventGuestClient>("AgendaListByUserID", dynamicParameters, logger);

            var list = datalist.Result1;
            var guestList = datalist.Result2;
            var guestClientList = datalist.Result3;

            // Guests are matched to agendas by EventID equal to AgendaID. For example, an agenda
            // with AgendaID 7 receives every guest row whose EventID is 7, and an agenda with no
            // match gets an empty list. Each agenda scans the whole guest list, so the cost grows
            // with agendas times guests.
            list.ForEach(agenda =>
            {
                agenda.GuestList = guestList.Where(g => g.EventID == agenda.AgendaID).ToList();
                if (agenda.GuestList == null)
                    agenda.GuestList = new List<ScheduleEventGuest>();
            });

            // Client guests are attached the same way, by EventID equal to AgendaID.
            list.ForEach(agenda =>
            {
                agenda.GuestClientList = guestClientList.Where(g => g.EventID == agenda.AgendaID).ToList();
                if (agenda.GuestClientList == null)
                    agenda.GuestClientList = new List<ScheduleEventGuestClient>();
            });


            return list;
        }

        public Agenda Insert(ScheduleEvent scheduleEvent, int? employeeID = null, int? personID = null, int? workOrderID = null, int? crmActionID = null, bool confirmedByCompany = false, bool confirmedByPerson = false, int? reScheduleID = null, bool editable = true)
        {
            // User guests are sent as given, while canceled guest clients are dropped before the
            // table is built, so Insert never passes them on. guestClients must be non-null,
            // because FindAll is called on it directly.
            DataTable agendaGuestsParameter = CreateAgendaGuestsParameter(scheduleEvent.guests);
            DataTable agendaGuestClientsParameter = CreateAgendaGuestClientsParameter(scheduleEvent.guestClients.FindAll(g => !g.IsCanceled));

            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            // start is required: reading Value on an empty start throws InvalidOperationException
            // before any database call.
            dynamicParameters.Add("start", scheduleEvent.start.Value);
            dynamicParameters.Add("title", scheduleEvent.title);
            dynamicParameters.Add("IsCanceled", scheduleEvent.isCanceled);
            // This and the optional IDs below are left out of the parameter set when null instead
            // of being sent as nulls.
            if (scheduleEvent.end.HasValue)
                dynamicParameters.Add("end", scheduleEvent.end.Value);
            dynamicParameters.Add("allDay", scheduleEvent.allDay);
            if (scheduleEvent.userID.HasValue)
                dynamicParameters.Add("userID", scheduleEvent.userID.Value);
            if (employeeID.HasValue)
                dynamicParameters.Add("employeeID", employeeID.Value);
            if (personID.HasValue)
                dynamicParameters.Add("personID", personID.Value);
            if (workOrderID.HasValue)
                dynamicParameters.Add("workOrderID", workOrderID.Value);
            if (crmActionID.HasValue)
                dynamicParameters.Add("crmActionID", crmActionID.Value);
            dynamicParameters.Add("confirmedByCompany", confirmedByCompany);
            dynamicParameters.Add("confirmedByPerson", confirmedByPerson);
            if (reScheduleID.HasValue)
                dynamicParameters.Add("reScheduleID", reScheduleID.Value);
            dynamicParameters.Add("editable", editable);
            // Both tables are sent as table-valued parameters, so an empty guest list still sends
            // a table with its columns and zero rows.
            dynamicParameters.Add("AgendaGuests", Database.GetTableValueParameter(agendaGuestsParameter, "dbo.AgendaGuestTableType"));
            dynamicParameters.Add("AgendaGuestClients", Database.GetTableValueParameter(agendaGuestClientsParameter, "dbo.AgendaGuestClientTableType"));


            // The scalar returned by AgendaInsert is taken as the new agenda's ID and used to
            // reload it.
            int agendaID = Database.ExecuteScalar("AgendaInsert", dynamicParameters, logger);

            return this.Get(agendaID);
        }
        public Agenda Update(ScheduleEvent scheduleEvent, int? employeeID = null, int? personID = null, int? workOrderID = null, int? crmActionID = null, bool confirmedByCompany = false, bool confirmedByPerson = false, int? reScheduleID = null, bool editable = true)
        {
            // The event's string id must parse as an int; a null or non-numeric id throws before
            // anything is sent.
            int agendaID = int.Parse(scheduleEvent.id);
            // Guest tables are rebuilt in full from the event, with canceled guest clients removed
            // as in Insert.
            DataTable agendaGuestsParameter = CreateAgendaGuestsParameter(scheduleEvent.guests);
            DataTable agendaGuestClientsParameter = CreateAgendaGuestClientsParameter(scheduleEvent.guestClients.FindAll(g => !g.IsCanceled));

            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("agendaID", agendaID);
            dynamicParameters.Add("start", scheduleEvent.start.Value);
            dynamicParameters.Add("title", scheduleEvent.title);
            dynamicParameters.Add("IsCanceled", scheduleEvent.isCanceled);
            if (scheduleEvent.end.HasValue)
                dynamicParameters.Add("end", scheduleEvent.end.Value);
            dynamicParameters.Add("allDay", scheduleEvent.allDay);
            if (scheduleEvent.userID.HasValue)
                dynamicParameters.Add("userID", scheduleEvent.userID.Value);
            if (employeeID.HasValue)
                dynamicParameters.Add("employeeID", employeeID.Value);
            if (personID.HasValue)
                dynamicParameters.Add("personID", personID.Value);
            if (workOrderID.HasValue)
                dynamicParameters.Add("workOrderID", workOrderID.Value);
            if (crmActionID.HasValue)
                dynamicParameters.Add("crmActionID", crmActionID.Value);
            dynamicParameters.Add("confirmedByCompany", confirmedByCompany);
            dynamicParameters.Add("confirmedByPerson", confirmedByPerson);
            if (reScheduleID.HasValue)
                dynamicParameters.Add("reScheduleID", reScheduleID.Value);
            dynamicParameters.Add("editable", editable);
            dynamicParameters.Add("AgendaGuests", Database.GetTableValueParameter(agendaGuestsParameter, "dbo.AgendaGuestTableType"));
            dynamicParameters.Add("AgendaGuestClients", Database.GetTableValueParameter(agendaGuestClientsParameter, "dbo.AgendaGuestClientTableType"));

            // The result of Execute is not used; the row is reloaded by the ID parsed above.
            Database.Execute("AgendaUpdate", dynamicParameters, logger);

            return this.Get(agendaID);
        }
        /// <summary>
        /// Changes only the timing of an existing agenda: start, optional end and the all-day flag.
        /// It sends no title, guests or links, then returns the reloaded row.
        /// </summary>
        public Agenda ScheduleEventUpdate(int agendaID, DateTime start, DateTime? end = null, bool allDay = false)
        {

            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("agendaID", agendaID);
            dynamicParameters.Add("start", start);
            if (end.HasValue)
                dynamicParameters.Add("end", end.Value);
            dynamicParameters.Add("allDay", allDay);

            Database.Execute("AgendaScheduleEventUpdate", dynamicParameters, logger);

            return this.Get(agendaID);
        }

        /// <summary>
        /// Scoped by install like every other call; nothing is returned or reloaded afterwards.
        /// </summary>
        public void Delete(int agendaID)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("agendaID", agendaID);

            Database.Execute("AgendaDelete", dynamicParameters, logger);
        }
        /// <summary>
        /// Builds the rows for dbo.AgendaGuestTableType, one row of UserID and Confirmed per guest,
        /// and a null list gives an empty table with the same columns. These column names and their
        /// order are the row shape handed to that type, so changing them means changing the type
        /// too.
        /// </summary>
        private DataTable CreateAgendaGuestsParameter(List<ScheduleEventGuest> guests)
        {
            DataTable parameter = new DataTable();
            parameter.Columns.Add("UserID", typeof(string));
            parameter.Columns.Add("Confirmed", typeof(bool));
            if (guests != null)
                foreach (ScheduleEventGuest g in guests)
                    parameter.Rows.Add(g.UserID, g.Confirmed);

            return parameter;
        }
        /// <summary>
        /// Builds the rows for dbo.AgendaGuestClientTableType, one row of ClientID, Email and
        /// Confirmed per guest client. Callers pass only non-canceled guest clients, and a null
        /// list gives an empty table.
        /// </summary>
        private DataTable CreateAgendaGuestClientsParameter(List<ScheduleEventGuestClient> guests)
        {
            DataTable parameter = new DataTable();
            parameter.Columns.Add("ClientID", typeof(string));
            parameter.Columns.Add("Email", typeof(string));
            parameter.Columns.Add("Confirmed", typeof(bool));
            if (guests != null)
                foreach (ScheduleEventGuestClient g in guests)
                    parameter.Rows.Add(g.ClientID, g.Email, g.Confirmed);

            return parameter;

        }
    }
}
