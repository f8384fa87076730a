/*
 * Runs the background spreadsheet import for items, and defines which import columns exist and
 * which ones are mandatory. It reads trimmed cell values by their mapped column index, and turns
 * the parsed rows into a summary with counts and Portuguese messages for the user. It also queues
 * an item for the supported e-commerce (B2C) platforms. Tag, internal code and validation lookups
 * are passed on to ItemDataAccess. Whether a column is mandatory depends on
 * installAttributes.SourceId, which is shared state of the partial class. GetRowValue relies on
 * the IsRequired and ColumnIndex values of the ItemFileColumn entries that ListFileColumns builds.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.General;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using RalsaZo.Business.B2cIntegration;
using RalsaZo.Erp.Interfaces.Logging;
using EnumHelper = RalsaZo.Models.Utils.EnumHelper;

namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {
        /// <summary>
        /// Queue entry point: deserializes requestJson, runs ImportXlsUsingUrl with the ProcessId,
        /// and reports its returned string as both ResponseMessage and ResponseUrl. Every exception
        /// is caught, logged with the queue id and returned as IsSuccess=false instead of being
        /// rethrown, so the caller sees failure only through the response.
        /// </summary>
        public QueueProcessResponse BackgroundImportXlsUsingUrlQueue(string queueID, string requestJson)
        {
            var response = new QueueProcessResponse();
            try
            {
                var config = JsonHelper.Deserialize<BackgroundImportXlsUsingUrl>(requestJson);

                // A null config is turned into an exception so that it goes through the same
                // logging and failure response as any other error in the catch block.
                if (config == null)
                {
                    throw new InvalidOperationException($"Deserialize requestJson resultou em BackgroundImportXlsUsingUrl=null");
                }

                response.ResponseMessage = ImportXlsUsingUrl(config.ProcessId);
                response.ResponseUrl = response.ResponseMessage;

                response.IsSuccess = true;


                return response;
            }
            catch (Exception ex)
            {
                // Only ex.Message goes into the returned text; the full exception is passed to the
                // logger below.
                var message = $"Erro ao processar Importação de produtos em background -- {ex.Message}";

                logger.WriteError(ex, message, $"QueueID={queueID}", MethodInfo.GetCurrentMethod());

                response.IsSuccess = false;
                response.ResponseMessage = message;
                return response;
            }
        }

        /// <summary>
        /// Builds one ItemFileColumn per ItemFileColumnTypes value, in the order EnumHelper.List
        /// yields them, using the enum description as the display text. Only the IsInsert column
        /// gets the insert flag, and IsRequired is the inverse of ColumnIsNotRequired for the
        /// current install's SourceId.
        /// </summary>
        public List<ItemFileColumn> ListFileColumns()
        {
            var fileColumnsList = new List<ItemFileColumn>();

            foreach (ItemFileColumnTypes item in EnumHelper.List<ItemFileColumnTypes>())
            {
                var isInsert = item.Equals(ItemFileColumnTypes.IsInsert);
                var isRequired = !ColumnIsNotRequired(item, installAttributes.SourceId);
                fileColumnsList.Add(new ItemFileColumn(item, EnumHelper.GetEnumDescription(item), isInsert, isRequired));
            }

            return fileColumnsList;
        }
        /// <summary>
        /// Returns true when a column may be left unmapped. The first list is optional for every
        /// source; the second list is optional only when sourceId is 93. Example: Weight gives true
        /// for any source; CfopInternal gives true for source 93 and false for, say, source 1; a
        /// type in neither list gives false and so becomes required.
        /// </summary>
        private static bool ColumnIsNotRequired(ItemFileColumnTypes type, int sourceId)
        {
            var isNotRequiredColumns = new List<ItemFileColumnTypes>()
            {
                ItemFileColumnTypes.IsInsert,
                ItemFileColumnTypes.AdditionalInfo,
                ItemFileColumnTypes.Weight,
                ItemFileColumnTypes.NetWeight,
                ItemFileColumnTypes.Size,
                ItemFileColumnTypes.Cest,
                ItemFileColumnTypes.Department,
                ItemFileColumnTypes.TributationNFCe,
                ItemFileColumnTypes.TributationCST,
                ItemFileColumnTypes.TributationCSOSN,
                ItemFileColumnTypes.TributationICMSST,
                ItemFileColumnTypes.TributationPISCST,
                ItemFileColumnTypes.TributationCOFINSCST,
                ItemFileColumnTypes.TributationIPICST,
                ItemFileColumnTypes.MaxDiscount,
                ItemFileColumnTypes.VariationName,
                ItemFileColumnTypes.Unit
            }.AsReadOnly();

            if (isNotRequiredColumns.Contains(type))
                return true;

            var isGalratorMode = sourceId == 93;
            var addNotRequiredColumns = new List<ItemFileColumnTypes>()
            {
                ItemFileColumnTypes.CfopInternal,
                ItemFileColumnTypes.CfopExternal,
                ItemFileColumnTypes.CfopExternalSp,
                ItemFileColumnTypes.ProductCodeB2c,
                ItemFileColumnTypes.TributationCFOP,
                ItemFileColumnTypes.TributationCSTPIS,
                ItemFileColumnTypes.TributationCSTCOFINS,
                ItemFileColumnTypes.TributationCSTIPI,
                ItemFileColumnTypes.TributationStCreditCSOSN,
                ItemFileColumnTypes.TributationPISAliquotOrValue,
                ItemFileColumnTypes.TributationCOFINSAliquotOrValue,
                ItemFileColumnTypes.TributationIPIAliquotOrValue,
                ItemFileColumnTypes.TributationCalcBasisPIS,
                ItemFileColumnTypes.TributationCalcBasisPISST,
                ItemFileColumnTypes.TributationCalcBasisCOFINS,
                ItemFileColumnTypes.TributationCalcBasisCOFINSST,
                ItemFileColumnTypes.TributationCalcBasisIPI
            }.AsReadOnly();

            // A type not in the first list reaches this point, so for any sourceId other than 93
            // it is always treated as required.
            if (isGalratorMode)
                return addNotRequiredColumns.Contains(type);
            else
                return false;
        }
        /// <summary>
        /// Finds the column configured for the type. A ColumnIndex of -1 means the column is not
        /// mapped: an optional unmapped column yields a null rowValue, while a required unmapped
        /// column, or a type missing from the list, throws InvalidOperationException. Callers must
        /// therefore read null as "not provided".
        /// </summary>
        private void GetRowValue(ItemFileColumnTypes FileColumnType, List<ItemFileColumn> fileColumnsList, DataRow row, out ItemFileColumn fileColumn, out string rowValue)
        {
            fileColumn = fileColumnsList.FirstOrDefault(a => a.ColumnType == FileColumnType);

            if (fileColumn == null || fileColumn.ColumnIndex == -1)
            {
                if (fileColumn == null || fileColumn.IsRequired)
                {
                    throw new InvalidOperationException($"Collumn {FileColumnType} not configured in list");
                }

                rowValue = null;
                return;
            }

            // A DBNull cell becomes an empty string here, not null, so an empty mapped cell can be
            // told apart from an unmapped optional column.
            rowValue = row[fileColumn.ColumnIndex].ToString().Trim();
        }
        /// <summary>
        /// Compares using the current culture, ignoring case and nonspacing marks such as accents,
        /// so "Café" and "cafe" count as equal; the result can change with the thread's culture.
        /// </summary>
        private bool StringCompare(string str1, string str2)
        {
            return String.Compare(str1, str2, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreNonSpace) == 0;
        }
        /// <summary>
        /// Fills the summary from the parsed rows. ErrorsQuantity counts rows that have an error or
        /// a warning. The insert, update, delete and unchanged counts leave out only rows with an
        /// Error, so a row with just a warning is counted in both. Messages are added only for
        /// nonzero counts, in a fixed order: operations, tags, new lookup records, then CFOP links.
        /// The Insert*Quantity counters and their name lists are only read here and must already be
        /// set by the caller.
        /// </summary>
        private void FormatImportTableValidate(ref ImportTableValidate response, ref List<ItemXls> recodsList)
        {
            response.ItemQuantity = recodsList.Count;
            response.ErrorsQuantity = recodsList.Count(a => !string.IsNullOrEmpty(a.Error) || !string.IsNullOrEmpty(a.Warning));
            response.Items = recodsList;
            // Replacing the list drops any messages that were already on response.
            response.ValidationMessages = new List<ImportValidationMessage>();

            #region Validações para mensagem
            // Example: three Insert rows without an error plus one Insert row with an Error give
            // InsertQuantity 2 and the message "Serão incluidos 2 produtos".
            response.InsertQuantity = response.Items.Count(a => string.IsNullOrEmpty(a.Error) && a.RecordOperation == RecordOperations.Insert);
            if (response.InsertQuantity > 0)
            {
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertQuantity == 1 ? string.Format("Será incluido 1 produto", response.InsertQuantity) : String.Format("Serão incluidos {0} produtos", response.InsertQuantity)
                });
            }

            response.UpdateQuantity = response.Items.Count(a => string.IsNullOrEmpty(a.Error) && a.RecordOperation == RecordOperations.Update);
            if (response.UpdateQuantity > 0)
            {
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.UpdateQuantity == 1 ? string.Format("Será atualizado 1 produto", response.UpdateQuantity) : String.Format("Serão atualizados {0} produtos", response.UpdateQuantity)
                });
            }

            response.DeleteQuantity = response.Items.Count(a => string.IsNullOrEmpty(a.Error) && a.RecordOperation == RecordOperations.Delete);
            if (response.DeleteQuantity > 0)
            {
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.DeleteQuantity == 1 ? string.Format("Será excluído 1 produto", response.DeleteQuantity) : String.Format("Serão excluídos {0} produtos", response.DeleteQuantity)
                });
            }

            response.NoChangesQuantity = response.Items.Count(a => string.IsNullOrEmpty(a.Error) && a.RecordOperation == RecordOperations.None);
            if (response.NoChangesQuantity > 0)
            {
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.NoChangesQuantity == 1 ? string.Format("Não será alterado 1 produto", response.NoChangesQuantity) : String.Format("Não serão alterados {0} produtos", response.NoChangesQuantity)
                });
            }

            // TagList may be null. A single tag is named in the message; several tags are reported
            // only by their count.
            if (response.TagList != null && response.TagList.Count > 0)
            {
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = (response.TagList.Count == 1 ? "Será adicionada 1 nova tag: " + response.TagList.FirstOrDefault()?.Name : String.Format("Serão adicionadas {0} novas tags", response.TagList.Count))
                });
            }

            if (response.InsertItemUnitQuantity > 0)
            {
                // ItemUnit must not be null whenever InsertItemUnitQuantity is positive, because
                // Select is called on it; the names are joined with commas and no spaces.
                var msgItemUnit = String.Join(",", response.ItemUnit.Select(x => x.Name));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertItemUnitQuantity == 1 ? string.Format("Será adicionada 1 unidade: {0}", msgItemUnit) : String.Format("Serão adicionadas {0} novas unidades: {1}", response.InsertItemUnitQuantity, msgItemUnit)
                });
            }

            if (response.InsertBrandQuantity > 0)
            {
                // Same rule as for units: Brand must not be null when InsertBrandQuantity is
                // positive.
                var msgBrand = String.Join(",", response.Brand.Select(x => x.Name));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertBrandQuantity == 1 ? string.Format("Será adicionada 1 nova marca: {0}", msgBrand) : String.Format("Serão adicionadas {0} marcas: {1}", response.InsertBrandQuantity, msgBrand)
                });
            }

            if (response.InsertCategoryQuantity > 0)
            {
                var msgCategory = String.Join(",", response.Category.Select(x => x.Name));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertCategoryQuantity == 1 ? string.Format("Será adicionada 1 nova categoria: {0}", msgCategory) : String.Format("Serão adicionadas {0} novas categorias: {1}", response.InsertCategoryQuantity, msgCategory)
                });
            }

            if (response.InsertSubcategoryQuantity > 0)
            {
                var msgSubcategory = String.Join(",", response.Subcategory.Select(x => x.Name));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertSubcategoryQuantity == 1 ? string.Format("Será adicionada 1 nova subcategoria: {0}", msgSubcategory) : String.Format("Serão adicionadas {0} nova subcategoria: {1}", response.InsertSubcategoryQuantity, msgSubcategory)
                });
            }


            //ecommerce
            if (response.InsertEcommerceCategoryQuantity > 0)
            {
                // EcommerceCategory must not be null when InsertEcommerceCategoryQuantity is
                // positive, since its names are joined here.
                var msgEcommerceCategory = String.Join(",", response.EcommerceCategory.Select(x => x.Name));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertEcommerceCategoryQuantity == 1 ? string.Format("Será adicionada 1 nova categoria da loja virtual: {0}", msgEcommerceCategory) : String.Format("Serão adicionadas {0} novas categorias da loja virtual: {1}", response.InsertEcommerceCategoryQuantity, msgEcommerceCategory)
                });
            }

            if (response.InsertEcommerceSubcategoryQuantity > 0)
            {
                var msgEcommerceSubcategory = String.Join(",", response.EcommerceSubcategory.Select(x => x.Name));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertEcommerceSubcategoryQuantity == 1 ? string.Format("Será adicionada 1 nova subcategoria da loja virtual: {0}", msgEcommerceSubcategory) : String.Format("Serão adicionadas {0} novas subcategorias da loja virtual: {1}", response.InsertEcommerceSubcategoryQuantity, msgEcommerceSubcategory)
                });
            }


            if (response.InsertPosButtonGroupQuantity > 0)
            {
                // PosButtonGroup must not be null when InsertPosButtonGroupQuantity is positive.
                var msgPosButtonGroup = String.Join(",", response.PosButtonGroup.Select(x => x.Name));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertPosButtonGroupQuantity == 1 ? string.Format("Será adicionada 1 novo grupo de botão no PDV: {0}", msgPosButtonGroup) : String.Format("Serão adicionadas {0} novos grupos de botões no PDV: {1}", response.InsertPosButtonGroupQuantity, msgPosButtonGroup)
                });
            }

            if (response.InsertTaxCalcQuantity > 0)
            {
                // The names are built in both cases, but only the single-item message shows them;
                // the plural message shows just the count.
                var msgTaxCalc = String.Join(",", response.TaxCalcList.Select(x => x.Name));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertTaxCalcQuantity == 1 ? string.Format("Será adicionada 1 nova matriz fiscal: {0}", msgTaxCalc) : String.Format("Serão adicionadas {0} novas matrizes fiscais", response.InsertTaxCalcQuantity)
                });
            }

            // This filter checks Error == null instead of IsNullOrEmpty, so a row whose Error is
            // an empty string is still counted. The plural message shows the number of matching
            // rows and then InsertCfopItemQuantity; for example, 5 rows and a quantity of 2 give
            // "Serão vinculados 5 produtos a 2 CFOPs".
            if ((response.Items.Where(a => !string.IsNullOrEmpty(a.CfopCode) && a.Error == null).ToList().Count) > 0)
            {
                
                var msgCfops = String.Join(",", response.Items.Where(a => !string.IsNullOrEmpty(a.CfopCode) && a.Error == null).ToList().Select(x => x.CfopCode));
                response.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = response.InsertCfopItemQuantity == 1 ? string.Format("Será vinculado 1 produto a CFOP:", msgCfops) : String.Format("Serão vinculados {0} produtos a {1} CFOPs", response.Items.Where(a => !string.IsNullOrEmpty(a.CfopCode) && a.Error == null).ToList().Count, response.InsertCfopItemQuantity)
                });
            }

            #endregion
        }

        /// <summary>
        /// Goes through the install's B2C configurations for MVP, Anymarket and Intelipost and
        /// skips every other platform. For each one it queues the item through a new
        /// B2cIntegrationBusiness built with that configuration. A null or empty configuration list
        /// returns without doing anything.
        /// </summary>
        public void InsertQueueToB2C(InstallSummaryInfo installSummaryInfo, Item item)
        {
            var messageHeader = $"Fila para integração e-Commerce (B2C)";

            try
            {
                if (installSummaryInfo.B2cConfigurationList == null || installSummaryInfo.B2cConfigurationList.Count <= 0)
                    return;

                foreach (var b2cConfig in installSummaryInfo.B2cConfigurationList.Where(aa => aa.B2cPlatformID == B2cPlatformEnum.MVP || aa.B2cPlatformID == B2cPlatformEnum.Anymarket || aa.B2cPlatformID == B2cPlatformEnum.Intelipost).ToList())
                {
                    UserQueueSourceEnum queueType;
                    // MVP and Anymarket get a full item queue (B2cSendItem), while Intelipost gets
                    // only a price queue (B2cSendItemPrice); the log line records the check, not
                    // the creation.
                    if (b2cConfig.B2cPlatformID == B2cPlatformEnum.MVP || b2cConfig.B2cPlatformID == B2cPlatformEnum.Anymarket)
                    {
                        queueType = UserQueueSourceEnum.B2cSendItem;
                        logger.WriteMessage($"{messageHeader} [{b2cConfig.B2cPlatformID}]", $"Verificar se criará fila do produto [{item.ItemID} - {item.Name}]", MethodInfo.GetCurrentMethod());
                    }
                    else
                    {
                        queueType = UserQueueSourceEnum.B2cSendItemPrice;
                        logger.WriteMessage($"{messageHeader} [{b2cConfig.B2cPlatformID}]", $"Verificar se criará fila do preço do produto [{item.ItemID} - {item.Name}]", MethodInfo.GetCurrentMethod());
                    }

                    int? shopId = null;
                    // Whether a queue entry is really created is decided inside QueueInsertToB2C,
                    // which receives the item's id, name and tags.
                    new B2cIntegrationBusiness(installAttributes, logger, b2cConfig).QueueInsertToB2C(queueType, item.ItemID, item.Name, item.Tags);

                }
            }
            catch (Exception ex)
            {
                var message = $"Erro ao criar fila do produto [{item.ItemID} - {item.Name}] para o e-Commerce: [{ex.Message}]";
                logger.WriteError(ex, message, messageHeader, MethodInfo.GetCurrentMethod());
                // The error is logged and then rethrown as a plain Exception that carries only the
                // message, so the caller loses the original exception type. Configurations after
                // the failing one are not processed.
                throw new Exception(message);
            }
        }
        /// <summary>
        /// Each data-access call in this file creates a new ItemDataAccess with the install's
        /// attributes and logger.
        /// </summary>
        public List<Item> GetImportValidation(string processId)
        {
            return new ItemDataAccess(installAttributes, logger).GetImportValidation(processId);
        }
        public void InsertItemTag(int itemId, string tagName)
        {
            new ItemDataAccess(installAttributes, logger ).InsertItemTag(itemId, tagName);
        }
        /// <summary>
        /// One ItemDataAccess instance is reused for all entries, and each key/value pair inserts
        /// one tag for that item id. Dictionary keys are unique, so one call adds at most one tag
        /// per item. An exception stops the loop and leaves the earlier inserts in place.
        /// </summary>
        public void InsertItemTagList(Dictionary<int, string> itemTagList)
        {
            var itemDataAccess = new ItemDataAccess(installAttributes, logger);
            foreach (var item in itemTagList)
            {
                itemDataAccess.InsertItemTag(item.Key, item.Value);
            }
        }
        /// <summary>
        /// Passes the item id and internal code straight to ItemDataAccess.SaveInternalCode without
        /// checking them here.
        /// </summary>
        public void SaveInternalCode(int itemId, string internalCode)
        {
            new ItemDataAccess(installAttributes, logger).SaveInternalCode(itemId, internalCode);
        }
    }
}
