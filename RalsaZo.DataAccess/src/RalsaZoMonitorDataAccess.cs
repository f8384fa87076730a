/*
 * Registers a company and one of its users for monitoring through the InstallInsertMonitorStatus
 * procedure on the RalsaZoMain database. The procedure's parameters are assembled from the Company
 * and User models, and the procedure's returned install key is handed back to the caller.
 */
namespace RalsaZo.DataAccess
{
   using Dapper;
   using RalsaZo.Erp.Interfaces.Logging;
   using RalsaZo.Library;
   using RalsaZo.Models.Common;
   using RalsaZo.Models.RalsaZoMain;
   using RalsaZo.Models.RalsaZoServiceApp;
   using RalsaZo.Utils;

   /// <summary>
   /// Registers a customer installation for monitoring through a stored procedure on the
   /// RalsaZoMain database.
   /// </summary>
   public class RalsaZoMonitorDataAccess
   {
      private readonly InstallAttributes installAttributes;
      private readonly ILogger logger;

      public RalsaZoMonitorDataAccess(InstallAttributes installAttributes, ILogger logger)
      {
         this.installAttributes = installAttributes;
         this.logger = logger;
      }

      /// <summary>
      /// Returns InstallID from the single row the procedure returns, or null when it returns no
      /// row. active is passed as the confirmed flag.
      /// </summary>
      public int? InstallInsertMonitorStatus(Company company, User user, bool active = true)
      {
         var parameters = new DynamicParameters();
         // The install id sent is company.LegacyId, while domain carries company.Id; neither comes
         // from the injected InstallAttributes.
         parameters.Add("installID", company.LegacyId);
         parameters.Add("email", user.Email);
         parameters.Add("domain", company.Id);
         parameters.Add("sourceID", company.SourceId);
         // segmentID and StatusID are fixed here, so every call registers with the same two values
         // whatever the company.
         parameters.Add("segmentID", 9);
         parameters.Add("StatusID", 123);
         parameters.Add("confirmed", active);
         parameters.Add("companyName", company.OfficialName);
         parameters.Add("name", user.Name);
         // The CNPJ is passed through Text.GetNumericCharacters before sending, rather than sent
         // as stored.
         parameters.Add("cnpj", Text.GetNumericCharacters(company.Cnpj));
         parameters.Add("phone", company.Phone);
         // Each address field falls back on its own. With no BillingAddress, country becomes
         // "Brasil" and every other field an empty string, and a BillingAddress with a null
         // Country still sends "Brasil".
         parameters.Add("country", company.BillingAddress?.Country ?? "Brasil");
         parameters.Add("state", company.BillingAddress?.State ?? "");
         parameters.Add("city", company.BillingAddress?.City ?? "");
         parameters.Add("streetName", company.BillingAddress?.Address ?? "");
         parameters.Add("streetNumber", company.BillingAddress?.Number ?? "");
         parameters.Add("addressComplement", company.BillingAddress?.Complement ?? "");
         parameters.Add("district", company.BillingAddress?.District ?? "");
         parameters.Add("zipCode", company.BillingAddress?.Zipcode ?? "");

         // The ?. makes a missing row come back as null rather than throwing. The 180-second
         // timeout overrides the default for this call.
         return Database.QuerySingleOrDefault<LegacyInstallKeys>(
                        database: DatabaseEnum.RalsaZoMain,
                        commandText: "InstallInsertMonitorStatus",
                        parameters: parameters,
                        logger: logger,
                        commandTimeoutSeconds: 180)?.InstallID;
      }
   }
}
