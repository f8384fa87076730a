/*
 * Validates item spreadsheet rows, writes any problem into each row's Error or Warning, and
 * updates the existing items that valid rows match. ValidateImportFileAsync loads tax and catalog
 * lookups once and runs a format pass over every row. It then runs an awaited per-row pass that
 * checks database duplicates, barcode rules, tax-regime rules and template equality, and then maps
 * names to IDs, saves and tags. Later steps act only on rows whose Error is still null, so the
 * order of checks matters. Afterwards it stores import totals and may queue a sitemap refresh;
 * ValidateBarCodeAsync, the existence checks and StringCompare support this flow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalsaZo.Library;
using RalsaZo.DataAccess;
using System.Threading.Tasks;
using System;
using RalsaZo.Models;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Tax;
using RalsaZo.Models.Report;
using System.Data;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Library.Mail;
using RestSharp;

namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {

        /// <summary>
        /// Validates the rows of an imported item spreadsheet, updates the existing items and records the import totals
        /// </summary>
        /// <param name="recordsList"></param>
        /// <param name="userMasterID"></param>
        /// <param name="userType"></param>
        /// <param name="import"></param>
        /// <returns></returns>
        public async Task<Result<ItemXls>> ValidateImportFileAsync(List<ItemXls> recordsList, int userMasterID, string userType, RalsaZo.Models.Erp.Import import = null)
        {
            // Holds the outcome. Errors receives the ten-error limit message during the loop, and
            // Entities is filled with the full row list only at the very end.
            var result = new Result<ItemXls>();

            // Company ID used for the configuration lookup, the database barcode and balance-code
            // checks, the CompanyID written onto saved rows and the queued sitemap refresh.
            var companyRalsazo = BelsarenCompanyID;
            Configuration config;

            using (var configurationBusiness = new ConfigurationBusiness())
            {
                // The configuration is read once; below, only its NotSearchGs1Items flag is
                // consulted, to decide whether the per-row external barcode lookup runs.
                config = await configurationBusiness.GetConfigurationByCompanyIDAsync(companyRalsazo);
                // These lookups are loaded once and shared by both passes. ncmList is also written
                // to in the second pass, so a TaxItemTypeID set for one row's NCM is seen by later
                // rows that use the same NCM.
                var ncmList = await _itemDataAccess.GetAllNcmAsync();
                // CFOP entries; a row's CfopCode must equal one Code exactly, with no trimming or
                // case folding.
                var cfopList = await GetAllTaxCfopAsync();
                // Rows match their CstDescription text against these values with StringCompare,
                // and in the mapping step the matching key replaces that text.
                var lisCST = await GetDictionaryCSTAsync();
                // Table of known CST entries; rows are matched on the numeric Code and, for the
                // regime and PIS/COFINS rules, also on TaxTributeID and TaxRegimeID.
                var taxCSTList = await GetAllTaxCstAsync();
                
                // Keys are integers and values are the names a row may give in TaxItemTypeValue;
                // further down a Key of 0 is treated as no match, which is what FirstOrDefault
                // yields here when no pair matches.
                var lisTaxItem = await GetDictionaryNcmTaxItemAsync();

                // ICMS CST codes accepted at the end of the first pass, also used as the first
                // filter for the ICMS ST CST. Codes are compared as two-character text, so a row
                // value of "0" passes only because of the padding further down.
                var cstAllowedICMS = new string[] { "00", "10", "20", "30", "40", "41", "50", "51", "60", "70", "90" };
                // ICMS ST codes that carry substitution; each is also in cstAllowedICMS, so an ST
                // code has to pass both lists.
                var cstAllowedICMSST = new string[] { "10", "30", "60", "70", "90" };
                // In the first pass only these ICMS CSTs may carry a positive reduction
                // percentage.
                var cstICMSHasReduction = new string[] { "20", "70" };
                // Same reduction rule for the ICMS ST CST, with its own two codes.
                var cstICMSSTHasReduction = new string[] { "10", "70" };

                // Item types a row's ItemType must match through StringCompare; the matching key
                // is later written back into ItemType.
                var listItensType = itensType();

                //Get itens EAN Code duplicated in this part
                var duplicateBarcodes = recordsList.GroupBy(x => x.BarCode).Where(g => g.Count() > 1 && g.Key != "SEMGTIN").Select(g => g.Key).ToList();

                // Balance codes used by more than one row, ignoring null and empty ones. Example:
                // rows with balance codes "12", "12" and "" give ["12"], and both "12" rows fail
                // later. The barcode list above skips only the SEMGTIN placeholder, so two rows
                // with a null barcode form one group and both are flagged.
                var duplicateBalanceCodes = recordsList.Where(x => !string.IsNullOrEmpty(x.BalanceCode)).GroupBy(x => x.BalanceCode).Where(g => g.Count() > 1).Select(g => g.Key).ToList();

                //generate grafic for user
                using (var importBusiness = new ImportBusiness())
                {
                    // Creates the import's count and graph record before any row is checked. Its
                    // ImportGraph.Configs supplies the TaxEqual and TaxRegime settings read in the
                    // second pass, and the same result object is handed back when the totals are
                    // updated.
                    RalsaZo.Models.Integration.ImportCountItemsResult importCountItemsResult = await importBusiness.AddImportCountItemsAndGraphAsync(import, userMasterID);
                    RalsaZo.Models.Integration.ImportGraph importgrph = importCountItemsResult.ImportGraph;


                    // First pass: synchronous field checks over every row. Each failing check
                    // assigns Error or Warning outright, so when a row fails several checks only
                    // the last message survives, though the row still counts as failed because
                    // Error is non-null.
                    recordsList.ForEach(record => 
                    {
                        //the sale value on the virtual store must be lower than one million, higher values are replaced by 999999
                        if (record.EcommerceSaleValue > new decimal(999999))
                        {
                            // Example: an EcommerceSaleValue of 1500000 becomes 999999 and the row
                            // gets a warning, not an error, so it continues through validation.
                            record.EcommerceSaleValue = new decimal(999999);

                            record.Warning = string.Format("O preço do item na loja virtual deve ser inferior a um milhão (1000000). O item será cadastrado com o preço de 999999,00 -- {0}", record.EcommerceSaleValue);
                        }


                        /*if is trying to pass pdv group and category but just only one are informed in the record, return error*/
                        bool hasOnlyOneInfoToPdv = (!string.IsNullOrWhiteSpace(record.PdvGroup) && string.IsNullOrWhiteSpace(record.PdvCombo)) ||
                            (string.IsNullOrWhiteSpace(record.PdvGroup) && !string.IsNullOrWhiteSpace(record.PdvCombo));

                        if (hasOnlyOneInfoToPdv)
                        {
                            // A PDV group or button given alone is dropped. Both names are cleared
                            // so the later ID mapping finds no match and leaves the PDV IDs null,
                            // and the row only gets a warning.
                            record.PdvGroup = null;
                            record.PdvCombo = null;
                            record.Warning = "Para definir uma categoria e botão do PDV, ambos os valores devem estar preenchidos.";
                        }

                        /* Category validation*/
                        //if it is trying to insert any subcategory info without pass any category
                        if (string.IsNullOrWhiteSpace(record.CategoryName) && !string.IsNullOrWhiteSpace(record.SubcategoryName))
                        {
                            // A subcategory without a category is cleared; the row continues with
                            // a warning.
                            record.SubcategoryName = null;
                            record.Warning = "Subcategoria do produto sem especificar uma Categoria do produto.";
                        }


                        //if it is trying to insert any ecommerce subcategory info without pass any ecommerce category
                        if (string.IsNullOrWhiteSpace(record.EcommerceCategoryName) && !string.IsNullOrWhiteSpace(record.EcommerceSubcategoryName))
                        {
                            // A warning, not an error, so the row still goes on to the later
                            // checks.
                            record.EcommerceCategoryName = null;
                            record.Warning = "Subcategoria na loja virtual sem especificar uma Categoria na loja virtual.";
                        }
                        /* END Category validation**/


                        /*barcode duplicated in the file*/
                        if (duplicateBarcodes.Contains(record.BarCode))
                        {
                            // Every row sharing a repeated barcode fails, the first occurrence
                            // included, because the duplicate list holds barcode values rather
                            // than positions.
                            record.Error = "Codigo de barras duplicado na planilha. -- Codigos duplicados:" + record.BarCode;
                        }

                        /*ItemType Validation**/
                        if (string.IsNullOrWhiteSpace(record.ItemType) ||  
                            !listItensType.Any(x => StringCompare(x.Value, record.ItemType)))
                        {
                            // ItemType is required: a blank value or one not among the item-type
                            // values fails the row, and the message lists every accepted value.
                            record.Error = "Tipo de item inválido -- ItemType: " + record.ItemType + "  Valores possíveis:" + string.Join(", ", from x in listItensType select x.Value);
                        }

                        
                        /*item status validation*/
                        if (!string.IsNullOrWhiteSpace(record.ActiveValue) && 
                            !StringCompare(record.ActiveValue, "sim") && 
                            !StringCompare(record.ActiveValue, "não"))
                        {
                            // A blank status is accepted here; in the mapping step a blank or any
                            // value other than sim becomes inactive.
                            record.Error = "Valor inválido -- Status do item: " + record.ActiveValue;
                        }


                        /*Item in stock validation*/
                        if (!string.IsNullOrWhiteSpace(record.InStockValue) && 
                            !StringCompare(record.InStockValue, "sim") && 
                            !StringCompare(record.InStockValue, "não"))
                        {
                            // The else branch is reached only when InStock is blank, sim or não.
                            // Stock fields are all-or-none unless stock control is não: InStock
                            // sim with a minimum of 5 and a blank current stock fails, while all
                            // three blank passes, and InStock não with only a minimum also passes.
                            record.Error = "Valor inválido -- Campo \"Controlar estoque\": " + record.InStockValue + " O valor do campo deve ser \"Sim\" ou \"Não\"";
                        }
                        //if only part of the stock fields is informed and the stock control is not disabled, return error
                        else if ((string.IsNullOrWhiteSpace(record.InStockValue) || 
                            string.IsNullOrWhiteSpace(record.StockMinimumValue) || 
                            string.IsNullOrWhiteSpace(record.StockCurrentValue)) &&
                            (!string.IsNullOrWhiteSpace(record.InStockValue) || !string.IsNullOrWhiteSpace(record.StockMinimumValue) || !string.IsNullOrWhiteSpace(record.StockCurrentValue)) &&
                            !StringCompare(record.InStockValue, "não"))
                        {
                            record.Error = "Os campos de estoque atual e de estoque mínimo devem estar preenchidos";
                        }


                        /*Ncm validation**/
                        if (!string.IsNullOrWhiteSpace(record.NcmCode) && 
                            !ncmList.Any(x => x.NcmCode == record.NcmCode))
                        {
                            // The NCM code is optional, but a given one must equal a code in the
                            // list exactly.
                            record.Error = "O código NCM informado não existe!";
                        }

                        /*Cfop validation**/
                        if (!string.IsNullOrWhiteSpace(record.CfopCode) && 
                            !cfopList.Any(x => x.Code == record.CfopCode)) record.Error = "O código CFOP informado não existe!";

                        /* CstNfe validation */
                        if (!string.IsNullOrWhiteSpace(record.CstDescription) && !lisCST.Any(x => StringCompare(record.CstDescription, x.Value)))
                        {
                            // CstDescription is optional; a given value must match a CST
                            // dictionary value under StringCompare.
                            record.Error = "Origem e tabela do produto inválido -- Operação do Item: " + record.CstDescription;
                        }

                        /*
                         Validate tax item Type(NCM registered with the tax information)
                         */
                        if (!string.IsNullOrWhiteSpace(record.TaxItemTypeValue) && !lisTaxItem.Any(x => StringCompare(x.Value, record.TaxItemTypeValue)))
                        {
                            // TaxItemTypeValue is optional; a given value must match one of the
                            // tax item type names, and all of them are listed in the message.
                            record.Error = "Tipo do Item nos impostos inválido -- Valor Informado: " + record.TaxItemTypeValue + "  Valores possíveis:" + string.Join(", ", lisTaxItem.Select(x => x.Value));
                        }

                        /*balance code duplicated in the file*/
                        if (duplicateBalanceCodes.Contains(record.BalanceCode))
                        {
                            // Balance codes repeated inside the file fail here; codes already
                            // saved in the database are checked in the second pass.
                            record.Error = "Código da Balança duplicado -- BalanceCode:" + record.BalanceCode;
                        }


                        /*controlled sale validation*/
                        if (!string.IsNullOrWhiteSpace(record.ControlledSaleValue))
                        {
                            // Controlled sale is optional but, when present, must read sim or não
                            // under StringCompare.
                            if (!StringCompare(record.ControlledSaleValue, "sim") && !StringCompare(record.ControlledSaleValue, "não"))
                            {
                                record.Error = "Valor campo \"Venda controlada\" inválido -- " + record.ControlledSaleValue;
                            }

                        }

                        /*tax validations */

                        // verifica se possui algum valor de imposto
                        bool hasTax = !string.IsNullOrEmpty(record.IcmsCST) || !string.IsNullOrEmpty(record.IcmsAliq) ||
                            !string.IsNullOrEmpty(record.IcmsReductionPercentual) || !string.IsNullOrEmpty(record.IcmsFCPAliquote) ||
                            !string.IsNullOrEmpty(record.IcmsSTCST) || !string.IsNullOrEmpty(record.IcmsSTAliq) ||
                            !string.IsNullOrEmpty(record.IcmsSTSubstitutionAliquote) || !string.IsNullOrEmpty(record.IcmsSTModeAliquote) ||
                            !string.IsNullOrEmpty(record.IcmsSTReductionPercentual) || !string.IsNullOrEmpty(record.IcmsSTFCPAliquote) ||
                            !string.IsNullOrEmpty(record.PisCST) || !string.IsNullOrEmpty(record.PisAliq) ||
                            !string.IsNullOrEmpty(record.CofinsCST) || !string.IsNullOrEmpty(record.CofinsAliq);

                        // True when any of the four CST fields is filled; only then are those
                        // fields normalized below.
                        bool hasICMS = !string.IsNullOrWhiteSpace(record.IcmsCST) || !string.IsNullOrWhiteSpace(record.IcmsSTCST) ||
                            !string.IsNullOrWhiteSpace(record.PisCST) || !string.IsNullOrWhiteSpace(record.CofinsCST);


                        if (hasICMS)
                        {
                            // Only the exact text "0" is widened to "00" so it can match the
                            // two-character code lists; other single digits such as "5" are left
                            // as given.
                            if (record.IcmsCST == "0")
                            {
                                record.IcmsCST = record.IcmsCST.PadLeft(2, '0');
                            }

                            if (record.IcmsSTCST == "0")
                            {
                                record.IcmsSTCST = record.IcmsSTCST.PadLeft(2, '0');
                            }

                            // PIS and COFINS CSTs get the same widening of a bare "0".
                            if (record.PisCST == "0")
                            {
                                record.PisCST = record.PisCST.PadLeft(2, '0');
                            }

                            if (record.CofinsCST == "0")
                            {
                                record.CofinsCST = record.CofinsCST.PadLeft(2, '0');
                            }
                        }

                        /*
                        Validate ICMS CST code and aliquote
                        */
                        bool hasICMSTax = !string.IsNullOrWhiteSpace(record.IcmsCST);

                        // Whether a CST is present decides if it must be an integer; a blank CST
                        // skips this check.
                        if (hasICMSTax)
                        {
                            int cstIcmsNumeric = 0;

                            // int.TryParse accepts signed integers, so "-5" passes here and is
                            // then rejected by the allowed-code list at the end of this pass.
                            if (!int.TryParse(record.IcmsCST, out cstIcmsNumeric))
                            {
                                record.Error = "O valor do CST do ICMS deve ser númerico. -- Valor Informado: " + record.IcmsCST;
                            }
                        }

                        double aliqIcms = 0;

                        // Blank aliquotes are allowed. double.TryParse uses the current culture,
                        // so whether "7,5" or "7.5" is accepted depends on the thread culture.
                        if (!string.IsNullOrWhiteSpace(record.IcmsAliq) && !double.TryParse(record.IcmsAliq, out aliqIcms))
                        {
                            record.Error = "O valor da Aliquota do ICMS deve ser númerico. -- Valor Informado: " + record.IcmsAliq;
                        }

                        double reductionPercentual = 0;

                        // The reduction percentage is optional; when present it must parse as a
                        // number.
                        if (!string.IsNullOrWhiteSpace(record.IcmsReductionPercentual) && !double.TryParse(record.IcmsReductionPercentual, out reductionPercentual))
                        {
                            record.Error = "O valor do Percentual de Redução do ICMS deve ser númerico. -- Valor Informado: " + record.IcmsReductionPercentual;
                        }

                        double fcpAliquote = 0;

                        // The FCP aliquote follows the same optional-but-numeric rule.
                        if (!string.IsNullOrWhiteSpace(record.IcmsFCPAliquote) && !double.TryParse(record.IcmsFCPAliquote, out fcpAliquote))
                        {
                            record.Error = "O valor da Aliquota do FCP do ICMS deve ser númerico. -- Valor Informado: " + record.IcmsFCPAliquote;
                        }

                        /* validates the ICMS ST */
                        bool hasICMSSTTax = !string.IsNullOrWhiteSpace(record.IcmsSTCST);
                        // The ST CST is validated only when filled; a blank ST CST skips every ST
                        // code check in both passes.
                        if (hasICMSSTTax)
                        {
                            double cstIcmsSTNumeric = 0;

                            // The ST CST is parsed with double.TryParse, so "10.0" passes here and
                            // then fails the exact text match against cstAllowedICMS in the block
                            // at the end of this pass.
                            if (!double.TryParse(record.IcmsSTCST, out cstIcmsSTNumeric))
                            {
                                record.Error = "O valor do CST do ICMS ST deve ser númerico. -- Valor Informado: " + record.IcmsSTCST;
                            }
                        }

                        double aliqIcmsST = 0;

                        //the aliquote can be empty if the ST don't exists
                        if (!string.IsNullOrWhiteSpace(record.IcmsSTAliq) && !double.TryParse(record.IcmsSTAliq, out aliqIcmsST))
                        {
                            record.Error = "O valor da Aliquota do ICMS ST deve ser númerico. -- Valor Informado: " + record.IcmsSTAliq;
                        }

                        // Substitution aliquote and MVA are optional and only need to parse as
                        // numbers.
                        if (!string.IsNullOrWhiteSpace(record.IcmsSTSubstitutionAliquote) && !double.TryParse(record.IcmsSTSubstitutionAliquote, out double aliqIcmsSTSub))
                        {
                            record.Error = "O valor da Aliquota de Substituição do ICMS ST deve ser númerico. -- Valor Informado: " + record.IcmsSTSubstitutionAliquote;
                        }

                        if (!string.IsNullOrWhiteSpace(record.IcmsSTModeAliquote) && !double.TryParse(record.IcmsSTModeAliquote, out double mvaIcmsST))
                        {
                            record.Error = "O valor do MVA do ICMS ST deve ser númerico. -- Valor Informado: " + record.IcmsSTModeAliquote;
                        }

                        double reductionPercentualST = 0;

                        // Reduction and FCP values for ST also only need to be blank or numeric.
                        if (!string.IsNullOrWhiteSpace(record.IcmsSTReductionPercentual) && !double.TryParse(record.IcmsSTReductionPercentual, out reductionPercentualST))
                        {
                            record.Error = "O valor do CST do ICMS deve ser númerico. -- Valor Informado: " + record.IcmsSTReductionPercentual;
                        }


                        double fcpAliquoteST = 0;

                        if (!string.IsNullOrWhiteSpace(record.IcmsSTFCPAliquote) && !double.TryParse(record.IcmsSTFCPAliquote, out fcpAliquoteST))
                        {
                            record.Error = "O valor do CST do ICMS deve ser númerico. -- Valor Informado: " + record.IcmsSTFCPAliquote;
                        }


                        /*pis cst and aliquote*/
                        bool hasPisTax = !string.IsNullOrWhiteSpace(record.PisCST);

                        // PIS and COFINS CSTs must be integers and their aliquotes numbers; the
                        // same checks run again in the second pass after the allowed-list test.
                        if (hasPisTax)
                        {
                            int cstPisNumeric = 0;

                            if (!int.TryParse(record.PisCST, out cstPisNumeric))
                            {
                                record.Error = "O valor do CST do PIS deve ser númerico. -- Valor Informado: " + record.PisCST;
                            }
                        }

                        double aliqPis = 0;

                        if (!string.IsNullOrWhiteSpace(record.PisAliq) && !double.TryParse(record.PisAliq, out aliqPis))
                        {
                            record.Error = "O valor da Aliquota do PIS deve ser númerico. -- Valor Informado: " + record.PisAliq;
                        }

                        /*cofins cst and aliquote*/

                        bool hasCOFTax = !string.IsNullOrWhiteSpace(record.CofinsCST);

                        // COFINS uses the same rule as PIS.
                        if (hasCOFTax)
                        {
                            int cstCOFNumeric = 0;

                            if (!int.TryParse(record.CofinsCST, out cstCOFNumeric))
                            {
                                record.Error = "O valor do CST do COFINS deve ser númerico. -- Valor Informado: " + record.CofinsCST;
                            }
                        }

                        double aliqCOF = 0;

                        if (!string.IsNullOrWhiteSpace(record.CofinsAliq) && !double.TryParse(record.CofinsAliq, out aliqCOF))
                        {
                            record.Error = "O valor da Aliquota do COFINS deve ser númerico. -- Valor Informado: " + record.CofinsAliq;
                        }


                        /* validate the ICMS CST/CSOSN and the percentual of reduction, each cst has a specific percentual of reduction */
                        if (record.Error == null && hasICMSTax)
                        {
                            // Reached only when no error was set so far, so the int.Parse below
                            // receives text that passed int.TryParse. Example: "20" is in the
                            // list, parses to 20 and then needs a taxCSTList entry with Code 20.
                            if (!cstAllowedICMS.Contains(record.IcmsCST))
                            {
                                record.Error = "CST/CSOSN incompatível com o Regime Tributário -- ICMS CST: " + record.IcmsCST;
                            }
                            else if (taxCSTList.Where(b => b.Code == int.Parse(record.IcmsCST)).ToList().Count <= 0)
                            {
                                record.Error = "CST/CSOSN inexistente -- ICMS CST: " + record.IcmsCST;
                            }
                            else if (!cstICMSHasReduction.Contains(record.IcmsCST) && RalsaZo.Library.Parser.ToDecimal(record.IcmsReductionPercentual) > decimal.Zero)
                            {
                                // Any positive reduction fails a CST outside cstICMSHasReduction;
                                // for example CST "00" with reduction "10" fails, while "20" with
                                // "10" passes.
                                record.Error = "Informado percentual de redução para CST que não possui esta Percentual de redução permitido -- ICMS CST: " + record.IcmsCST;
                            }
                        }

                        /* validate the ICMS ST CST/CSOSN and the percentual of reduction */
                        if (record.Error == null && hasICMSSTTax)
                        {
                            // ICMS ST filters run in order: general ICMS list, substitution list,
                            // CST table, then the reduction rule. Example: "00" passes the first
                            // list but fails the second; the int.Parse further on is reached only
                            // with one of the listed digit pairs.
                            if (!cstAllowedICMS.Contains(record.IcmsSTCST))
                            {
                                record.Error = "CST/CSOSN incompatível com o Regime Tributário -- ICMS ST CST:" + record.IcmsSTCST;
                            }
                            else if (!cstAllowedICMSST.Contains(record.IcmsSTCST))
                            {
                                record.Error = "Informado CST/CSOSN de ICMSST que não possui Substituição Tributária -- ICMS ST CST:" + record.IcmsSTCST;
                            }
                            else if (taxCSTList.Where(b => b.Code == int.Parse(record.IcmsSTCST)).ToList().Count <= 0)
                            {
                                record.Error = "CST/CSOSN inexistente -- ICMS ST CST: " + record.IcmsSTCST;
                            }
                            else if (!cstICMSSTHasReduction.Contains(record.IcmsSTCST) && RalsaZo.Library.Parser.ToDecimal(record.IcmsSTReductionPercentual) > decimal.Zero)
                            {
                                // Reduction on the ST side is allowed only for the two codes in
                                // cstICMSSTHasReduction.
                                record.Error = "Informado percentual de redução para CST que não possui esta Percentual de redução permitido -- ICMS ST CST: " + record.IcmsSTCST;
                            }
                        }
                    });

                    // Row count taken before the second pass; it gates the external barcode
                    // lookup, which runs only for imports of at most 100 rows.
                    int itensToImport = recordsList.Count;

                    // Second pass: each row is awaited in turn, so its database lookups and
                    // updates finish before the next row starts. The loop can end early at the
                    // ten-error limit.
                    foreach (var item in recordsList)
                    {
                        // record, item and, later, itemImport all refer to the same object, so an
                        // assignment through one is seen through the others.
                        var record = item;

                        // Matches rows with the same barcode ignoring case, unless this row's
                        // barcode is SEMGTIN.
                        System.Func<ItemXls, bool> duplicatedCode = x => record.BarCode != "SEMGTIN" && x.BarCode.Equals(record.BarCode, StringComparison.CurrentCultureIgnoreCase);
                        bool itemDuplicate = false;

                        System.Func<ItemXls, bool> duplicatedId = x => x.ItemID == record.ItemID;
                        var itemWithId = recordsList.Where(duplicatedId).ToList();

                        System.Func<ItemXls, bool> duplicatedBalanceCode = x => !string.IsNullOrEmpty(x.BalanceCode) && x.BalanceCode.Equals(record.BalanceCode) && x.BarCode.ToLower() != record.BarCode.ToLower();
                        bool itemBalanceCodeDuplicated = duplicatedBalanceCode(item);

                        System.Func<ItemXls, bool> sameNameOrInternalCode = x => x.Name == record.Name || x.InternalCode == record.InternalCode;

                        //check if the ERP code already exists on the company
                        var itemExists = await GetItemExistsByErpCodeAsync(record.ErpCode, record.ItemID, BelsarenCompanyID);

                        // The ERP-code lookup is awaited for every row, including rows without an
                        // ERP code, but it fails the row only when ErpCode is not null. It runs
                        // before the error guards below and can replace an earlier message.
                        if (record.ErpCode != null && itemExists)
                        {
                            record.Error = "Já existe um item cadastrado com o código ERP informado! -- campo Código ERP";
                        }

                        // The in-file barcode duplicate scan applies only to rows already tied to
                        // an item (ItemID above zero) with no error so far; it excludes the row
                        // itself through Equals.
                        if (!itemDuplicate && item.Error == null && item.ItemID > 0)
                        {
                            itemDuplicate = recordsList.Where(duplicatedCode).Where(data => !data.Equals(item)).ToList().Count > 0;
                        }

                        // Rows found to be duplicates skip all database and barcode checks and go
                        // straight to the duplicate error in the else branch.
                        if (itemDuplicate == false)
                        {
                            //check if there is already a item with the inserted barcode on the db
                            var itemExistsOnDb = await GetItemExistsByBarcodeAsync(record.BarCode, companyRalsazo);

                            // A new row whose barcode already exists for the company becomes an
                            // update by taking the ItemID of the first item the barcode lookup
                            // returns; the save step further down depends on that positive ItemID.
                            if (itemExistsOnDb)
                            {
                                //the item already exists and is being updated. In the case of update by barcode, merging the item with the existing one
                                if (item.ItemID == 0)
                                {
                                    // GetItemByBarcodeAsync is called without a company argument,
                                    // unlike the exists check above, which is scoped to
                                    // companyRalsazo.
                                    record.ItemID = (await GetItemByBarcodeAsync(item.BarCode)).FirstOrDefault().ItemID;
                                }
                            }

                            // Balance-code checks run only for rows with no error and a non-null
                            // balance code; an empty string still enters this block.
                            if (item.Error == null && item.BalanceCode != null)
                            {
                                if (itemBalanceCodeDuplicated == false)
                                {
                                    // Searches the other rows for the same balance code under a
                                    // different barcode; any hit fails the row.
                                    itemBalanceCodeDuplicated = recordsList.Where(duplicatedBalanceCode).Where(data => !data.Equals(item)).ToList().Count > 0;
                                }

                                // Only when no other row conflicts is the database asked whether
                                // the balance code is already saved for the company.
                                if (itemBalanceCodeDuplicated == false)
                                {
                                    //check if there is a balance code duplicated on the db
                                    var existsItemBalanceCodeOnDb = await GetItemExistsByBalanceCodeAsync(item.BalanceCode, companyRalsazo);

                                    if (existsItemBalanceCodeOnDb == true && item.ItemID != record.ItemID)
                                    {
                                        record.Error = "Código da Balança duplicado -- BalanceCode:" + item.BalanceCode;
                                    }
                                }
                                else
                                {
                                    // Reached when another row in the file carries this balance
                                    // code with a different barcode.
                                    record.Error = "Código da Balança duplicado -- BalanceCode:" + item.BalanceCode;
                                }
                            }

                            // The count covers every row in the list, including errors from the
                            // first pass and rows not yet reached. Example: if the first pass
                            // failed ten rows, the first row to reach here adds the limit message
                            // and the loop stops; rows after it get no database checks, updates or
                            // tags.
                            var errorCount = recordsList.Where(x => x.Error != null).ToList().Count;

                            if (errorCount >= 10)
                            {
                                result.Errors.Add(new Error { Message = "É permitido no máximo 10 erros por documento." });
                                break;
                            }

                            // Barcodes must be digits only, 8 to 13 characters. Example:
                            // "12345678" passes, while "1234567" (7 digits), "12345678901234" (14)
                            // or any letter fails. Empty barcodes and SEMGTIN skip this check.
                            if (record.Error == null && !string.IsNullOrEmpty(record.BarCode) && record.BarCode != "SEMGTIN")
                            {
                                //the barcode must have only digits and between 8 and 13 characters
                                string expression = @"^\d+$";
                                Regex BarCodeRegex = new Regex(expression);

                                if (record.BarCode.Length > 13 || record.BarCode.Length < 8 || !BarCodeRegex.IsMatch(record.BarCode))
                                {
                                    record.Error = "Código de barras inválido.Valor informado: " + record.BarCode;
                                }
                            }

                            // The external barcode lookup is skipped only when NotSearchGs1Items
                            // is true; any other value lets it run.
                            if (config.NotSearchGs1Items != true)
                            {
                                //the GS1 validation is only done for small imports
                                if (record.Error == null && record.BarCode != "SEMGTIN" && itensToImport <= 100)
                                {
                                    // Only rows with no error that are not SEMGTIN, in imports of
                                    // 100 rows or fewer, are looked up; a 101-row import skips
                                    // this for every row.
                                    bool isItemGS1 = false;

                                    using (var barcodeValidation = new BarcodeValidationBusiness())
                                    {
                                        // A new BarcodeValidationBusiness is created and disposed
                                        // for each row that is looked up.
                                        isItemGS1 = await barcodeValidation.ValidateBarcodeAndGetGS1Async(item.BarCode);
                                    }

                                    // The row fails whenever the lookup returns false, for new and
                                    // already-saved barcodes alike.
                                    if ((!itemExistsOnDb && !isItemGS1) || (itemExistsOnDb && !isItemGS1))
                                    {
                                        record.Error = "O EAN informado não é válido!";
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Rows flagged by the in-file duplicate scan get this error,
                            // overwriting any earlier message.
                            record.Error = "Codigo de barras duplicado -- Codigos duplicados:" + item.BarCode;
                        }


                        // Read for every row, whatever its state. The TaxEqual setting must be
                        // text bool.Parse accepts, such as "True" or "false", or an exception ends
                        // the whole validation.
                        bool taxEqual = bool.Parse(importgrph.Configs["TaxEqual"]);

                        // Regime block for rows that are still error-free. int.Parse on IcmsCST is
                        // safe here because the first pass required an integer before Error could
                        // stay null.
                        if (record.Error == null)
                        {
                            if(!string.IsNullOrWhiteSpace(record.IcmsCST))
                            {
                                var icmsCST = int.Parse(record.IcmsCST);
                                var regime = importgrph.Configs["TaxRegime"];
                                // The CST must exist in the table with TaxTributeID 1; then the
                                // TaxRegime setting, compared by name, decides which CST numbers
                                // are allowed.
                                var checkIcmsCst = taxCSTList.Where(x => x.Code == icmsCST && x.TaxTributeID == 1).ToList().Count > 0;

                                // A CST found in the table goes on to the regime check; a
                                // missing one is reported as nonexistent.
                                if (checkIcmsCst)
                                {
                                    switch (regime)
                                    {
                                        case "SimplifiedPisCofinsStateRegimen":
                                        case "SimplifiedStateRegimen":

                                            // For either simplified regime name, the CST number
                                            // must equal the integer value of one of the two
                                            // simplified TaxRegime members; any other CST fails
                                            // with a message naming the regime.
                                            if ((int)TaxRegime.SimplifiedStateRegimen != icmsCST && (int)TaxRegime.SimplifiedPisCofinsStateRegimen != icmsCST)
                                            {
                                                record.Error = string.Format("Regime Tributário do cliente selecionado: REGIME SIMPLIFICADO -- CST({0}) do item selecionado não é válido, insira um CST válido para REGIME SIMPLIFICADO.", icmsCST);
                                            }

                                            break;

                                        case "NormalPisCofinsStateRegimen":
                                        case "NormalPisCofinsStateRealProfitRegimen":

                                            // Same rule for the two normal regime names listed;
                                            // any other regime name falls to the default case.
                                            if ((int)TaxRegime.NormalPisCofinsStateRegimen != icmsCST && (int)TaxRegime.NormalPisCofinsStateRealProfitRegimen != icmsCST)
                                            {
                                                record.Error = string.Format("Regime Tributário do cliente selecionado: REGIME NORMAL -- CST({0}) do item selecionado não é válido, insira um CST válido para REGIME NORMAL.", icmsCST);
                                            }

                                            break;
                                        default:
                                            // Any other regime text, null included, fails every
                                            // row that gives an ICMS CST.
                                            record.Error = "CST/CSOSN incompatível com o Regime Tributário -- ICMS CST: " + record.IcmsCST;
                                            break;
                                    }
                                }
                                else
                                {
                                    record.Error = "CST/CSOSN inexistente -- ICMS CST: " + record.IcmsCST;
                                }

                            }

                            if (record.Error == null && !string.IsNullOrWhiteSpace(record.IcmsReductionPercentual))
                            {
                                var cstIcmsNumeric = int.Parse(record.IcmsCST);

                                var cstIcmsHasReduction = new string[] { ((int)TaxRegime.NormalStateRegimen).ToString(),
                                ((int)TaxRegime.NormalPisCofinsStateRegimen).ToString(), ((int)TaxRegime.NormalStateRealProfitRegimen).ToString(),
                                ((int)TaxRegime.NormalPisCofinsStateRealProfitRegimen).ToString(), ((int)TaxRegime.Exempt).ToString(),
                                ((int)TaxRegime.Nocloururing).ToString()}.Contains(record.IcmsCST);

                                // Second reduction rule, keyed on the integer text of six
                                // TaxRegime members rather than the fixed codes of the first pass;
                                // decimal.Parse uses the current culture.
                                if (!cstIcmsHasReduction && decimal.Parse(record.IcmsReductionPercentual) > 0)
                                {
                                    record.Error = "Informado percentual de redução para CST que não possui esta Percentual de redução permitido -- ICMS CST: " + record.IcmsCST;
                                }
                            }

                            // Looks at the separate IcmsST field, not IcmsSTCST; the regime cases
                            // below fail a row only when IcmsST is blank.
                            bool hasICMSST = !string.IsNullOrWhiteSpace(record.IcmsST);

                            if (record.Error == null && !string.IsNullOrWhiteSpace(record.IcmsSTCST))
                            {
                                var regime = importgrph.Configs["TaxRegime"];
                                var icmsSTCST = int.Parse(record.IcmsSTCST);
                                var checkIcmsSTCst = taxCSTList.Where(x => x.Code == icmsSTCST && x.TaxTributeID == 1).ToList().Count > 0;
                                // Both arrays hold the integer text of TaxRegime members, and the
                                // ST CST is turned back into text to test membership.
                                var regimesSTF = new string[] { ((int)TaxRegime.NormalStateRegimen).ToString(),
                                    ((int)TaxRegime.NormalPisCofinsStateRegimen).ToString(), ((int)TaxRegime.NormalStateRealProfitRegimen).ToString(),
                                    ((int)TaxRegime.NormalPisCofinsStateRealProfitRegimen).ToString()};
                                var regimesSTFICMS = new string[] { ((int)TaxRegime.SimplifiedStateRegimen).ToString(),
                                    ((int)TaxRegime.SimplifiedPisCofinsStateRegimen).ToString()};

                                if (checkIcmsSTCst)
                                {
                                    switch (regime)
                                    {
                                        case "SimplifiedPisCofinsStateRegimen":
                                        case "SimplifiedStateRegimen":

                                            // Under a simplified regime, a blank IcmsST with an ST
                                            // CST in regimesSTF fails the row.
                                            if (!hasICMSST && regimesSTF.Contains(icmsSTCST.ToString()))
                                            {
                                                record.Error = string.Format("Regime Tributário do cliente selecionado: REGIME SIMPLIFICADO -- CST({0}) do item selecionado não é válido, existe uma aliquota de ICMS ST no item, insira um CST válido para REGIME SIMPLIFICADO de ICMS ST.", icmsSTCST);
                                            }

                                            break;

                                        case "NormalPisCofinsStateRegimen":
                                        case "NormalPisCofinsStateRealProfitRegimen":

                                            // Under a normal regime, a blank IcmsST with an ST CST
                                            // in regimesSTFICMS fails the row.
                                            if (!hasICMSST && regimesSTFICMS.Contains(icmsSTCST.ToString()))
                                            {
                                                record.Error = string.Format("Regime Tributário do cliente selecionado: REGIME NORMAL -- CST({0}) do item selecionado não é válido, existe uma aliquota de ICMS ST no item, insira um CST válido para REGIME NORMAL de ICMS ST.", icmsSTCST);
                                            }

                                            break;

                                        default:
                                            // Unknown or missing regime text fails every row that
                                            // gives an ICMS ST CST.
                                            record.Error = "CST/CSOSN incompatível com o Regime Tributário -- ICMS ST CST:" + record.IcmsSTCST;
                                            break;
                                    }


                                }
                                else
                                {
                                    record.Error = "CST/CSOSN inexistente -- ICMS ST CST: " + record.IcmsSTCST;
                                }

                            }

                            if (record.Error == null && !string.IsNullOrWhiteSpace(record.IcmsSTReductionPercentual))
                            {
                                var icmsCSTreductionST = new string[] { ((int)TaxRegime.NormalStateRegimen).ToString(),
                                ((int)TaxRegime.NormalPisCofinsStateRegimen).ToString(), ((int)TaxRegime.Nocloururing).ToString()}.Contains(record.IcmsSTCST);

                                // ST reduction is allowed only when the ST CST text equals the
                                // integer text of one of three TaxRegime members; otherwise any
                                // positive value fails.
                                if (!icmsCSTreductionST && decimal.Parse(record.IcmsSTReductionPercentual) > 0)
                                {
                                    record.Error = "Informado percentual de redução para CST que não possui esta Percentual de redução permitido -- ICMS ST CST: " + record.IcmsSTCST;
                                }
                            }

                            // Runs only when an import record is supplied and TaxEqual is true.
                            // Tax item type and NCM always take part; each optional field takes
                            // part only when its parsed value is positive, and values are compared
                            // as exact text. Example: record IcmsAliq "18" against template
                            // "18.00" fails, while a record IcmsAliq of "0" is not compared.
                            if (record.Error == null && import != null && taxEqual)
                            {
                                bool isTaxEqual = true;

                                isTaxEqual = isTaxEqual && record.TaxItemTypeValue == import.TaxItemTypeValue;
                                isTaxEqual = isTaxEqual && record.NcmCode == import.NcmCode;

                                if (!string.IsNullOrWhiteSpace(record.IcmsCST))
                                {
                                    var icmsCST = int.Parse(record.IcmsCST);

                                    // The template's IcmsCST is parsed only when the row has an
                                    // ICMS CST, and it must then be integer text.
                                    isTaxEqual = isTaxEqual && icmsCST == int.Parse(import.IcmsCST);
                                    isTaxEqual = isTaxEqual && record.CstDescription == import.CstDescription;

                                    if (RalsaZo.Library.Parser.ToDecimal(record.IcmsAliq) > decimal.Zero)
                                    {
                                        isTaxEqual = isTaxEqual && record.IcmsAliq == import.IcmsAliq;
                                    }

                                    if (RalsaZo.Library.Parser.ToDecimal(record.IcmsFCPAliquote) > decimal.Zero)
                                    {
                                        isTaxEqual = isTaxEqual && record.IcmsFCPAliquote == import.IcmsFCPAliquote;
                                    }

                                    if (RalsaZo.Library.Parser.ToDecimal(record.IcmsReductionPercentual) > decimal.Zero)
                                    {
                                        isTaxEqual = isTaxEqual && record.IcmsReductionPercentual == import.IcmsReductionPercentual;
                                    }
                                }

                                // If any ST value is positive, all six ST fields, the ST CST
                                // included, must match the template text.
                                if (RalsaZo.Library.Parser.ToDecimal(record.IcmsSTAliq) > decimal.Zero ||
                                    RalsaZo.Library.Parser.ToDecimal(record.IcmsSTSubstitutionAliquote) > decimal.Zero ||
                                    RalsaZo.Library.Parser.ToDecimal(record.IcmsSTModeAliquote) > decimal.Zero ||
                                    RalsaZo.Library.Parser.ToDecimal(record.IcmsSTFCPAliquote) > decimal.Zero ||
                                    RalsaZo.Library.Parser.ToDecimal(record.IcmsSTReductionPercentual) > decimal.Zero)
                                {
                                    isTaxEqual = isTaxEqual && record.IcmsSTCST == import.IcmsSTCST;
                                    isTaxEqual = isTaxEqual && record.IcmsSTAliq == import.IcmsSTAliq;
                                    isTaxEqual = isTaxEqual && record.IcmsSTSubstitutionAliquote == import.IcmsSTSubstitutionAliquote;
                                    isTaxEqual = isTaxEqual && record.IcmsSTModeAliquote == import.IcmsSTModeAliquote;
                                    isTaxEqual = isTaxEqual && record.IcmsSTFCPAliquote == import.IcmsSTFCPAliquote;
                                    isTaxEqual = isTaxEqual && record.IcmsSTReductionPercentual == import.IcmsSTReductionPercentual;
                                }

                                if (!isTaxEqual)
                                {
                                    record.Error = "A dados fiscais do item não são iguais a planilha exoprtada para base do produto.";
                                }
                            }
                        }

                        /*
                        Validates PIS and COFINS CST codes and aliquotes
                        */
                        if (record.Error ==null)
                        {
                            // The TaxRegime setting is converted with Parser.ToInt32 here, and its
                            // text is then searched for inside each table entry's TaxRegimeID.
                            var taxRegime = RalsaZo.Library.Parser.ToInt32(importgrph.Configs["TaxRegime"]);
                            // PIS and COFINS CSTs are compared as exact text; a row value of "1"
                            // does not match "01", since the first pass widened only a bare "0".
                            var cstAllowedPISCOF = new string[] { "01", "02", "49", "50", "51", "52", "98", "99" };

                            /*PIS TAX VALIDATION */
                            if (!string.IsNullOrWhiteSpace(record.PisCST))
                            {
                                // A listed PIS code must also appear in the CST table with
                                // TaxTributeID 2 and a TaxRegimeID containing "*" or the regime
                                // number as text; for example TaxRegimeID "*" accepts any regime.
                                if (!cstAllowedPISCOF.Contains(record.PisCST))
                                {
                                    record.Error = "CST incompatível com o Regime Tributário -- PIS CST:" + record.PisCST;
                                }
                                else if ((taxCSTList.Where(x => x.Code == int.Parse(record.PisCST) && x.TaxTributeID == 2 && (x.TaxRegimeID.Contains("*") || x.TaxRegimeID.Contains(taxRegime.ToString()))).ToList().Count <= 0))
                                {
                                    record.Error = string.Format("Regime Tributário do cliente selecionado: -- CST({0}) do item selecionado não é válido, insira um CST válido para este Regime Tributário de Pis.", record.PisCST);
                                }
                            }

                            /*COFINS TAX VALIDATION */
                            if (!string.IsNullOrWhiteSpace(record.CofinsCST))
                            {
                                // COFINS uses the same two steps, with TaxTributeID 3 in the table
                                // lookup.
                                if (!cstAllowedPISCOF.Contains(record.CofinsCST))
                                {
                                    record.Error = "CST incompatível com o Regime Tributário -- PIS CST:" + record.CofinsCST;
                                }
                                else if ((taxCSTList.Where(x => x.Code == int.Parse(record.CofinsCST) && x.TaxTributeID == 3 && (x.TaxRegimeID.Contains("*") || x.TaxRegimeID.Contains(taxRegime.ToString()))).ToList().Count <= 0))
                                {
                                    record.Error = string.Format("Regime Tributário do cliente selecionado: -- CST({0}) do item selecionado não é válido, insira um CST válido para este Regime Tributário de Cofins.", record.CofinsCST);
                                }
                            }

                            // Repeats the numeric checks of the first pass for rows that are still
                            // without an error.
                            if (record.Error ==null) {
                                bool hasPisTax = !string.IsNullOrWhiteSpace(record.PisCST);

                                if (hasPisTax)
                                {
                                    int cstPisNumeric = 0;

                                    double aliqPis = 0;

                                    if (!int.TryParse(record.PisCST, out cstPisNumeric))
                                    {
                                        record.Error = "O valor do CST do PIS deve ser númerico. -- Valor Informado: " + record.PisCST;
                                    }

                                    if (!string.IsNullOrWhiteSpace(record.PisAliq) && !double.TryParse(record.PisAliq, out aliqPis))
                                    {
                                        record.Error = "O valor da Aliquota do PIS deve ser númerico. -- Valor Informado: " + record.PisAliq;
                                    }
                                }

                                /*cofins cst and aliquote*/

                                bool hasCOFTax = !string.IsNullOrWhiteSpace(record.CofinsCST);

                                if (hasCOFTax)
                                {
                                    int cstCOFNumeric = 0;

                                    double aliqCOF = 0;

                                    if (!int.TryParse(record.CofinsCST, out cstCOFNumeric))
                                    {
                                        record.Error = "O valor do CST do COFINS deve ser númerico. -- Valor Informado: " + record.CofinsCST;
                                    }

                                    if (!string.IsNullOrWhiteSpace(record.CofinsAliq) && !double.TryParse(record.CofinsAliq, out aliqCOF))
                                    {
                                        record.Error = "O valor da Aliquota do COFINS deve ser númerico. -- Valor Informado: " + record.CofinsAliq;
                                    }
                                }
                            }                            
                        }

                        // These eight catalog and PDV lookups are awaited on every iteration,
                        // before the error check, so even failed rows trigger them.
                        var brands = await GetBrandNameListAsync();

                        var category = await GetCategoryListAsync();

                        var subCategories = await GetSubcategoryListAsync();

                        var itemUnits = await GetItemUnitsList();

                        var ecommerceCategory = await GetEcommerceCategoryListAsync();

                        var ecommerceSubcategory = await GetEcommerceSubcategoryListAsync();

                        var posButtonGroups = await PosButtonGroupBusiness.GetAllPosButtonGroupsAsync();

                        var posButtons = await PosButtonBusiness.GetPosButtonsAsync();

                        if (record.Error == null)
                        {
                            /*is there is already fiscal information for ncm, item type, item Type tax*/
                            var ncmInfo = ncmList.FirstOrDefault(x => x.NcmCode == record.NcmCode);

                            // When the NCM is known and the row gives no tax item type, the NCM's
                            // stored TaxItemTypeID is used. When the NCM is not in the list the ID
                            // stays 0 and is saved as null.
                            var TaxItemTypeValueID = 0;

                            if (ncmInfo != null)
                            {
                                if (string.IsNullOrEmpty(record.TaxItemTypeValue))
                                    TaxItemTypeValueID = ncmInfo.TaxItemTypeID.GetValueOrDefault();
                                else
                                {
                                    // A given name picks the key of the last matching entry, since
                                    // ForEach overwrites the ID on every match.
                                    lisTaxItem.Where(a => StringCompare(record.TaxItemTypeValue, a.Value)).ToList().ForEach(a => TaxItemTypeValueID = a.Key);
                                }
                            }


                            /*edit item in this part*/
                            var itemImport = item;

                            // ItemType becomes the key text of the matched item type; the first
                            // pass guarantees a match for rows that reach here.
                            itemImport.ItemType = listItensType.FirstOrDefault(x => StringCompare(record.ItemType, x.Value)).Key.ToString();
                            itemImport.MachineID = 0;
                            itemImport.CompanyID = companyRalsazo;
                            itemImport.CreationUserMasterID = userMasterID;
                            itemImport.CreationUserType = userType;
                            // Unit, brand and category names resolve case-insensitively to IDs, or
                            // to null when no list entry has that name.
                            itemImport.ItemUnitID = itemUnits.Any(a => a.Name.Equals(itemImport.ItemUnitName, StringComparison.CurrentCultureIgnoreCase)) ? itemUnits.FirstOrDefault(x => x.Name.Equals(itemImport.ItemUnitName, StringComparison.CurrentCultureIgnoreCase)).ItemUnitID : (int?)null;
                            itemImport.BrandID = brands.Any(a => a.Name.Equals(itemImport.BrandName, StringComparison.CurrentCultureIgnoreCase)) ? brands.FirstOrDefault(x => x.Name.Equals(itemImport.BrandName, StringComparison.CurrentCultureIgnoreCase)).BrandID : (int?)null;
                            itemImport.CategoryID = category.Any(a => a.Name.Equals(itemImport.CategoryName, StringComparison.CurrentCultureIgnoreCase)) ? category.FirstOrDefault(x => x.Name.Equals(itemImport.CategoryName, StringComparison.CurrentCultureIgnoreCase)).CategoryID : (int?)null;

                            // A subcategory resolves only if it belongs to the resolved category;
                            // the ecommerce subcategory below uses the same pairing with the
                            // ecommerce category.
                            itemImport.SubcategoryID = subCategories.Any(a => a.CategoryID == itemImport.CategoryID && a.Name.Equals(itemImport.SubcategoryName, StringComparison.CurrentCultureIgnoreCase)) ? subCategories.FirstOrDefault(x => x.Name.Equals(itemImport.SubcategoryName, StringComparison.CurrentCultureIgnoreCase) && x.CategoryName.Equals(itemImport.CategoryName, StringComparison.CurrentCultureIgnoreCase)).SubcategoryID : (int?)null;
                            itemImport.EcommerceCategoryID = ecommerceCategory.Any(a => a.Name.Equals(itemImport.EcommerceCategoryName, StringComparison.CurrentCultureIgnoreCase)) ? ecommerceCategory.FirstOrDefault(x => x.Name.Equals(itemImport.EcommerceCategoryName, StringComparison.CurrentCultureIgnoreCase)).EcommerceCategoryID : (int?)null;

                            itemImport.EcommerceSubcategoryID = ecommerceSubcategory.Any(a => a.EcommerceCategoryID == itemImport.EcommerceCategoryID && a.Name.Equals(itemImport.EcommerceSubcategoryName, StringComparison.CurrentCultureIgnoreCase)) ? ecommerceSubcategory.FirstOrDefault(x => x.Name.Equals(itemImport.EcommerceSubcategoryName, StringComparison.CurrentCultureIgnoreCase) && x.EcommerceCategoryName.Equals(itemImport.EcommerceCategoryName, StringComparison.CurrentCultureIgnoreCase)).EcommerceSubcategoryID : (int?)null;

                            //if we have a pdv group and a pdv combo within the same import, we add the correct IDs, otherwise, we leave it blank
                            var posButton = posButtons.FirstOrDefault(x => StringCompare(x.Name, itemImport.PdvCombo));

                            // PDV IDs are set only when both the group name and the button name
                            // match entries; otherwise group, button and kitchen print name are
                            // all cleared.
                            if (posButtonGroups.Any(a => StringCompare(a.Name, itemImport.PdvGroup))
                                && posButton != null)
                            {
                                itemImport.PosButtonGroupID = posButtonGroups.FirstOrDefault(x => StringCompare(x.Name, itemImport.PdvGroup)).PosButtonGroupID;
                                itemImport.PosButtonID = posButton.PosButtonID;
                                itemImport.PrintKitchenNamePdv = itemImport.PdvName;
                            }
                            else
                            {
                                itemImport.PosButtonGroupID = null;
                                itemImport.PosButtonID = null;
                                itemImport.PrintKitchenNamePdv = null;
                            }

                            // A code found in the list is kept, otherwise it becomes null; only
                            // blank codes end up null, because unknown codes already failed.
                            itemImport.NcmCode = ncmList.Any(x => x.NcmCode == itemImport.NcmCode) ? ncmList.FirstOrDefault(x => x.NcmCode == itemImport.NcmCode).NcmCode : null;

                            // An ID of 0 is stored as null.
                            itemImport.TaxItemTypeID = TaxItemTypeValueID == 0 ? (int?)null : TaxItemTypeValueID;

                            itemImport.CstDescription = lisCST.FirstOrDefault(x => StringCompare(itemImport.CstDescription, x.Value)).Key.ToString();

                            // TaxItemTypeValue becomes the key text of its match, or "0" when the
                            // row gave none.
                            itemImport.TaxItemTypeValue = lisTaxItem.FirstOrDefault(x => StringCompare(itemImport.TaxItemTypeValue, x.Value)).Key.ToString();

                            // Example: ActiveValue "Sim" becomes "Y", with description "Sim" and
                            // Active true; a blank or any other value gives "N", "Não" and false.
                            itemImport.ActiveValue = StringCompare(itemImport.ActiveValue, "sim") ? "Y" : "N";
                            itemImport.ActiveDescription = StringCompare(itemImport.ActiveValue, "Y") ? "Sim" : "Não";
                            itemImport.Active = StringCompare(itemImport.ActiveValue, "Y") ? true : false;

                            // AllowDecimal is true only for sim; a blank cell means false.
                            itemImport.AllowDecimal = StringCompare(itemImport.AllowDecimalValue, "sim") ? true : false;

                            var icmsCSTAllowed = new string[] { ((int)TaxRegime.NormalStateRegimen).ToString(),
                                ((int)TaxRegime.NormalPisCofinsStateRegimen).ToString(), ((int)TaxRegime.NormalStateRealProfitRegimen).ToString(),
                            ((int)TaxRegime.NormalPisCofinsStateRealProfitRegimen).ToString(), ((int)TaxRegime.Exempt).ToString(),
                            ((int)TaxRegime.Nocloururing).ToString()};

                            var icmsSTCSTAllowed = new string[] { ((int)TaxRegime.NormalStateRegimen).ToString(),
                                ((int)TaxRegime.NormalPisCofinsStateRegimen).ToString(), ((int)TaxRegime.NormalStateRealProfitRegimen).ToString(),
                                ((int)TaxRegime.NormalPisCofinsStateRealProfitRegimen).ToString(), ((int)TaxRegime.Nocloururing).ToString()};

                            // For an ICMS CST outside icmsCSTAllowed, the reduction text is
                            // replaced by the integer text of TaxRegime.Nocloururing whatever the
                            // row gave; the ST line below tests against the same icmsCSTAllowed
                            // list.
                            if(!string.IsNullOrEmpty(record.IcmsCST) && !icmsCSTAllowed.Contains(record.IcmsCST))
                            {
                                record.IcmsReductionPercentual = ((int)TaxRegime.Nocloururing).ToString();
                            }

                            if (!string.IsNullOrEmpty(record.IcmsSTCST) && !icmsCSTAllowed.Contains(record.IcmsSTCST))
                            {
                                record.IcmsSTReductionPercentual = ((int)TaxRegime.Nocloururing).ToString();
                            }


                            // CSTs are left-padded to two characters when copied onto the saved
                            // item; null stays null.
                            itemImport.IcmsCST = record.IcmsCST?.PadLeft(2, '0');
                            itemImport.IcmsAliq = record.IcmsAliq;

                            // A reduction written as "0" or "0.00" is replaced by the same
                            // Nocloururing text before saving; other spellings of zero are kept as
                            // given.
                            if (!string.IsNullOrWhiteSpace(record.IcmsReductionPercentual) && (record.IcmsReductionPercentual == "0" || record.IcmsReductionPercentual == "0.00"))
                            {
                                record.IcmsReductionPercentual = ((int)TaxRegime.Nocloururing).ToString();
                            }

                            itemImport.IcmsReductionPercentual = record.IcmsReductionPercentual;
                            itemImport.IcmsFCPAliquote = record.IcmsFCPAliquote;
                            itemImport.IcmsSTCST = record.IcmsSTCST;
                            itemImport.IcmsSTAliq = record.IcmsSTAliq;
                            itemImport.IcmsSTSubstitutionAliquote = record.IcmsSTSubstitutionAliquote;
                            itemImport.IcmsSTModeAliquote = record.IcmsSTModeAliquote;
                            itemImport.IcmsSTReductionPercentual = record.IcmsSTReductionPercentual;
                            itemImport.IcmsSTFCPAliquote = record.IcmsSTFCPAliquote;
                            itemImport.PisCST = record.PisCST?.PadLeft(2, '0');
                            itemImport.PisAliq = record.PisAliq;
                            itemImport.CofinsCST = record.CofinsCST?.PadLeft(2, '0');
                            itemImport.CofinsAliq = record.CofinsAliq;

                            // StateCode comes from the import's CompanyCode, or null when no
                            // import is given.
                            itemImport.StateCode = import != null ? import.CompanyCode : null;

                            itemImport.InStock = StringCompare(record.InStockValue, "sim") ? true : false;
                            // With stock control on, a blank minimum or current stock becomes 0;
                            // otherwise the text goes through Parser.ToDecimal.
                            if (itemImport.InStock == true && string.IsNullOrWhiteSpace(record.StockMinimumValue)) itemImport.StockMinimum = 0; else itemImport.StockMinimum = Library.Parser.ToDecimal(record.StockMinimumValue);

                            if (itemImport.InStock == true && string.IsNullOrWhiteSpace(record.StockCurrentValue)) itemImport.StockCurrent = 0; else itemImport.StockCurrent = Library.Parser.ToDecimal(record.StockCurrentValue);

                            // A new row without a barcode gets the SEMGTIN placeholder; rows tied
                            // to an item keep their barcode even when it is empty.
                            if (item.ItemID == 0)
                            {
                                if (string.IsNullOrEmpty(item.BarCode))
                                {
                                    itemImport.BarCode = "SEMGTIN";
                                }                                
                            }

                            // WarrantyDaysTime is converted through its integer value into the
                            // warrantyDays type, and diffTaxes is set to false for every imported
                            // row.
                            itemImport.WarrantyDaysTime = (warrantyDays)(Library.Parser.ToInt32(itemImport.WarrantyDaysTime));
                            itemImport.diffTaxes = false;

                            // Only rows with a positive ItemID, whether from the file or found by
                            // barcode earlier, are sent to UpdateItemAsync here.
                            if (record.ItemID > 0)
                            {
                                await UpdateItemAsync(itemImport);
                            }

                            var taxItemType = lisTaxItem.FirstOrDefault(x => StringCompare(x.Value, record.TaxItemTypeValue));

                            // A matched tax item type is also written onto the in-memory NCM
                            // entry, so later rows with this NCM and no tax item type inherit it
                            // through ncmInfo.
                            if (taxItemType.Key != 0)
                            {
                                ncmList.Where(x => x.NcmCode == record.NcmCode).FirstOrDefault().TaxItemTypeID = taxItemType.Key;
                            }

                            // When the tax item type key is 3 and the row's IcmsCST text differs
                            // from the CstNfeCode of its table entry, the item is saved a second
                            // time with cstDefault set to false.
                            if (taxItemType.Key == 3 && item.IcmsCST != taxCSTList.FirstOrDefault(x => x.Code == int.Parse(item.IcmsCST) && x.TaxTributeID == 1).CstNfeCode)
                            {
                                itemImport.cstDefault = false;
                                await UpdateItemAsync(itemImport);
                            }
                        }
                        if(record.Error == null)
                        {
                            // Tags are handled only for error-free rows that list at least one
                            // tag.
                            if (record.Tags != null && record.Tags.Count() > 0)
                            {
                                // se for a primeira vez que importa o item, não tem tag ainda
                                if(item.ItemID == 0)
                                {
                                    // For a row with ItemID 0, a tag is added only if no item
                                    // already has a tag with that name, ignoring case, and it is
                                    // stored with ItemID 0.
                                    using (var tagBusiness = new TagBusiness())
                                    {
                                        var tagItems = await tagBusiness.GetAllItemTagAsync();

                                        foreach (var itemTag in record.Tags)
                                        {
                                            var existingItemTag = tagItems.Where(a => a.Name.Equals(itemTag.Name, StringComparison.CurrentCultureIgnoreCase)).ToList();

                                            if (existingItemTag.Count == 0)
                                            {
                                                itemTag.ItemID = item.ItemID;
                                                await tagBusiness.AddItemTagAsync(itemTag);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // For an existing item, only tags it does not already carry,
                                    // compared by name ignoring case, are added.
                                    using (var tagBusiness = new TagBusiness())
                                    {
                                        var tagItems = await tagBusiness.GetAllItemTagsByItemIDAsync(item.ItemID);

                                        foreach (var itemTag in record.Tags)
                                        {
                                            var existingItemTag = tagItems.Where(x => x.Name.Equals(itemTag.Name, StringComparison.CurrentCultureIgnoreCase)).ToList();

                                            if (existingItemTag.Count == 0)
                                            {
                                                itemTag.ItemID = item.ItemID;
                                                await tagBusiness.AddItemTagAsync(itemTag);
                                            }

                                        }

                                    }
                                }
                                 
                            }
                        }
                       
                    }


                    // Both totals equal the number of rows without an error. Example: 40 rows with
                    // 3 failures give 37.
                    int totalRecordWithoutErrors = recordsList.Where(x => x.Error == null).ToList().Count;

                    double totalWasImported = recordsList.Count - recordsList.Where(x => x.Error != null).ToList().Count;

                    // Updates the count and graph record created before the loop with the
                    // error-free total.
                    await importBusiness.UpdateImportCountItemsAndGraphAsync(totalRecordWithoutErrors, importCountItemsResult, import);

                    // Without an import record the totals are not written to one; otherwise it
                    // gets the row count and the error-free count and is saved.
                    if (import != null)
                    {
                        import.TotalItemsToImport = recordsList.Count;
                        import.TotalItemsImported = totalWasImported;
                        var resultImport = await importBusiness.UpdateImportAsync(import);
                    }
                }
            }

            //run generate sitemap to the sites that use our sitemap
            if (recordsList.Any(a => a.Error == null))
            {
                // Queued only when at least one row has no error. The company ID travels boxed in
                // an object array and is converted back with ToInt; each call gets a new Guid and
                // a Delay of 300.
                var nextProcess = new NextProcess() { Name = "Catalog/ItemBusiness_ValidateImportFileAsync_1", Parameters = new Dictionary<string, object>(), Delay = 300 };

                await QueueProcess(x => SitemapBusiness.UpdateSitemapByCompanyAsync(x[0].ToInt(), user: "ItemBusiness_ValidateImportFileAsync_1"), new object[] { companyRalsazo }, Guid.NewGuid(), nextProcess);
            }

            // Every input row is returned with its Error and Warning; rows mapped in the second
            // pass also carry their resolved IDs.
            result.Entities = recordsList;

            return result;
        }


        /*
         verify if the item register exists, check if exists, validating some info to check if the item register exists
         */
        public async Task<bool> ValidateImportedItemExistsAsync(ItemXls itemImport)
        {
            //creates a method to filter the items and check if an item with his datas already exists

            var result = await GetItemsAsync();

            // Loads items and tries three matches in turn, stopping at the first that finds
            // something: same barcode ignoring case (never for SEMGTIN), then same ItemID, then
            // same balance code under a different barcode.
            var items = result;

            // Inside the filter, items still refers to the full loaded list, because items is
            // reassigned only after ToList has run the filter.
            System.Func <Item, bool> duplicateProductBarcode = x => x.BarCode.Equals(itemImport.BarCode, StringComparison.CurrentCultureIgnoreCase) && items.ToList().Count > 0 && itemImport.BarCode != "SEMGTIN";

            items = items.Where(duplicateProductBarcode).ToList();


            System.Func <ErpBase, bool> duplicatedId = x => x.ItemID == itemImport.ItemID;

            if (items.Count == 0)
            {
                // Used only when no barcode match was found.
                items = result.Where(duplicatedId).ToList();
            }

            if (items.Count == 0)
            {
                // The casts treat each loaded entry as an Item; a null or empty BalanceCode never
                // matches.
                System.Func<ErpBase, bool> duplicatedBalanceCode = x => !string.IsNullOrEmpty(((Item)x).BalanceCode) && ((Item)x).BalanceCode.Equals(itemImport.BalanceCode) && ((Item)x).BarCode.ToLower() != itemImport.BarCode.ToLower();

                items = result.Where(duplicatedBalanceCode).ToList();
            }

            return items.Count > 0;
        }

        /*verify if import item erp code already exists using the import item*/
        public async Task<bool> ValidateImportedItemExistsByErpCodeAsync(ItemXls itemImport)
        {
            var erpCode = itemImport.ErpCode;

            var items = new List<Item>();            

            // A blank ERP code returns false without a database query; otherwise any item with
            // that code counts, and no company is passed to this lookup.
            if (!string.IsNullOrWhiteSpace(erpCode))
            {
                items = await _itemDataAccess.GetItemByErpCodeAsync(erpCode);
            }

            return items.Count > 0;
        }



        /// <summary>
        /// Sets an item's current stock to the given value, replacing it rather than adding to it,
        /// and saves it only when the item has stock control on; other items are left untouched.
        /// </summary>
        public async Task ValidateItemOnPartialUpdatePurchaseAsync(int itemID, decimal stockCurrent)
        {
            var item = await GetItemByIDAsync(itemID);

            if (item.InStock == true)
            {
                item.StockCurrent = stockCurrent;

                await UpdateItemStockCurrentAsync(item);
            }
        }

        /*validate the gs1 of the item before import*/
        public async Task<Result<ItemXls>> ValidateBarCodeAsync(List<ItemXls> model)
        {

            // Checks each row in order. An ERP code already in the database fails the row;
            // otherwise, when no matching item exists, the row's Cosmos and Gs1 values decide
            // whether its barcode is rejected.
            var itemXlsResult = new Result<ItemXls>();

            foreach (var item in model)
            {
                var record = item;

                // Both existence checks are awaited for every row before either result is used.
                var itemAlreadyExists = await ValidateImportedItemExistsAsync(item);

                var itemXLS = item;

                var itemExists = await ValidateImportedItemExistsByErpCodeAsync(itemXLS);

                // verify in base if exists item with this erp code
                // erp code is primary for import
                if (itemXLS.ErpCode != null && itemExists == true)
                {
                    record.Error = "Já existe um item cadastrado com este código ERP! -- campo Código ERP";
                }

                // verify if not exist an item in base with same barcode
                else if (itemAlreadyExists == false)
                {
                    //validate if this barcode is from RalsaZo or not
                    Func<ItemXls, bool> validationIsNotGs1 = x =>
                    {
                        // A barcode counts as rejected when both Cosmos and Gs1 are negative;
                        // SEMGTIN rows are never rejected.
                        return x.Cosmos < 0 && x.Gs1 < 0;
                    };

                    //if this barcode is from RalsaZo base, return false, always, otherwise, we validate who comes by first: cosmos, barrapi or gs1
                    bool isItemGS1 = record.BarCode == "SEMGTIN" ? false : validationIsNotGs1(itemXLS);

                    // A rejected barcode sets the row's error and puts the same message into the
                    // result's Errors list.
                    if (isItemGS1 == true)
                    {
                        record.Error = "O EAN informado não é válido!";

                        itemXlsResult.Errors = new List<Error>();

                        itemXlsResult.Errors.Add((new Error { Message = "O EAN informado não é válido!" }));
                    }
                }


                // Entities is assigned a one-row list holding the current row.
                itemXlsResult.Entities = new List<ItemXls> { record };
            }

            return itemXlsResult;
        }

        //validate if one value was informed as true/false or yes/no on the import
        public bool StringCompare(string Tvalue, string Fvalue)
        {
            // A null first argument never matches, so a missing cell is never read as sim or não.
            if (Tvalue == null) return false;

            // Removes every "Active/" from the first argument, then compares case-insensitively
            // under the current culture. Example: "Active/SIM" matches "sim", and "NÃO" matches
            // "não". Only the first argument is stripped, so callers that pass the list value
            // first have the prefix removed from that value.
            return Tvalue.Replace("Active/", "").Equals(Fvalue, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Entry points for import validation, implemented by ItemBusiness: a barcode check over the
    /// rows and the full row validation with its import totals.
    /// </summary>
    public interface IValidateImportFile
    {
        /**
         * Validate the barcodes of the import itens.
         */
        Task<Result<ItemXls>> ValidateBarCodeAsync(List<ItemXls> model);

        /**
         * Validate the rows of an imported item spreadsheet, update the existing items and record the import totals.
         */
        Task<Result<ItemXls>> ValidateImportFileAsync(List<ItemXls> model, int userMasterID, string userType, RalsaZo.Models.Erp.Import import = null);
    }
}
