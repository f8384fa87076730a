using System;
using System.Collections.Generic;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using Dapper;

namespace RalsaZo.DataAccess.Stock
{
    /// <summary>
    /// Classe responsável em realizar as operações com a tabela StockMovementReason
    /// </summary>
    public class StockMovementReasonDataAccess
    {
        /// <summary>
        /// Every query in this class is scoped by the installation's ClientId, so one instance only
        /// ever reads or writes rows of a single client installation.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Construtor para a classe StockMovementReasonDataAccess
        /// </summary>
        /// <param name="installAttributes">Parâmetro InstallAttributes, out Informações da instalação do cliente onde está sendo executada a aplicação</param>
        /// <param name="logger">Parâmetro ILogger</param>
        public StockMovementReasonDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Método responsável por retornar as informações do procedimento o banco
        /// </summary>
        /// <param name="reasonID">Parâmetro int, out Identificador do registro</param>
        /// <returns>Retorna StockMovementReason</returns>
        public StockMovementReason Get(int reasonID)
        {
            var parameters = new DynamicParameters();
            // The installation id goes into every call so one client never reads another client's
            // reasons; a reasonID from another installation is expected to return no row.
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("reasonID", reasonID);

            // QuerySingleOrDefault returns null when the reason does not exist for this
            // installation, so callers must check for null rather than expect an exception.
            return Database.QuerySingleOrDefault<StockMovementReason>("StockMovementReasonGet", parameters, this.logger); 
        }

        /// <returns>Retorna List of StockMovementReason</returns>
        public List<StockMovementReason> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);

            return Database.Query<StockMovementReason>("StockMovementReasonList", parameters, this.logger);
        }

        /// <summary>
        /// Método responsável por informações do banco baseado nos filtros informados
        /// </summary>
        /// <param name="page">Parâmetro int, out Número paginação</param>
        /// <param name="pageSize">Parâmetro int, out Tamanho da paginação</param>
        /// <param name="name">Parâmetro string, out Nome</param>
        /// <returns>Retorna PagedList of StockMovementReason</returns>
        public PagedList<StockMovementReason> GetPagedList(int page = 1, int pageSize = 20, string name = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            // A null or empty name is left out entirely so the procedure applies no name filter,
            // rather than matching an empty name.
            if (!String.IsNullOrEmpty(name))
            {
                parameters.Add("name", name);
            }

            // page and pageSize are passed both as procedure parameters and to ExecutePagedList,
            // so the two must stay equal; with the defaults, page 1 of size 20 covers rows 1 to
            // 20.
            return Database.ExecutePagedList<StockMovementReason>("StockMovementReasonPagedList", page, pageSize, parameters, this.logger);
        }

        /// <summary>
        /// Método para inserir informações em uma tabela do banco de dados
        /// </summary>
        /// <param name="reason">Parâmetro StockMovementReason, out classe que contem informações do Motivo da movimentação</param>
        /// <returns>Retorna Insere registro no banco de dados</returns>
        public void Insert(StockMovementReason reason)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("name", reason.Name);

            // The id returned by the insert procedure is written back into the passed object, so
            // after this call reason.ReasonID identifies the new row.
            reason.ReasonID = Database.ExecuteScalar("StockMovementReasonInsert", parameters, this.logger);
        }

        /// <summary>
        /// Método responsável por atualizar informações no banco de dados
        /// </summary>
        /// <param name="reason">Parâmetro StockMovementReason, out classe que contem informações do Motivo da movimentação</param>
        /// <returns>Retorna Atualiza registro(s) no banco de dados</returns>
        public void Update(StockMovementReason reason)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("reasonID", reason.ReasonID);
            parameters.Add("name", reason.Name);

            // The update is keyed by both installation and reasonID, so a reasonID belonging to
            // another installation changes nothing.
            Database.Execute("StockMovementReasonUpdate", parameters, this.logger);
        }

        /// <summary>
        /// Método para deletar um registro do banco de dados
        /// </summary>
        /// <param name="reasonID">Parâmetro int, out Identificador do registro</param>
        /// <returns>Retorna Exclui registro no banco de dados</returns>
        public void Delete(int reasonID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("reasonID", reasonID);

            // Deletes within the current installation only; ListDependencies can be called first
            // to find records that still reference this reason.
            Database.Execute("StockMovementReasonDelete", parameters, this.logger);
        }

        /// <summary>
        /// Método para listar informações do banco de dados  
        /// </summary>
        /// <param name="reasonID">Parâmetro int, out </param>
        /// <returns>Retorna List of RecordDependencyItem</returns>
        public List<RecordDependencyItem> ListDependencies(int reasonID)
        {
            // Lists the records that refer to this reason, which lets a caller show why a delete
            // should not go ahead.
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("reasonID", reasonID);
            return Database.Query<RecordDependencyItem>("StockMovementReasonListDependencies", parameters, this.logger);
        }
    }
}
