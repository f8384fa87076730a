using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Financial
{
	/// <summary>
	/// DataAccess da Conta Gerencial.
	/// </summary>
	public class FinancialManagementAccountDataAccess
	{
		/// <summary>
		/// Every query and write in this class is scoped by installAttributes.ClientId, so one
		/// instance only reaches the accounts of a single installation.
		/// </summary>
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		/// <summary>
		/// Construtor.
		/// </summary>
		/// <param name="installAttributes">ID para obter Sqlconnection.</param>
		/// <param name="logger">DI do Logger.</param>
		public FinancialManagementAccountDataAccess(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		/// <summary>
		/// Get de conta gerencial.
		/// </summary>
		/// <param name="managementAccountID">Id da conta gerencial.</param>
		/// <returns>Retorna conta gerencial.</returns>
		public FinancialManagementAccount Get(int managementAccountID)
		{
			DynamicParameters parameters = new DynamicParameters();

			parameters.Add("installID", this.installAttributes.ClientId);
			parameters.Add("managementAccountID", managementAccountID);

			// The procedure returns two result sets: the account first, then its DRE account; both
			// are read from the same call.
			ResultMultiple<FinancialManagementAccount, FinancialDreAccount> result = Database.QueryMultiple<FinancialManagementAccount, FinancialDreAccount>("ManagementAccountGet", parameters, this.logger);

			FinancialManagementAccount managementAccount = result.Result1.FirstOrDefault();

			// When no account matches the ID, null is returned and the second result set is
			// ignored, so callers must handle null.
			if (managementAccount != null)
			{
				// Only the first DRE row is attached; any further rows in the second set are
				// dropped.
				managementAccount.DreAccount = result.Result2.FirstOrDefault();
			}

			return managementAccount;
		}

		/// <summary>
		/// Lista Simples das Contas Gerenciais.
		/// </summary>
		/// <param name="isCredit">Indica se a conta é de credito.</param>
		/// <param name="managementAccountID">ExceptID.</param>
		/// <returns>Retorna uma lista de contas gerenciais.</returns>
		public List<FinancialManagementAccount> List(bool? isCredit, int? managementAccountID = null)
		{
			DynamicParameters parameters = new DynamicParameters();

			parameters.Add("installID", this.installAttributes.ClientId);

			//Parâmetro Opcional
			if (isCredit != null)
			{
				// Here false is sent as -1, not 0 as in GetPagedList, so the two procedures expect
				// different encodings for the same filter.
				parameters.Add("IsCredit", isCredit == true ? 1 : -1);
			}

			//Parâmetro Opcional
			if (managementAccountID != null)
			{
				// Despite the parameter name, the XML doc calls this an ExceptID, so the procedure
				// may use it to leave that account out of the list.
				parameters.Add("ManagementAccountID", managementAccountID);
			}

			return Database.Query<FinancialManagementAccount>("ManagementAccountGetSimpleList", parameters, this.logger);
		}

		/// <summary>
		/// Listar Paginada das Contas Gerenciais.
		/// </summary>
		/// <param name="page">Pagina atual.</param>
		/// <param name="pageSize">Regitros por Pagina.</param>
		/// <param name="searchString">Filtrar.</param>
		/// <param name="referenceCode">Filtrar por Referencia Externa.</param>
		/// <param name="dreAccountID">Filtrar pelo Id da Conta de Dre.</param>
		/// <param name="isCredit">Filtrar por Conta de Credito.</param>
		/// <param name="active">Filtrar apenas as contas Gerenciais Ativas(se tiver NULL ele nao filtra).</param>
		/// <param name="allowPurchase">Filtrar por Contas com o Parametro de Permitir Compra.</param>
		/// <returns>Retorna um PagedList das Contas Gerenciais.</returns>
		public PagedList<FinancialManagementAccount> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, string referenceCode = null, int? dreAccountID = null, bool? isCredit = null, bool? active = null, bool? allowPurchase = null)
		{
			DynamicParameters parameters = new DynamicParameters();

			// page and pageSize are always sent, with defaults 1 and 20; they are also passed to
			// ExecutePagedList below to build the PagedList.
			parameters.Add("installID", this.installAttributes.ClientId);

			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);

			//Parâmetro Opcional
			if (!string.IsNullOrEmpty(searchString))
			{
				parameters.Add("searchString", searchString);
			}

			//Parâmetro Opcional
			if (!string.IsNullOrEmpty(referenceCode))
			{
				parameters.Add("referenceCode", referenceCode);
			}

			//Parâmetro Opcional
			if (dreAccountID != null)
			{
				parameters.Add("dreAccountID", dreAccountID);
			}

			//Parâmetro Opcional
			if (isCredit != null)
			{
				// Unlike List, false is sent as 0 here; a null value omits the parameter so the
				// procedure does not filter on it.
				parameters.Add("isCredit", isCredit == true ? 1 : 0);
			}

			//Parâmetro Opcional
			if (active != null)
			{
				parameters.Add("active", active == true ? 1 : 0);
			}

			//Parâmetro Opcional
			if (allowPurchase != null)
			{
				parameters.Add("allowPurchase", allowPurchase == true ? 1 : 0);
			}

			return Database.ExecutePagedList<FinancialManagementAccount>("ManagementAccountPagedList", page, pageSize, parameters, this.logger);
		}

		/// <summary>
		/// Insere uma conta gerencial.
		/// </summary>
		/// <param name="managementAccount">Conta Gerencial que dejesa-se incluir.</param>
		public void Insert(FinancialManagementAccount managementAccount)
		{
			// The key is per installation, for example ClientId 42 gives
			// "sync-managementaccounts-42"; Update and Delete build the same string and must stay
			// in step with it.
			string redisKey = string.Format("sync-managementaccounts-{0}", this.installAttributes.ClientId.ToString());

			// The cache is cleared before the insert runs, so a failed insert still drops the
			// cache, and a read between the delete and the insert can refill it with the old list.
			RedisHelper.DeleteCache(this.logger, redisKey);

			DynamicParameters parameters = new DynamicParameters();

			parameters.Add("installID", this.installAttributes.ClientId);
			parameters.Add("Name", managementAccount.Name);
			parameters.Add("IsCredit", managementAccount.IsCredit);
			parameters.Add("Active", managementAccount.Active);
			parameters.Add("AllowPurchase", managementAccount.AllowPurchase);
			parameters.Add("AccountingDebitAccountCode", managementAccount.AccountingDebitAccountCode);
			parameters.Add("AccountingCreditAccountCode", managementAccount.AccountingCreditAccountCode);
			parameters.Add("ReferenceCode", managementAccount.ReferenceCode);
			parameters.Add("RelativePosition", managementAccount.RelativePosition);
			parameters.Add("DREAccountID", managementAccount.DreAccountID);

			// ManagementAccountMasterID is omitted when null, leaving the procedure's own default
			// to decide whether the account has a parent.
			if (managementAccount.ManagementAccountMasterID != null)
			{
				parameters.Add("ManagementAccountMasterID", managementAccount.ManagementAccountMasterID);
			}

			//Atribuindo o ID gerado para o item cadastrado.
			managementAccount.ManagementAccountID = Database.ExecuteScalar("ManagementAccountInsert", parameters, this.logger);
		}

		/// <summary>
		/// Atualizar uma conta gerencial.
		/// </summary>
		/// <param name="managementAccount">Conta gerencial a ser atualizada.</param>
		public void Update(FinancialManagementAccount managementAccount)
		{
			string redisKey = string.Format("sync-managementaccounts-{0}", this.installAttributes.ClientId.ToString());

			// As in Insert, the sync cache is cleared before the update executes, even if the
			// update later fails.
			RedisHelper.DeleteCache(this.logger, redisKey);

			DynamicParameters parameters = new DynamicParameters();

			parameters.Add("installID", this.installAttributes.ClientId);
			parameters.Add("ManagementAccountID", managementAccount.ManagementAccountID);
			parameters.Add("Name", managementAccount.Name);
			parameters.Add("IsCredit", managementAccount.IsCredit);
			parameters.Add("Active", managementAccount.Active);
			parameters.Add("AllowPurchase", managementAccount.AllowPurchase);
			parameters.Add("AccountingDebitAccountCode", managementAccount.AccountingDebitAccountCode);
			parameters.Add("AccountingCreditAccountCode", managementAccount.AccountingCreditAccountCode);
			parameters.Add("ReferenceCode", managementAccount.ReferenceCode);
			parameters.Add("RelativePosition", managementAccount.RelativePosition);
			parameters.Add("DREAccountID", managementAccount.DreAccountID);

			// Since a null master ID sends no parameter, whether an update can clear an existing
			// parent depends on the procedure's default.
			if (managementAccount.ManagementAccountMasterID != null)
			{
				parameters.Add("ManagementAccountMasterID", managementAccount.ManagementAccountMasterID);
			}

			Database.Execute("ManagementAccountUpdate", parameters, this.logger);
		}

		/// <summary>
		/// Deleta uma conta gerencial.
		/// </summary>
		/// <param name="managementAccountID">Id da conta gerencial a ser deletada.</param>
		public void Delete(int managementAccountID)
		{
			string redisKey = string.Format("sync-managementaccounts-{0}", this.installAttributes.ClientId.ToString());

			// The cache is cleared first, even when no account with this ID exists or the delete
			// fails.
			RedisHelper.DeleteCache(this.logger, redisKey);

			DynamicParameters parameters = new DynamicParameters();

			parameters.Add("installID", this.installAttributes.ClientId);
			parameters.Add("managementAccountID", managementAccountID);

			Database.Execute("ManagementAccountDelete", parameters, this.logger);
		}

		/// <summary>
		/// Lista todas as contas gerenciais.
		/// </summary>
		/// <returns>Lista de contas gerenciais.</returns>
		public List<FinancialManagementAccount> GetAll()
		{
			DynamicParameters parameters = new DynamicParameters();

			parameters.Add("installID", this.installAttributes.ClientId);

			return Database.Query<FinancialManagementAccount>("ManagementAccountGetAll", parameters, this.logger);
		}
	}
}
