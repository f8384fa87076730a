using RalsaZo.Models.Sync;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyraRel
{
    public static partial class UtilsDesktop
    {
        /// <summary>
        /// Estrutura da tabela com o nome informado (nome da lista do SyncData)
        /// </summary>
        public static TableStructure GetTableStructure(string tableName, List<TableStructure> tableStructureList)
        {
            return tableStructureList.FirstOrDefault(a => string.Equals(a.Name, tableName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
