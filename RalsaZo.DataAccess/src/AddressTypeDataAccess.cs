/*
 * Reads and creates address types for the current install through the shared Database helper, and
 * every call is scoped by an installID parameter taken from InstallAttributes.ClientId. List
 * returns the rows of the AddressTypeList command as AddressType objects. Insert sends the name,
 * stores the scalar result of AddressTypeInsert as the ID on the object it was given, and returns
 * that same object.
 */
using Dapper;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using System.Collections.Generic;
using AddressType = RalsaZo.Models.Person.AddressType;

namespace RalsaZo.DataAccess
{
    public class AddressTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public AddressTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<AddressType> List()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<AddressType>("AddressTypeList", parameters, logger);
        }

        public AddressType Insert(AddressType addressType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Name", addressType.Name);

            // The caller's instance is changed in place, so the argument and the return value are
            // one object; Name is passed on as given, including null.
            addressType.AddressTypeID = Database.ExecuteScalar("AddressTypeInsert", parameters, logger);

            return addressType;
        }
    }
}
