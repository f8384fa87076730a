using System.Collections.Generic;
using System.Data;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brivato;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Partners
{
    /// <summary>
    /// History of the lots of overdue receivables sent to Brivato: one row per installment sent,
    /// tagged with the lot the partner answered with, and the lot status its webhook reports.
    /// </summary>
    public class BrivatoDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BrivatoDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// A null response (the partner returned nothing) is written too, without a lot number.
        /// </summary>
        public void InsertLotHistory(List<DefaultingClient> contract, ImportResponse response)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("LotNumber", response?.LotNumber);
            parameters.Add("FileProcessingID", response?.FileProcessingID);
            parameters.Add("InstallmentList", Database.GetTableValueParameter(CreateInstallmentListParameter(contract), "dbo.BrivatoLotInstallmentTableType"));

            Database.Execute("BrivatoLotHistoryInsert", parameters, logger, 180);
        }

        public void UpdateLotHistory(ChangedLot finishedLot)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("LotNumber", finishedLot.LotNumber);
            parameters.Add("LotStatus", finishedLot.LotStatus);

            Database.Execute("BrivatoLotHistoryUpdate", parameters, logger, 180);
        }

        /// <summary>
        /// Columns follow the order of dbo.BrivatoLotInstallmentTableType: one row per installment
        /// of every client of the lot, with the title number it was sent under.
        /// </summary>
        private DataTable CreateInstallmentListParameter(List<DefaultingClient> contract)
        {
            var tb = new DataTable();
            tb.Columns.Add("EventID", typeof(int));
            tb.Columns.Add("OriginID", typeof(int));
            tb.Columns.Add("OriginKey", typeof(int));
            tb.Columns.Add("TitleNumber", typeof(string));
            tb.Columns.Add("InstallmentNumber", typeof(string));
            tb.Columns.Add("ExpireDate", typeof(System.DateTime));
            tb.Columns.Add("Amount", typeof(double));

            if (contract != null)
            {
                foreach (var client in contract)
                {
                    foreach (var installment in client.Installments ?? new List<Installment>())
                    {
                        tb.Rows.Add(installment.EventID,
                                    installment.OriginID,
                                    installment.Originkey,
                                    client.OriginKey,
                                    installment.InstallmentNumber,
                                    installment.ExpireDate,
                                    installment.Amount);
                    }
                }
            }

            return tb;
        }
    }
}
