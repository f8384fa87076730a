/*
 * Inserts, updates and lists email subscribers for the current install. Unlike the other
 * data-access classes, each call names DatabaseEnum.RalsaZo explicitly. Insert and Update send
 * Observation as Note only when it has text, and Insert sends ItemID only when one is set. List
 * always filters by item but adds the type and active filters only when given. Parameter names are
 * capitalized in Insert and Update but lower-cased in List.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.EmailSubscriber;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.EmailSubscriber
{
    public class EmailSubscriberDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public EmailSubscriberDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void Insert(Models.EmailSubscriber.EmailSubscriber emailSubscriber)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("EmailTypeID", emailSubscriber.EmailTypeID);
            parameters.Add("Email", emailSubscriber.Email);
            // Both null and an empty Observation leave Note out of the call.
            if (!string.IsNullOrEmpty(emailSubscriber.Observation))
            {
                parameters.Add("Note", emailSubscriber.Observation);
            }
            // The nullable ItemID is unwrapped so that the plain int is sent; an unset ItemID is
            // not sent at all.
            if (emailSubscriber.ItemID != null)
            {
                parameters.Add("ItemID", emailSubscriber.ItemID.Value);
            }

            Database.Execute(DatabaseEnum.RalsaZo, "EmailSubscriberInsert", parameters, logger);
        }

        public void Update(Models.EmailSubscriber.EmailSubscriber emailSubscriber)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("EmailSubscriberID", emailSubscriber.EmailSubscriberID);
            // The model's Active property is sent under the procedure's IsActive name.
            parameters.Add("IsActive", emailSubscriber.Active);
            // An empty Observation sends no Note on update, so this call cannot pass an empty
            // note.
            if (!string.IsNullOrEmpty(emailSubscriber.Observation))
            {
                parameters.Add("Note", emailSubscriber.Observation);
            }

            Database.Execute(DatabaseEnum.RalsaZo, "EmailSubscriberUpdate", parameters, logger);
        }

        public List<Models.EmailSubscriber.EmailSubscriber> List(int itemID, EmailSubscriberType? type = null, bool? isActive = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (type.HasValue)
            {
                // The enum value goes through Dapper, which sends an enum as its underlying
                // integer.
                parameters.Add("typeID", type.Value);
            }
            if (isActive.HasValue)
            {
                parameters.Add("isActive", isActive.Value);
            }
            // itemID is always sent, whereas type and isActive are sent only when they have a
            // value.
            parameters.Add("itemID", itemID);
            return Database.Query<Models.EmailSubscriber.EmailSubscriber>(DatabaseEnum.RalsaZo, "EmailSubscriberList", parameters, logger);
        }
    }
}
