/*
 * Keeps a SQLite database in line with an expected schema and loads synchronized data into it,
 * with every statement running on one DatabaseTransaction supplied by the caller.
 * CheckDatabaseStructure reads the expected table list and creates missing tables. It reconciles
 * existing tables column by column, and a dropped or retyped column is handled by rebuilding the
 * table through a timestamped temp copy. SaveSyncData walks the List properties of a SyncData
 * object by reflection. It deletes rows whose ids are no longer present, then writes the items in
 * batches of QUERY_BUFFER statements.
 */
using RalsaZo.Business;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;
using CyraRel.Logging;
using CyraRel.Models;
using CyraRel.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CyraRel.DataAccess
{
    class Database : BaseDataAccess
    {
        #region PRIVATE PROPERTIES

        /// <summary>
        /// Number of generated item statements joined into one script before it runs; for example,
        /// 2500 items run as scripts of 1000, 1000 and 500 statements.
        /// </summary>
        const int QUERY_BUFFER = 1000;
        /// <summary>
        /// Every command here is enlisted in this transaction. The class never commits or disposes
        /// it, so the caller decides when the work becomes permanent, as DatabaseFile.Prepare does.
        /// </summary>
        DatabaseTransaction transaction;

        #endregion

        #region PUBLIC CONSTRUCTOR

        public Database(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Drops every table from ListTableNames in one script with one DROP statement per line, so
        /// tables whose names start with "sqlite" are left alone. The counter keeps an empty script
        /// from running when there are no tables.
        /// </summary>
        void ClearDatabase()
        {
            StringBuilder sbDropTable = new StringBuilder();
            string sSQL;
            int iDroppedTables = 0;

            List<string> tablesToDrop = ListTableNames();
            foreach (string tableName in tablesToDrop)
            {
                iDroppedTables++;

                sSQL = string.Format("DROP TABLE {0};", tableName);
                sbDropTable.AppendFormat("{0}\r\n", sSQL);
            }

            sSQL = sbDropTable.ToString();
            if (iDroppedTables > 0)
                ExecuteNonQuery(this.transaction, sSQL);
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Builds the expected schema from PdvTableStructureBusiness and applies it table by table:
        /// a missing table is created with all its columns, and an existing one goes to
        /// CheckTableStructure. Tables in the file that are absent from the expected list are not
        /// touched.
        /// </summary>
        public void CheckDatabaseStructure()
        {
            CyraRel.Logging.Logger logger = new CyraRel.Logging.Logger();

            var installAttributes = InstallAttributes.CreateFake(0, "");
            var tableStructureBusiness = new PdvTableStructureBusiness(installAttributes, logger);

            List<TableStructure> tableStructureList = tableStructureBusiness.ListTableStructure();
            foreach (TableStructure tableStructure in tableStructureList)
            {
                if (!CheckTableExists(tableStructure.Name))
                    this.CreateTable(tableStructure);
                else
                    CheckTableStructure(tableStructure);
            }
        }

        /// <summary>
        /// Queries sqlite_master with a bound parameter. ExecuteScalar gives null when no row
        /// matches, so any non-null result means the table exists.
        /// </summary>
        bool CheckTableExists(string tableName)
        {
            string sqlCheckTableName = "SELECT name FROM sqlite_master WHERE type='table' AND name=@tableName;";

            using (SQLiteCommand sqliteCommand = new SQLiteCommand())
            {
                sqliteCommand.Transaction = this.transaction.GetSqLiteTransaction();
                sqliteCommand.CommandText = sqlCheckTableName;
                sqliteCommand.Parameters.AddWithValue("@tableName", tableName);
                var checkTableNameResponse = sqliteCommand.ExecuteScalar();
                return checkTableNameResponse != null;
            }
        }

        /// <summary>
        /// Builds one CREATE TABLE statement with bracketed column names and FullType as the type
        /// text. For a table Items with ID of FullType INTEGER and Name of FullType TEXT, it
        /// produces CREATE TABLE Items ([ID] INTEGER, [Name] TEXT). Any failure is rethrown as
        /// InvalidOperationException naming the table.
        /// </summary>
        public int CreateTable(TableStructure tableStructure)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.AppendFormat("CREATE TABLE {0} (", tableStructure.Name);
                for (int i = 0; i < tableStructure.ColumnDefitions.Count; i++)
                {
                    sbSQL.AppendFormat("{0}[{1}] {2}",
                                       ((i > 0) ? ", " : ""),
                                       tableStructure.ColumnDefitions[i].Name,
                                       tableStructure.ColumnDefitions[i].FullType);
                }

                sbSQL.Append(")");

                var sqlCreateTable = sbSQL.ToString();
                return ExecuteNonQuery(this.transaction, sqlCreateTable);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("Erro ao criar tabela: \"{0}\" -- Erro: {1}", tableStructure.Name, ex.Message));
            }
        }

        /// <summary>
        /// Used by both rebuild methods to remove the original table and then the temp copy; any
        /// failure is rethrown naming the table.
        /// </summary>
        public int DropTable(string tableName)
        {
            try
            {
                string sqlDropTable = string.Format("DROP TABLE {0};", tableName);
                return ExecuteNonQuery(this.transaction, sqlDropTable);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("Erro ao executar DROP TABLE da tabela \"{0}\" -- Erro: {1}", tableName, ex.Message));
            }
        }

        /// <summary>
        /// Returns table names sorted by name, skipping any whose name starts with "sqlite" in any
        /// letter case, such as sqlite_sequence. As a result, SQLite's own tables are never dropped
        /// or snapshotted.
        /// </summary>
        List<string> ListTableNames()
        {
            string sqlTableNames = "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY 1";
            string tableName;
            List<string> tableNames = new List<string>();

            using (SQLiteCommand sqliteCommand = new SQLiteCommand())
            {
                sqliteCommand.Transaction = this.transaction.GetSqLiteTransaction();
                sqliteCommand.CommandText = sqlTableNames;
                using (SQLiteDataReader rdr = sqliteCommand.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        tableName = rdr["name"].ToString();
                        if (tableName.StartsWith("sqlite", StringComparison.CurrentCultureIgnoreCase)) continue;
                        tableNames.Add(tableName);
                    }
                }
            }
            return tableNames;
        }

        public TableStructure GetTableStructure(string tableName)
        {
            // The name is embedded in quotes with each single quote doubled so it stays one SQL
            // string literal; for example, O'Brien becomes 'O''Brien'.
            string sqlGetTableStructure = string.Format("PRAGMA table_info('{0}');", tableName?.Replace("'", "''"));

            TableStructure tableStructure = null;

            using (SQLiteCommand sqliteCommand = new SQLiteCommand())
            {
                sqliteCommand.Transaction = this.transaction.GetSqLiteTransaction();
                sqliteCommand.CommandText = sqlGetTableStructure;

                int iCount = 0;
                using (SQLiteDataReader rdr = sqliteCommand.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        iCount++;
                        if (iCount == 1)
                        {
                            tableStructure = new TableStructure();
                            tableStructure.Name = tableName;
                            tableStructure.ColumnDefitions = new List<TableColumnDefinition>();
                        }

                        tableStructure.ColumnDefitions.Add(new TableColumnDefinition()
                        {
                            CID = Convert.ToInt32(rdr["cid"]),
                            Name = rdr["name"].ToString(),
                            Type = rdr["type"].ToString(),
                            NotNull = RalsaZo.Library.Parser.ToBool(rdr["notnull"].ToString()),
                            DefaultValue = rdr["dflt_value"].ToString(),
                            IsPrimaryKey = RalsaZo.Library.Parser.ToBool(rdr["pk"].ToString()),
                        });
                    }
                }
            }

            return tableStructure;
        }

        /// <summary>
        /// Reconciles one existing table in three passes, matching column names without regard to
        /// case. The passes add missing columns, drop unexpected ones, and rebuild columns whose
        /// Type text differs. After each change, existingTableStructure is updated to mirror the
        /// real table, because the rebuild methods build their temp copy from that description and
        /// would leave out columns if it were stale.
        /// </summary>
        public void CheckTableStructure(TableStructure tableStructure)
        {
            try
            {
                string tableName = tableStructure.Name;

                TableStructure existingTableStructure = GetTableStructure(tableName);
                // At this point existingColumnDefinitions is the same list object as the
                // structure's column list, so columns added in the first pass are also seen by the
                // later passes.
                List<TableColumnDefinition> existingColumnDefinitions = existingTableStructure.ColumnDefitions ?? new List<TableColumnDefinition>();
                List<TableColumnDefinition> expectedColumnDefinitions = tableStructure.ColumnDefitions;

                foreach (var expectedColumn in expectedColumnDefinitions)
                {
                    var existingColumn = existingColumnDefinitions.FirstOrDefault(a => string.Equals(a.Name, expectedColumn.Name, StringComparison.CurrentCultureIgnoreCase));
                    if (existingColumn == null)
                    {
                        // CREATE
                        CreateTableColumn(tableName, expectedColumn);
                        // Records the new column so that a later rebuild in this same call copies
                        // it too.
                        existingTableStructure.ColumnDefitions.Add(expectedColumn);
                    }
                }

                foreach (var existingColumn in existingColumnDefinitions)
                {
                    var expectedColumn = expectedColumnDefinitions.FirstOrDefault(a => string.Equals(a.Name, existingColumn.Name, StringComparison.CurrentCultureIgnoreCase));
                    if (expectedColumn == null)
                    {
                        // DROP
                        DropTableColumn(existingColumn.Name, existingTableStructure);
                        // A new filtered list replaces the structure's list while the loop keeps
                        // iterating the old one, so the foreach is not disturbed.
                        existingTableStructure.ColumnDefitions = existingTableStructure.ColumnDefitions.Where(a => !string.Equals(a.Name, existingColumn.Name, StringComparison.CurrentCultureIgnoreCase)).ToList();
                    }
                }

                foreach (var expectedColumn in expectedColumnDefinitions)
                {
                    var existingColumn = existingColumnDefinitions.FirstOrDefault(a => string.Equals(a.Name, expectedColumn.Name, StringComparison.CurrentCultureIgnoreCase));
                    if (existingColumn != null)
                    {
                        // This is an ordinal, case-sensitive test on Type alone. INTEGER versus
                        // integer triggers a rebuild, while a difference only in FullType does
                        // not.
                        if (!string.Equals(expectedColumn.Type, existingColumn.Type))
                        {
                            // ALTER
                            AlterTableColumn(expectedColumn, existingTableStructure);
                            // Moves the altered column to the end of the description, matching the
                            // column order AlterTableColumn gives the rebuilt table.
                            existingTableStructure.ColumnDefitions = existingTableStructure.ColumnDefitions.Where(a => !string.Equals(a.Name, expectedColumn.Name, StringComparison.CurrentCultureIgnoreCase)).ToList();
                            existingTableStructure.ColumnDefitions.Add(expectedColumn);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("Erro na checagem da estrutura da tabela: \"{0}\" -- Erro: {1}", tableStructure.Name, ex.Message), ex);
            }
        }

        /// <summary>
        /// Adds the column with the plain Type text, unlike CreateTable, which uses FullType. A
        /// failure is rethrown naming the column, its FullType and the table.
        /// </summary>
        int CreateTableColumn(string tableName, TableColumnDefinition collumnDefinition)
        {
            try
            {
                string sqlAlterTable = string.Format("ALTER TABLE {0} ADD COLUMN {1} {2};", tableName, collumnDefinition.Name, collumnDefinition.Type);
                return ExecuteNonQuery(this.transaction, sqlAlterTable);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("Erro ao criar coluna: \"{0}\" do tipo: \"{1}\" na tabela: \"{2}\" -- Erro: {3}", collumnDefinition.Name, collumnDefinition.FullType, tableName, ex.Message));
            }
        }

        /// <summary>
        /// Changes a column's type by rebuilding the table. Rows are copied into a temp table with
        /// the current columns, the original is dropped, and it is recreated with the new
        /// definition placed last. The rows are then copied back by name and the temp table is
        /// dropped. It throws before changing anything if the column is not in the description, and
        /// returns the count from the copy back.
        /// </summary>
        int AlterTableColumn(TableColumnDefinition collumnDefinition, TableStructure currentTableStructure)
        {
            string collumnName = collumnDefinition.Name;

            try
            {
                string tableName = currentTableStructure.Name;
                // The suffix is local time down to the millisecond (17 digits), which keeps the
                // temp name apart from the table's own name.
                string tempTableName = string.Format("Temp_{0}_{1}", currentTableStructure.Name, DateTime.Now.ToString("yyyyMMddHHmmssfff"));

                if (!currentTableStructure.ColumnDefitions.Exists(a => string.Equals(a.Name, collumnName, StringComparison.CurrentCultureIgnoreCase)))
                    throw (new InvalidOperationException(string.Format("Tabela {0} não tem uma coluna {1}", tableName, collumnName)));

                // Create temp table
                TableStructure tempTableStructure = new TableStructure();
                tempTableStructure.Name = tempTableName;
                tempTableStructure.ColumnDefitions = currentTableStructure.ColumnDefitions;
                CreateTable(tempTableStructure);

                // Copy data to temp
                CopyTable(tableName, tempTableName, currentTableStructure.ColumnDefitions);

                // Drop actual
                DropTable(tableName);

                // Create updated table structure
                TableStructure updatedTableStructure = new TableStructure();
                updatedTableStructure.Name = tableName;

                // Removes the old definition by name and appends the new one, so the recreated
                // table keeps the same columns with only this column changed.
                updatedTableStructure.ColumnDefitions = currentTableStructure.ColumnDefitions.Where(a => !string.Equals(a.Name, collumnName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                updatedTableStructure.ColumnDefitions.Add(collumnDefinition);
                CreateTable(updatedTableStructure);

                // Copy data back to addressed table
                int resultCopyTable = CopyTable(tempTableName, tableName, updatedTableStructure.ColumnDefitions);

                // Drop temp
                DropTable(tempTableName);

                return resultCopyTable;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("Erro ao excluir coluna: \"{0}\" da tabela: \"{1}\" -- Erro: {2}", collumnName, collumnName, ex.Message));
            }
        }

        /// <summary>
        /// Copies all rows with INSERT INTO ... SELECT, naming the same column list on both sides
        /// so values move by column name, not position. For columns ID and Name from Items to
        /// Temp_X, it produces INSERT INTO Temp_X (ID, Name) SELECT ID, Name FROM Items;. Every
        /// listed column must exist in both tables.
        /// </summary>
        int CopyTable(string fromTableName, string toTableName, List<TableColumnDefinition> tableCollumns)
        {
            try
            {
                string collumNames = string.Join(", ", tableCollumns.Select(a => a.Name));

                string sqlAlterTable = string.Format("INSERT INTO {0} ({1}) SELECT {1} FROM {2};", toTableName, collumNames, fromTableName);
                return ExecuteNonQuery(this.transaction, sqlAlterTable);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("Erro ao copiar dados da tabela \"{0}\" para a tabela \"{1}\" -- Erro: {2}", fromTableName, toTableName, ex.Message));
            }
        }

        /// <summary>
        /// Removes a column with the same rebuild as AlterTableColumn, except the table is
        /// recreated without the column and only the remaining columns are copied back. The removed
        /// column's data goes away with the temp table.
        /// </summary>
        int DropTableColumn(string collumnName, TableStructure currentTableStructure)
        {
            try
            {
                string tableName = currentTableStructure.Name;
                string tempTableName = string.Format("Temp_{0}_{1}", currentTableStructure.Name, DateTime.Now.ToString("yyyyMMddHHmmssfff"));

                // SQLITE doesn't support of drop a column!

                if (!currentTableStructure.ColumnDefitions.Exists(a => string.Equals(a.Name, collumnName, StringComparison.CurrentCultureIgnoreCase)))
                    throw new InvalidOperationException(string.Format("Tabela {0} não tem uma coluna {1}", tableName, collumnName));

                // Create temp table
                TableStructure tempTableStructure = new TableStructure();
                tempTableStructure.Name = tempTableName;
                tempTableStructure.ColumnDefitions = currentTableStructure.ColumnDefitions;
                CreateTable(tempTableStructure);

                // Copy data to temp
                CopyTable(tableName, tempTableName, currentTableStructure.ColumnDefitions);

                // Drop actual
                DropTable(tableName);

                // Create updated table structure
                TableStructure updatedTableStructure = new TableStructure();
                updatedTableStructure.Name = tableName;
                updatedTableStructure.ColumnDefitions = currentTableStructure.ColumnDefitions.Where(a => !string.Equals(a.Name, collumnName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                CreateTable(updatedTableStructure);

                // Copy data back to addressed table
                int result = CopyTable(tempTableName, tableName, updatedTableStructure.ColumnDefitions);

                // Drop temp
                DropTable(tempTableName);

                return result;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("Erro ao excluir coluna: \"{0}\" da tabela: \"{1}\" -- Erro: {2}", collumnName, collumnName, ex.Message));
            }
        }

        /// <summary>
        /// Applies a SyncData payload and returns the sum of affected-row counts from both phases.
        /// A partial sync first deletes rows whose ids are missing from the payload's id lists, and
        /// every sync then writes the items. Insert is used only for a full sync into an empty
        /// database; otherwise InsertOrReplace is passed, since rows may already exist.
        /// </summary>
        public long SaveSyncData(SyncData syncData, bool isSyncFull, bool emptyDatabase)
        {
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();

            long result;
            long totalAffectedRows = 0;

            CyraRel.Logging.Logger logger = new CyraRel.Logging.Logger();
            var installAttributes = InstallAttributes.CreateFake(0, "");
            var tableStructureBusiness = new PdvTableStructureBusiness(installAttributes, logger);
            List<TableStructure> tableStructureList = tableStructureBusiness.ListTableStructure();

            if (!isSyncFull)
            {
                result = SyncDataDeleteOperations(tableStructureList, syncData);
                totalAffectedRows += result;

                Log.WriteInformation(string.Format("SyncDesktop -- Deleted Records: {0}", result.ToString("#,##0")));
            }

            // The & operator evaluates both bools but gives the same result as &&: Insert only
            // when both flags are true.
            var sqlOperationType = isSyncFull & emptyDatabase ? SqlOperationType.Insert : SqlOperationType.InsertOrReplace;

            result = SyncDataInsertOperations(tableStructureList, syncData, sqlOperationType);
            totalAffectedRows += result;

            Log.WriteInformation(string.Format("SyncDesktop -- Inserted/Replaceded Records: {0}", result.ToString("#,##0")));
            stopWatch.Stop();
            Log.WriteInformation(string.Format("SaveSyncData() executado -- {0} linhas afetadas -- {1} ms", totalAffectedRows.ToString("#,##0"), stopWatch.ElapsedMilliseconds.ToString("#,##0")));

            return totalAffectedRows;
        }

        /// <summary>
        /// For each List property naming a known table, reads the companion property
        /// &lt;Name&gt;IdsList (for Buttons, that is ButtonsIdsList) and deletes every row whose
        /// key is not listed. A missing companion throws, while a null or empty list skips the
        /// table, so this phase never empties a table. The id-list properties are themselves List
        /// types and are skipped unless the lookup finds a structure under their name.
        /// </summary>
        long SyncDataDeleteOperations(List<TableStructure> tableStructureList, SyncData syncData)
        {
            Type type = syncData.GetType();
            PropertyInfo[] propertyInfoList = type.GetProperties();

            int totalDeletedRecords = 0;
            long result = 0;

            foreach (PropertyInfo property in propertyInfoList)
            {
                if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    string tableName = property.Name;
                    TableStructure tableStructure = UtilsDesktop.GetTableStructure(property.Name, tableStructureList);
                    if (tableStructure == null) continue;

                    PropertyInfo propertyIdsList = type.GetProperty($"{property.Name}IdsList");
                    if (propertyIdsList == null) throw new InvalidOperationException($"Objeto: {type.FullName} tem uma propriedade: {property.Name} mas não tem uma propriedade: {property.Name}IdsList");
                    // The cast requires the companion property to be List<long>; any other type
                    // makes it throw.
                    List<long> ids = (List<long>)propertyIdsList.GetValue(syncData, null);

                    if (ids != null && ids.Count > 0)
                    {
                        string sqlDelete = GetDeleteSqlNotIn(tableStructure, ids);
                        totalDeletedRecords = ExecuteNonQuery(this.transaction, sqlDelete);
                        result += totalDeletedRecords;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Treats the first column definition as the key. For a table Buttons whose first column is
        /// ID, with ids 3 and 7, it returns DELETE FROM Buttons WHERE ID NOT IN (3,7);. Callers
        /// only pass non-empty lists.
        /// </summary>
        string GetDeleteSqlNotIn(TableStructure tableStructure, List<long> listIds)
        {
            string primaryKeyColumnName = tableStructure.ColumnDefitions[0].Name;

            string sqlDelete = string.Format("DELETE FROM {0} WHERE {1} NOT IN ({2});",
                                    tableStructure.Name,
                                    primaryKeyColumnName,
                                    string.Join(",", listIds)
                                );
            return sqlDelete;
        }

        /// <summary>
        /// Writes every List property naming a known table. For the five button tables below, the
        /// incoming items' own ids first delete rows not among them, on full and partial syncs
        /// alike. Then all items go to SyncDataInsertItems. Returns deleted plus written counts.
        /// </summary>
        long SyncDataInsertOperations(List<TableStructure> tableStructureList, SyncData syncData, SqlOperationType sqlOperationType)
        {
            Type type = syncData.GetType();
            PropertyInfo[] propertyInfoList = type.GetProperties();

            long result = 0;
            long totalRowsAffected = 0;

            foreach (PropertyInfo property in propertyInfoList)
            {
                if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    string tableName = property.Name;
                    TableStructure tableStructure = UtilsDesktop.GetTableStructure(property.Name, tableStructureList);
                    if (tableStructure == null) continue;

                    IList itemsToSync = (IList)property.GetValue(syncData, null);

                    List<long> listIds = null;

                    // In this method, only these table names get the delete; other tables keep
                    // rows that are absent from the payload.
                    switch (tableName)
                    {
                        case "ButtonGroups":
                            listIds = syncData.ButtonGroups.Select(x => Convert.ToInt64(x.ID)).ToList();
                            break;

                        case "Buttons":
                            listIds = syncData.Buttons.Select(x => Convert.ToInt64(x.ID)).ToList();
                            break;

                        case "ButtonGroupPrinters":
                            listIds = syncData.ButtonGroupPrinters.Select(x => Convert.ToInt64(x.ID)).ToList();
                            break;

                        case "ButtonItemComboPrinters":
                            listIds = syncData.ButtonItemComboPrinters.Select(x => Convert.ToInt64(x.ID)).ToList();
                            break;

                        case "ButtonComboItemPrinters":
                            listIds = syncData.ButtonComboItemPrinters.Select(x => Convert.ToInt64(x.ID)).ToList();
                            break;
                    }

                    if (listIds != null && listIds.Count() > 0)
                    {
                        string sqlDelete = GetDeleteSqlNotIn(tableStructure, listIds);
                        totalRowsAffected = ExecuteNonQuery(this.transaction, sqlDelete);
                        result += totalRowsAffected;
                    }

                    totalRowsAffected = SyncDataInsertItems(tableStructure, itemsToSync, sqlOperationType);
                    result += totalRowsAffected;

                }
            }

            return result;
        }

        /// <summary>
        /// Turns each item into one statement through GetSqlInsertOrUpdateFromObject and runs them
        /// as scripts of up to QUERY_BUFFER lines. A script is flushed when the buffer is full or
        /// at the last item, and the counts are summed. A null list returns 0, and an empty list
        /// runs nothing.
        /// </summary>
        long SyncDataInsertItems(TableStructure tableStructure, IList listItems, SqlOperationType sqlOperationType)
        {
            if (listItems == null) return 0;

            string sqlStatement;

            // INSERT
            StringBuilder sbAllSql = new StringBuilder();
            int bufferCount = 0;

            int result = 0;
            long totalAffectedRows = 0;
            for (int i = 0; i < listItems.Count; i++)
            {
                bufferCount++;

                sqlStatement = GetSqlInsertOrUpdateFromObject(tableStructure, listItems[i], sqlOperationType);
                sbAllSql.AppendLine(sqlStatement);

                // The last-index test flushes the final partial batch. With exactly 1000 items,
                // the 1000th fills the buffer and is also the last, so one script runs.
                if (bufferCount >= QUERY_BUFFER || i == (listItems.Count - 1))
                {
                    sqlStatement = sbAllSql.ToString();
                    result = ExecuteNonQuery(this.transaction, sqlStatement);
                    totalAffectedRows += result;

                    bufferCount = 0;
                    sbAllSql = new StringBuilder();
                }
            }
            return totalAffectedRows;
        }

        /// <summary>
        /// Concatenates GenerateTableSnapshot output for each table from ListTableNames, in name
        /// order, each followed by CRLF.
        /// </summary>
        public string GenerateDatabaseSnapShot()
        {
            StringBuilder sbSnapshot = new StringBuilder();
            string sqlTableData;

            List<string> tableNames = ListTableNames();
            foreach (string tableName in tableNames)
            {
                sqlTableData = GenerateTableSnapshot(this.transaction, tableName);
                sbSnapshot.Append(sqlTableData);
                sbSnapshot.Append("\r\n");
            }

            sqlTableData = sbSnapshot.ToString();
            return sqlTableData;
        }
        #endregion
    }
}
