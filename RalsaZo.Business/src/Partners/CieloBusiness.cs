/*
 * Reads Cielo sale data for a date range, used to post entries to the financial module, by
 * delegating to the Cielo data-access layer for the install.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.DataAccess.Partners;

namespace RalsaZo.Business.Partners
{
    public class CieloBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public CieloBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Models.Partners.Cielo.CieloSale> GetTransactionData(DateTime startDate, DateTime endDate)
        {
            /// Esse DataAccess busca os dados necessários para o envio de lançamentos no financeiro da Cielo.
            return new CieloDataAccess(installAttributes, logger).GetTransactionData(startDate, endDate);
        }
    }
}
