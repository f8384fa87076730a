using RalsaZo.DataAccess.Financial;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Financial
{
    /// <summary>
    ///     Define lógicas para os objetos Tipos de Pagamento.
    /// </summary>
    public class PaymentTypeBusiness
    {
        #region Constructors

        private readonly InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;
        private readonly PaymentTypeDataAccess paymentTypeDataAccess;
        public PaymentTypeBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.paymentTypeDataAccess = new PaymentTypeDataAccess(installAttributes, logger);
        }

        #endregion

        #region Public

        /// <summary>
        ///     Obtém um registro através do id.
        /// </summary>
        /// <param name="paymentTypeID">ID do tipo de pagamento.</param>
        /// <returns>Tipo de pagamento.</returns>
        public PaymentType Get(int paymentTypeID)
        {
            var result = this.paymentTypeDataAccess.Get(paymentTypeID);
            foreach (var item in result.PaymentConditions)
            {
                // Each condition costs its own dependency query. CanDelete is set only here and in
                // Save, never by List or ListAll.
                item.CanDelete = !this.GetPaymentConditionRecordDependency(item.PaymentConditionID).HasDependencies;
            }
            return result;
        }

        /// <summary>
        ///     Obtém uma lista com os tipos de pagamentos.
        /// </summary>
        /// <param name="paymentTypeID">Id que será filtrado, caso não seja informado será obtido todos.</param>
        /// <param name="active">
        ///     Flag indicando se deseja obter os ativos, inativos ou todos:
        ///     true -- Obtém os ativos.
        ///     false -- Obtém os inativos.
        ///     null -- Obtém independente se está ativo ou inativo.
        /// </param>
        /// <param name="forceClearCache">
        ///     Flag indicando se os caches serão limpados.
        ///     true -- Os caches serão limpados.
        ///     false -- Os caches não serão limpados.
        /// </param>
        /// <param name="defaultOnly">Flag indicando se devem ser retornados apenas os meio de pagamentos já disponibilizados.</param>
        /// <returns>Lista de tipos de pagamento.</returns>
        public List<PaymentType> List(int? paymentTypeID = null, bool? active = null, bool forceClearCache = false, bool? defaultOnly = null)
        {
            var paymentType = this.paymentTypeDataAccess.List(
                paymentTypeID,
                active,
                forceClearCache,
                defaultOnly);

            // Conditions are filtered by the same active flag but not by paymentTypeID or
            // defaultOnly, and are then grouped in memory. A type with no match gets an empty
            // list, not null.
            var paymentConditions = this.paymentTypeDataAccess.PaymentConditionList(active, forceClearCache);
            foreach (var pt in paymentType)
            {
                pt.PaymentConditions = paymentConditions.Where(x => x.PaymentTypeID == pt.PaymentTypeID).ToList();
            }

            return paymentType;
        }

        /// <summary>
        ///     Obtém todas as condições de pagamentos de todos os tipos.
        /// </summary>
        /// <returns>Condições de pagamentos.</returns>
        public virtual List<PaymentType> ListAll()
        {
            var result = paymentTypeDataAccess.ListAll();
            // Conditions are loaded without an active filter.
            var resultConditions = paymentTypeDataAccess.PaymentConditionList();

            foreach (var currentPaymentType in result)
            {
                currentPaymentType.PaymentConditions = resultConditions
                    .Where(paymentCondition => paymentCondition.PaymentTypeID == currentPaymentType.PaymentTypeID)
                    .ToList();
            }
            return result;
        }

        /// <summary>
        ///     Obtém uma lista páginada dos tipos de pagamentos.
        /// </summary>
        /// <param name="page">Página que será retornada.</param>
        /// <param name="pageSize">Quantidade por página.</param>
        /// <param name="searchTerm">Termo que será utilizado no filtro.</param>
        /// <param name="active">Flag indicando se o registro está ativo ou não.</param>
        /// <param name="isPdv">Flag booleano indicando se os meios de pagamentos devem ser restritos a PDV.</param>
        /// <returns>Lista paginada com os tipos de pagamentos.</returns>
        public PagedList<PaymentType> GetPagedList(
            int page = 1,
            int pageSize = 20,
            string searchTerm = null,
            bool? active = null,
            bool? isPdv = null)
        {
            return this.paymentTypeDataAccess.GetPagedList(page, pageSize, searchTerm, active, isPdv);
        }

        /// <summary>
        ///     Salva um Tipo de Pagamento.
        /// </summary>
        /// <param name="paymentType">Tipo de pagamento que será salvo.</param>
        /// <returns>Tipo de pagamento resultante da operação.</returns>
        public virtual PaymentType Save(PaymentType paymentType)
        {
            // An ID of 0 marks a new record and goes to Insert, and any other value goes to
            // Update. Both paths recompute CanDelete on the returned conditions.
            if (paymentType.PaymentTypeID == 0)
            {
                var insertedPaymentType = this.paymentTypeDataAccess.Insert(paymentType);
                foreach (var item in insertedPaymentType.PaymentConditions)
                {
                    item.CanDelete = !this.GetPaymentConditionRecordDependency(item.PaymentConditionID).HasDependencies;
                }
                return insertedPaymentType;
            }

            var updatedPaymentType = this.paymentTypeDataAccess.Update(paymentType);
            foreach (var item in updatedPaymentType.PaymentConditions)
            {
                item.CanDelete = !this.GetPaymentConditionRecordDependency(item.PaymentConditionID).HasDependencies;
            }
            return updatedPaymentType;
        }

        /// <summary>
        ///     Exclui um tipo de pagamento.
        /// </summary>
        /// <param name="paymentTypeID">ID do tipo de pagamento que será excluído.</param>
        public void Delete(int paymentTypeID)
        {
            // No dependency check runs here; CheckForDependencies is a separate call.
            this.paymentTypeDataAccess.Delete(paymentTypeID);
        }

        /// <summary>
        ///     Obtém uma lista com os meios de pagamentos disponíveis no PDV.
        /// </summary>
        /// <returns>Lista com as formas de pagamento.</returns>
        public List<PaymentType> PosList()
        {
            return this.paymentTypeDataAccess.PosList();
        }

        /// <summary>
        ///     Atualiza os valores dos meios de pagamento para o PDV.
        /// </summary>
        /// <param name="posPaymentTypes">Meios de pagamentos.</param>
        public void PosUpdate(List<PaymentType> posPaymentTypes)
        {
            this.paymentTypeDataAccess.PosUpdate(posPaymentTypes);
        }

        /// <summary>
        /// Verifica dependencias para um Tipo de Pagamento. Verificando também suas Condições de Pagamento.
        /// </summary>
        /// <param name="paymentTypeID">Id do Tipo de Pagamento.</param>
        /// <returns>RecordDependency com as informações das dependencias.</returns>
        public RecordDependency CheckForDependencies(int paymentTypeID)
        {
            // Get already queries each condition's dependencies, and the overload below queries
            // them again.
            var paymentType = this.Get(paymentTypeID);
            return this.CheckForDependencies(paymentType);
        }


        /// <summary>
        /// Verifica dependencias para um Tipo de Pagamento. Verificando também suas Condições de Pagamento.
        /// </summary>
        /// <param name="paymentType">Tipo de Pagamento a ser avaliado as dependências.</param>
        /// <returns>RecordDependency com as informações das dependencias de acordo com os filtros.</returns>
        public RecordDependency CheckForDependencies(PaymentType paymentType)
        {
            var paymentTypeDependency = this.GetPaymentTypeRecordDependency(paymentType.PaymentTypeID);
            // Conditions are examined whether or not the type itself has dependencies.
            foreach (var item in paymentType.PaymentConditions)
            {
                var conditionDependency = this.GetPaymentConditionRecordDependency(item.PaymentConditionID);
                if (conditionDependency.HasDependencies)
                {
                    // Condition dependencies are appended to the type's list. Message reflects the
                    // type's own dependencies, or the first condition's when the type has none.
                    paymentTypeDependency.ListDependencies.AddRange(conditionDependency.ListDependencies);
                    paymentTypeDependency.HasDependencies = true;
                    paymentTypeDependency.Message = paymentTypeDependency.Message ?? conditionDependency.Message;
                }
            }

            return paymentTypeDependency;
        }

        /// <summary>
        /// Verifica dependencias para um Tipo de Pagamento.
        /// </summary>
        /// <param name="paymentTypeID">Id do Tipo de Pagamento que será avaliada as dependências.</param>
        /// <returns>RecordDependency com as informações das dependencias do Tipo de Pagamento.</returns>
        private RecordDependency GetPaymentTypeRecordDependency(int paymentTypeID)
        {
            var recordDependency = new RecordDependency();
            var pagamentoTypeDependency = this.paymentTypeDataAccess.ListPaymentTypeDependencies(paymentTypeID);
            recordDependency.ListDependencies = pagamentoTypeDependency;

            // ListDependencies is assigned even when it is empty. In that case this method leaves
            // HasDependencies and Message unset.
            if (pagamentoTypeDependency.Count > 0)
            {
                recordDependency.HasDependencies = true;
                recordDependency.Message = Database.GetRecordDependencyMessage(pagamentoTypeDependency);
            }

            return recordDependency;
        }

        /// <summary>
        /// Verifica dependencias para uma Condição de Pagamento.
        /// </summary>
        /// <param name="paymentConditionID">Id da Condição de Pagamento que será avaliada as dependências.</param>
        /// <returns>RecordDependency com as informações das dependencias da Condição de Pagamento.</returns>
        private RecordDependency GetPaymentConditionRecordDependency(int paymentConditionID)
        {
            var recordDependency = new RecordDependency();
            var conditionDependency = this.paymentTypeDataAccess.ListPaymentConditionDependencies(paymentConditionID);
            recordDependency.ListDependencies = conditionDependency;

            if (conditionDependency.Count > 0)
            {
                recordDependency.HasDependencies = true;
                recordDependency.Message = Database.GetRecordDependencyMessage(conditionDependency);
            }

            return recordDependency;
        }

        public List<PaymentType> ListAvailableInSale()
        {
            // All types are loaded regardless of their active flag and without clearing caches.
            // The final filter keeps active types with at least one condition enabled for sale,
            // and conditions are matched on IsActiveSale only.
            var paymentType = this.paymentTypeDataAccess.List(null, null, false, null);
            var paymentConditions = this.paymentTypeDataAccess.PaymentConditionList();
            foreach (var pt in paymentType)
            {
                pt.PaymentConditions = paymentConditions.Where(x => x.PaymentTypeID == pt.PaymentTypeID && x.IsActiveSale).ToList();
            }
            return paymentType.Where(x => x.PaymentConditions.Count > 0 && x.Active).ToList();
        }


        public List<PaymentType> ListAvailableInPurchase()
        {
            // Works the same way as the sale list, but matches conditions on IsActivePurchase.
            var paymentType = this.paymentTypeDataAccess.List(null, null, false, null);
            var paymentConditions = this.paymentTypeDataAccess.PaymentConditionList();
            foreach (var pt in paymentType)
            {
                pt.PaymentConditions = paymentConditions.Where(x => x.PaymentTypeID == pt.PaymentTypeID && x.IsActivePurchase).ToList();
            }
            return paymentType.Where(x => x.PaymentConditions.Count > 0 && x.Active).ToList();
        }

        /// <summary>
        ///     Obtém uma lista de condições de pagamentos.
        /// </summary>
        /// <returns>Condições de pagamentos.</returns>
        public virtual List<PaymentCondition> PaymentConditionList()
        {
            return this.paymentTypeDataAccess.PaymentConditionList();
        }

        #endregion
    }
}
