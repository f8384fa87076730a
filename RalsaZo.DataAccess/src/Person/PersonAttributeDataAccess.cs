/*
 * Reads and writes person attributes and related per-install values through named stored
 * procedures run by the shared Database helper. Each method builds a Dapper DynamicParameters set
 * and passes the constructor's logger to every Database call. All methods except
 * AtributeTypeValueList and OldListDefaultValuesCompany add installID from
 * InstallAttributes.ClientId, so those calls are scoped to one client install.
 * OldListDefaultValuesCompany loads rows into a DataTable and folds them into one dynamic object
 * keyed by row id.
 */
using Dapper;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;

namespace RalsaZo.DataAccess.Person
{
    public class PersonAttributeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// ClientId is read from installAttributes at each call, not copied here.
        /// </summary>
        public PersonAttributeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Dapper maps each row the procedure returns for this person and install onto
        /// PersonAttribute.
        /// </summary>
        public List<PersonAttribute> List(int personId)
        {
            var para = new DynamicParameters();
            para.Add("installID", installAttributes.ClientId);
            para.Add("personId", personId);
            return Database.Query<PersonAttribute>("PersonAttributeList", para, logger);
        }

        /// <summary>
        /// Person and attribute type together pick the row; what comes back when none matches is up
        /// to Database.QuerySingleOrDefault.
        /// </summary>
        public PersonAttribute Get(int personId, int attributeTypeId)
        {
            var para = new DynamicParameters();
            para.Add("installID", installAttributes.ClientId);
            para.Add("personId", personId);
            para.Add("attributeTypeId", attributeTypeId);
            return Database.QuerySingleOrDefault<PersonAttribute>("PersonAttributeGet", para, logger);
        }

        /// <summary>
        /// Insert and update share one procedure: personAttributeID is sent with the person, type
        /// and value, and no branching happens in this method.
        /// </summary>
        public void InsertUpdate(int personAttributeID, int personID, int attributeTypeID, string value)
        {
            var para = new DynamicParameters();
            para.Add("installID", installAttributes.ClientId);
            para.Add("personAttributeID", personAttributeID);
            para.Add("personID", personID);
            para.Add("attributeTypeID", attributeTypeID);
            para.Add("Value", value);
            Database.Execute("PersonAttributeInsertUpdate", para, logger, 180);
        }

        /// <summary>
        /// Only the install id and the string are sent, with no person or attribute argument.
        /// </summary>
        public void NsuMaxInsertUpdate( string nsuLast)
        {
            var para = new DynamicParameters();
            para.Add("installID", installAttributes.ClientId);
            para.Add("NsuLast", nsuLast);
            Database.Execute("NsuLastInsertUpdate", para, logger, 180);
        }

        /// <summary>
        /// Read back as an int through a scalar call, although NsuMaxInsertUpdate writes it as a
        /// string.
        /// </summary>
        public int NsuLastGet()
        {
            var para = new DynamicParameters();
            para.Add("installID", installAttributes.ClientId);
            return Database.ExecuteScalar("NsuLastGet", para, logger);
        }

        /// <summary>
        /// No installID is added here, so the list depends only on attributeTypeId.
        /// </summary>
        public List<AtributeTypeValue> AtributeTypeValueList(int attributeTypeId)
        {
            var para = new DynamicParameters();
            para.Add("attributeTypeId", attributeTypeId);
            return Database.Query<AtributeTypeValue>("AttributeTypeValueList", para, logger);
        }

        /// <summary>
        /// The company id is sent as the id_person parameter.
        /// </summary>
        public dynamic OldListDefaultValuesCompany(int id_company)
        {
            var p = new DynamicParameters();
            p.Add("id_person", id_company);

            IDataReader reader = Database.ExecuteReader("tls_list_default_values_person", p, logger);
            DataTable dt = new DataTable();
            // DataTable.Load reads the whole reader into memory so the rows can be walked
            // afterwards.
            dt.Load(reader);


            // Members are added only for ids present in the result, so an empty result gives an
            // ExpandoObject with no members, and reading a missing member through dynamic throws
            // RuntimeBinderException.
            dynamic obj = new ExpandoObject();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Ids are compared as text. Rows with unlisted ids are skipped, and a repeated
                    // id overwrites the earlier value.
                    switch (dr["id"].ToString())
                    {
                        case "22":
                            // Flag ids become 1 only when the trimmed value is exactly "1", so " 1
                            // " gives 1, while "true" or "" give 0.
                            obj.in_send_nfe_server = dr["ds_value"].ToString().Trim().Equals("1") ? 1 : 0;
                            break;
                        case "23":
                           obj.in_nfe = dr["ds_value"].ToString().Trim().Equals("1") ? 1 : 0;
                            break;
                        case "24":
                            obj.in_nfse = dr["ds_value"].ToString().Trim().Equals("1") ? 1 : 0;
                            break;
                        case "45":
                            // Commas are swapped for dots before float.Parse with the invariant
                            // culture, so "12.5" and "12,5" both parse as 12.5 on any machine.
                            obj.vl_client_limit = float.Parse(dr["ds_value"].ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "46":
                            // int.Parse throws on empty or non-numeric text, which aborts the
                            // whole read; "7" gives 7.
                            obj.nu_delivery_purchase_order_days = int.Parse(dr["ds_value"].ToString());
                            break;
                        case "47":
                            obj.nu_delivery_sale_order_days = int.Parse(dr["ds_value"].ToString());
                            break;
                        case "48":
                            obj.nu_delivery_purchase_budget_days = int.Parse(dr["ds_value"].ToString());
                            break;
                        case "49":
                            obj.nu_delivery_sale_budget_days = int.Parse(dr["ds_value"].ToString());
                            break;
                        case "50":
                            obj.nu_purchase_valid_days = int.Parse(dr["ds_value"].ToString());
                            break;
                        case "51":
                            obj.nu_sale_valid_days = int.Parse(dr["ds_value"].ToString());
                            break;
                        case "70":
                            obj.in_nfce = dr["ds_value"].ToString().Trim().Equals("1") ? 1 : 0;
                            break;
                        case "98":
                            // This id is parsed as a number rather than as a flag, so "2" stays 2
                            // instead of becoming 0.
                            obj.in_use_credit_limit =int.Parse(dr["ds_value"].ToString());
                            break;
                        case "99":
                            // Same comma-to-dot conversion as id 45, so "5,5" gives 5.5.
                            obj.vl_max_discount_pdv = float.Parse(dr["ds_value"].ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "100":
                            obj.vl_max_discount_sale = float.Parse(dr["ds_value"].ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "101":
                            obj.in_block_negative_stock =int.Parse(dr["ds_value"].ToString());
                            break;
                    }
                }
            }

            return obj;
        }
    }
}
