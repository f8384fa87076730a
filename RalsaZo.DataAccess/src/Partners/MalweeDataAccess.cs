/*
 * Bulk-loads a list of Malwee products in a single command. Each product is copied into a row of a
 * DataTable, and the table is passed as a table-valued parameter of type
 * dbo.MalweeProductTableType. Insert calls the private builder first and then runs
 * PartnerMalweeProductInsert. Unlike the install-scoped classes, it sends no install ID.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.Malwee;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Partners
{
    public class MalweeDataAccess
    {
        private readonly ILogger logger;


        public MalweeDataAccess(ILogger logger)
        {
            this.logger = logger;
        }


        /// <summary>
        /// A null or empty list still runs the command, using a table that has all its columns but
        /// no rows.
        /// </summary>
        public void Insert(List<Product> productList)
        {
            DataTable malweeProductList = this.CreateMalweeProductListParameter(productList);
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("MalweeProductList", Database.GetTableValueParameter(malweeProductList, "dbo.MalweeProductTableType"));
            Database.Execute("PartnerMalweeProductInsert", parameters, logger, 180);
        }


        /// <summary>
        /// Rows.Add fills columns by position, so the argument order in the loop must follow the
        /// column order declared here. Adding or moving a column on only one side shifts every
        /// later value into the wrong column.
        /// </summary>
        private DataTable CreateMalweeProductListParameter(List<Product> productList)
        {
            DataTable dtProducts = new DataTable();
            dtProducts.Columns.Add("Code", typeof(string));
            dtProducts.Columns.Add("Barcode", typeof(string));
            dtProducts.Columns.Add("Ncm", typeof(string));
            dtProducts.Columns.Add("Name", typeof(string));
            dtProducts.Columns.Add("Color", typeof(string));
            dtProducts.Columns.Add("Size", typeof(string));
            // SaleValue is the only non-string column, and a value that cannot be stored as
            // decimal makes Rows.Add throw.
            dtProducts.Columns.Add("SaleValue", typeof(decimal));
            dtProducts.Columns.Add("ProductLine", typeof(string));
            dtProducts.Columns.Add("ProductLineDetail", typeof(string));
            dtProducts.Columns.Add("ProductLineDetailComplement", typeof(string));
            dtProducts.Columns.Add("Gender", typeof(string));
            dtProducts.Columns.Add("AgeGroup", typeof(string));
            dtProducts.Columns.Add("Colection", typeof(string));
            dtProducts.Columns.Add("Brand", typeof(string));

            if (productList != null && productList.Count() > 0)
            {
                foreach (Product product in productList)
                {
                    dtProducts.Rows.Add(
                        product.Code
                        , product.Barcode
                        , product.Ncm
                        , product.Name
                        , product.Color
                        , product.Size
                        , product.SaleValue
                        , product.ProductLine
                        , product.ProductLineDetail
                        , product.ProductLineDetailComplement
                        , product.Gender
                        , product.AgeGroup
                        , product.Colection
                        , product.Brand
                    );
                }
            }

            return dtProducts;
        }
    }
}
