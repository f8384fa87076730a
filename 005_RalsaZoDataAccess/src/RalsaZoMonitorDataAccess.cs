namespace RalsaZo.DataAccess
{
   using Dapper;
   using RalsaZo.Erp.Interfaces.Logging;
   using RalsaZo.Library;
   using RalsaZo.Models.Common;
   using RalsaZo.Models.RalsaZoMain;
   using RalsaZo.Models.RalsaZoServiceApp;
   using RalsaZo.Utils;
   using RalsaZo.Utils.Extensions;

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
      /// Returns the InstallID the procedure yields, or null when it returns no row. The company is
      /// read through its Person base for legal and contact data.
      /// </summary>
      public int? InstallInsertMonitorStatus(Company company, User user, bool active = true)
      {
         var parameters = new DynamicParameters();
         parameters.Add("installID", ((Person)company).LegacyId);
         parameters.Add("email", user.Email);
         parameters.Add("domain", company.Id);
         parameters.Add("sourceID", company.SourceId);
         // Segment 9 and status 123 are fixed for every registration, so callers cannot choose
         // them.
         parameters.Add("segmentID", 9);
         parameters.Add("StatusID", 123);
         parameters.Add("confirmed", active);
         parameters.Add("companyName", ((Person)company).OfficialName);
         parameters.Add("name", user.Name);
         // Only the digits of the CNPJ are sent, so a formatted and an unformatted value store the
         // same.
         parameters.Add("cnpj", Text.GetNumericCharacters(((Person)company).Cnpj));
         parameters.Add("phone", ((Person)company).Phone);
         // Without a billing address the country falls back to "Brasil" and every other address
         // field to an empty string, never null.
         parameters.Add("country", ((Person)company).BillingAddress?.Country ?? "Brasil");
         parameters.Add("state", ((Person)company).BillingAddress?.State ?? "");
         parameters.Add("city", ((Person)company).BillingAddress?.City ?? "");
         parameters.Add("streetName", ((Person)company).BillingAddress?.Address ?? "");
         parameters.Add("streetNumber", ((Person)company).BillingAddress?.Number ?? "");
         parameters.Add("addressComplement", ((Person)company).BillingAddress?.Complement ?? "");
         parameters.Add("district", ((Person)company).BillingAddress?.District ?? "");
         parameters.Add("zipCode", ((Person)company).BillingAddress?.Zipcode ?? "");

         return Database.QuerySingleOrDefault<LegacyInstallKeys>(
                        database: DatabaseEnum.RalsaZoMain,
                        spName: "InstallInsertMonitorStatus",
                        parameters: parameters,
                        logger: logger,
                        commandTimeout: 180)?.InstallID;
      }
   }
}
