using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;

namespace RalsaZo.Business
{
    //Antes de criar uma nova tabela, verificar com atenção se não existe alguma tabela que contenha um campo de IsObsoleteOrDeleted, pois a tabela já existe e é utilizada no DataSync.

    /// <summary>
    /// Classe que tem a responsabilidade de verificar se as tabelas sobre o "Prototype" foram criadas no banco de dados.
    /// </summary>
    public partial class PdvTableStructureBusiness
    {
        /// <summary>
        /// Held for the whole life of the instance and never reassigned; the constructor stores the
        /// argument as given, with no null check.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Partial class: other parts read these two fields, so both must be set here.
        /// </summary>
        public PdvTableStructureBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
    }
}
