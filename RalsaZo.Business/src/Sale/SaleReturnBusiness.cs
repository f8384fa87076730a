using System;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;

namespace RalsaZo.Business.Sale
{
    /// <summary>
    /// Regra de Negócio para Devoluções (Return)
    /// </summary>
    public class SaleReturnBusiness
    {
        /// <summary>
        /// Kept only to pass on to the data access object built on each call.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Inicializa a instância da classe SaleReturnBusiness.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="installAttributes">Atributos de configuração (variáveis e propriedades) de SaleReturnBusiness.</param>
        public SaleReturnBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            // Neither argument is checked for null here; a null only surfaces when GetPagedList
            // builds SaleReturnDataAccess.
            this.installAttributes = installAttributes;
            // The same logger instance is shared with every SaleReturnDataAccess this class
            // creates.
            this.logger = logger;
        }

        /// <summary>
        /// Busca dados do objeto SaleReturn paginados.
        /// </summary>
        /// <param name="page" type="System.Int32">Página.</param>
        /// <param name="pageSize" type="System.Int32">Tamanho da Página.</param>
        /// <param name="startDate" type="System.Nullable<System.DateTime>">Data de Inicio.</param>
        /// <param name="endDate" type="System.Nullable<System.DateTime>">Data de Fim.</param>
        /// <param name="originId" type="System.Int32">ID d Origem dos dados.</param>
        /// <returns type="RalsaZo.Models.Common.PagedList<RalsaZo.Models.Sale.SaleReturn>">Informações do objeto SaleReturn paginados.</returns>
        public PagedList<SaleReturn> GetPagedList(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null, int originId = 0) =>
            new SaleReturnDataAccess(installAttributes, logger).GetPagedList(page: page, pageSize: pageSize, startDate: startDate, endDate: endDate, originId: originId);
    }
}
