/*
 * Manages a per-install delivery-app menu of categories, items, option groups and options, and
 * passes sync, account, merchant and order work to the partner integration that
 * DeliveryAppsIntegrationBusiness.Factory returns for a partner. Most reads and writes create a
 * new DeliveryAppsDataAccess for each call, built from the same install attributes and logger.
 * MenuGet is the base for syncing and importing: it loads the stored categories and merges those
 * with the same name through CategorySync. ImportErpItem builds delivery categories, items, groups
 * and options from ERP items and their tags, saving each item through ItemSave. External codes for
 * partner data are built from the client id, the entity id, a type prefix and the current clock
 * ticks.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Partners.DeliveryApps;
using RalsaZo.DataAccess.General;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.DeliveryApps.OpenDelivery;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Item = RalsaZo.Models.Catalog.Item;

namespace RalsaZo.Business.Partners
{
   /// <summary>
   /// Holds no state of its own besides the install context and logger, so each call reads current
   /// data again from storage or from the partner integration.
   /// </summary>
   public class DeliveryAppsBusiness
   {
      /// <summary>
      /// Supplies ClientId, which is used in external codes and in the S3 key written by
      /// DeliveryStart and removed by DeliveryEnd, and is passed to every data access and
      /// integration object.
      /// </summary>
      private readonly InstallAttributes installAttributes;
      private readonly ILogger logger;
      /// <summary>
      /// Fallback category name used by ImportErpItem when neither the ERP category name nor an
      /// existing menu category matches.
      /// </summary>
      private readonly string CATEGORY_DEFAULT = "SEM CATEGORIA";

      /// <summary>
      /// Both values are kept as given and passed to every data access and integration object this
      /// class creates.
      /// </summary>
      public DeliveryAppsBusiness(InstallAttributes installAttributes, ILogger logger)
      {
         this.installAttributes = installAttributes;
         this.logger = logger;
      }

      /// <summary>
      /// Sends the partner's items, as stored for that partner, to the integration for that
      /// partner.
      /// </summary>
      public void SyncItemToPartner(PartnersEnum partner)
      {
         List<DeliveryAppsPartnerItem> itemList = PartnerItemListFromCache(partner);
         DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger).SyncItemToPartner(itemList);
      }

      /// <summary>
      /// Uses the merged menu from MenuGet and throws when it holds no categories. partialCategory
      /// is passed on unchanged to the partner integration.
      /// </summary>
      public void SyncMenuToPartner(PartnersEnum partner, DeliveryAppsCategory partialCategory = null)
      {
         List<DeliveryAppsCategory> menuList = MenuGet();
         menuList.FindAll(x => x.PartnersData.Exists(y => y.Partner == partner));
         if (menuList == null || menuList.Count == 0)
            throw new Exception("Não foi possivel encontrar nenhuma categoria que pertencesse ao ifood");
         DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger).SyncMenuToPartner(menuList, partialCategory);
      }

      /// <summary>
      /// Hands the whole pull to the partner integration, calling it with the flag set to false.
      /// </summary>
      public void SyncMenuFromPartner(PartnersEnum partner)
      {
         DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger).SyncMenuFromPartner(false);
      }

      /// <summary>
      /// Walks the merged menu from category down to option and makes sure each level has a partner
      /// data entry for the partner. The same category objects are returned, changed in place.
      /// </summary>
      private List<DeliveryAppsCategory> ClearPartnerData(PartnersEnum partner)
      {
         // The partner value is kept in a local variable and used by every level of the nested
         // ForEach lambdas.
         var opdPartner = partner;
         var categoryList = this.MenuGet();

         categoryList.ForEach(category =>
         {
            this.CategoryClearPartnerData(opdPartner, category);
            category.Items.ForEach(item =>
            {
               this.ItemClearPartnerData(opdPartner, item);
               item.Groups.ForEach(group =>
               {
                  this.GroupClearPartnerData(opdPartner, group);
                  group.Options.ForEach(option =>
                  {
                     this.OptionClearPartnerData(opdPartner, option);
                  });
               });
            });
         });
         return categoryList;
      }

      /// <summary>
      /// Creates PartnersData if it is null, then adds an entry only when none exists for this
      /// partner, so calling it again adds nothing. A new category entry is always active, and its
      /// external code carries the "CT" prefix.
      /// </summary>
      private void CategoryClearPartnerData(PartnersEnum partner, DeliveryAppsCategory category)
      {
         if (category.PartnersData == null)
            category.PartnersData = new List<DeliveryAppsCategoryPartnerData>();
         if (category.PartnersData.FirstOrDefault(x => x.Partner == partner) == null)
         {
            DeliveryAppsCategoryPartnerData pdNew = new DeliveryAppsCategoryPartnerData()
            {
               Partner = partner,
               DeliveryAppsCategoryID = category.DeliveryAppsCategoryID,
               ExternalCode = this.GetCategoryExternalCode(category.DeliveryAppsCategoryID.ToString())
            };
            pdNew.DeliveryAppsCategoryID = category.DeliveryAppsCategoryID;
            pdNew.IsActive = true;
            pdNew.Status = DeliveryAppsStatusEnum.Active;
            pdNew.Partner = partner;
            category.PartnersData.Add(pdNew);
         }
      }
      /// <summary>
      /// Same rule as for categories, except that the new entry copies IsActive from the item and
      /// takes an "IT" code.
      /// </summary>
      private void ItemClearPartnerData(PartnersEnum partner, DeliveryAppsItem item)
      {
         if (item.PartnersData == null)
            item.PartnersData = new List<DeliveryAppsItemPartnerData>();
         if (item.PartnersData.FirstOrDefault(x => x.Partner == partner) == null)
         {
            DeliveryAppsItemPartnerData pdNew = new DeliveryAppsItemPartnerData()
            {
               Partner = partner,
               DeliveryAppsItemID = item.DeliveryAppsItemID,
               ExternalCode = this.GetItemExternalCode(item.DeliveryAppsItemID.ToString())
            };
            pdNew.DeliveryAppsItemID = item.DeliveryAppsItemID;
            pdNew.IsActive = item.IsActive;
            pdNew.Status = DeliveryAppsStatusEnum.Active;
            pdNew.Partner = partner;
            item.PartnersData.Add(pdNew);
         }
      }
      /// <summary>
      /// Same rule as for items, copying IsActive from the group and taking a "GP" code.
      /// </summary>
      private void GroupClearPartnerData(PartnersEnum partner, DeliveryAppsItemOptionGroup group)
      {
         if (group.PartnersData == null)
            group.PartnersData = new List<DeliveryAppsItemOptionGroupPartnerData>();
         if (group.PartnersData.FirstOrDefault(x => x.Partner == partner) == null)
         {
            DeliveryAppsItemOptionGroupPartnerData pdNew = new DeliveryAppsItemOptionGroupPartnerData
            {
               Partner = partner,
               DeliveryAppsItemOptionGroupID = group.DeliveryAppsItemOptionGroupID,
               ExternalCode = this.GetGroupExternalCode(group.DeliveryAppsItemOptionGroupID.ToString())
            };
            pdNew.DeliveryAppsItemOptionGroupID = group.DeliveryAppsItemOptionGroupID;
            pdNew.IsActive = group.IsActive;
            pdNew.Status = DeliveryAppsStatusEnum.Active;
            pdNew.Partner = partner;
            group.PartnersData.Add(pdNew);
         }
      }
      /// <summary>
      /// Same rule as for groups, copying IsActive from the option and taking an "OP" code.
      /// </summary>
      public void OptionClearPartnerData(PartnersEnum partner, DeliveryAppsItemOption option)
      {
         if (option.PartnersData == null)
            option.PartnersData = new List<DeliveryAppsItemOptionPartnerData>();
         if (option.PartnersData.FirstOrDefault(x => x.Partner == partner) == null)
         {
            DeliveryAppsItemOptionPartnerData pdNew = new DeliveryAppsItemOptionPartnerData
            {
               Partner = partner,
               DeliveryAppsItemOptionID = option.DeliveryAppsItemOptionID,
               ExternalCode = this.GetOptionExternalCode(option.DeliveryAppsItemOptionID.ToString())
            };
            pdNew.DeliveryAppsItemOptionID = option.DeliveryAppsItemOptionID;
            pdNew.IsActive = option.IsActive;
            pdNew.Status = DeliveryAppsStatusEnum.Active;
            pdNew.Partner = partner;
            option.PartnersData.Add(pdNew);
         }
      }

      /// <summary>
      /// Builds the code in the order client id, "FENNOVIO", id, upper-cased prefix, tick digits.
      /// Only the tick part is trimmed to fit, so if the fixed parts add up to exactly 25 the tick
      /// part becomes an empty string.
      /// </summary>
      private string GetExternalCode(string id, string prefix)
      {
         string clientId = this.installAttributes.ClientId.ToString();
         // Codes are capped at 25 characters: client id, the literal "FENNOVIO" (the 8), id, prefix,
         // then as many trailing tick digits as fit. With client id "1234", id "56" and prefix
         // "CT", 25 - 4 - 2 - 2 - 8 = 9, so only the last 9 tick digits are kept. If the parts
         // already exceed 25, the count goes negative and Substring throws.
         int maxLenghtString = 25 - clientId.Trim().Length - id.Trim().Length - prefix.Trim().Length - 8;
         // Waits at least one millisecond before reading the clock, so codes built one after
         // another read different tick values.
         Thread.Sleep(1);
         string timeCode = DateTime.Now.Ticks.ToString();
         // Tick strings shorter than the budget are kept whole. Otherwise the last digits are
         // kept, because they are the ones that change fastest.
         if (timeCode.Length > maxLenghtString)
         {
            timeCode = timeCode.Substring(timeCode.Length - maxLenghtString, maxLenghtString);
         }
         return $"{clientId.Trim()}FENNOVIO{id.Trim()}{prefix.ToUpper().Trim()}{timeCode}";
      }

      /// <summary>
      /// Category codes use the "CT" prefix. For example, id "12" gives
      /// "&lt;clientId&gt;FENNOVIO12CT&lt;ticks&gt;".
      /// </summary>
      public string GetCategoryExternalCode(string id)
      {
         return this.GetExternalCode(id, "CT");
      }

      public string GetItemExternalCode(string id)
      {
         return this.GetExternalCode(id, "IT");
      }
      public string GetGroupExternalCode(string id)
      {
         return this.GetExternalCode(id, "GP");
      }
      public string GetOptionExternalCode(string id)
      {
         return this.GetExternalCode(id, "OP");
      }

      /// <summary>
      /// When openDeliveryEnum is given it goes to the factory together with the partner, which
      /// decides the integration instance that reads the configuration.
      /// </summary>
      public List<DeliveryAppsOpenDeliveryConfig> ConfigGet(PartnersEnum partner, bool createIfNotExists = false, PartnersEnum? openDeliveryEnum = null)
      {
         return DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger, openDeliveryEnum).ConfigGet();
      }

      public DeliveryAppsPartnerAccount AccountGet(PartnersEnum partner, bool createIfNotExists = false, PartnersEnum? openDeliveryEnum = null)
      {
         return DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger, openDeliveryEnum).AccountGet(createIfNotExists);
      }

      public List<DeliveryAppsPartnerAccount> AccountListGet(PartnersEnum partner, bool createIfNotExists = false, PartnersEnum? openDeliveryEnum = null)
      {
         return DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger, openDeliveryEnum).AccountListGet(createIfNotExists);
      }

      /// <summary>
      /// Stores openDeliveryEnum on the account when it is given, and partner otherwise. The switch
      /// runs on that stored value, while the factory still gets both values.
      /// </summary>
      public DeliveryAppsPartnerAccount AccountSave(PartnersEnum partner, DeliveryAppsPartnerAccount account,PartnersEnum? openDeliveryEnum=null)
      {
         account.Partner = openDeliveryEnum.GetValueOrDefault(partner);
         DeliveryAppsIntegrationBusiness business = DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger, openDeliveryEnum);
         switch (account.Partner)
         {
            // If an authorization code is already present, the account is saved and read back at
            // once, with no new user-code authentication. Without a code, authentication runs
            // first and then execution falls through to the shared save below.
            case PartnersEnum.IfoodHomologation:
               if (!string.IsNullOrEmpty(account.AuthorizationCodeReturn))
               {
                  business.ConfigSave(account);
                  return business.AccountGet();
               }
               business.UserCodeAuthentication(account);
               break;
            // This partner sends a company notification before the shared save. Any partner not
            // listed in the switch only does the save and read-back.
            case PartnersEnum.Delivery4all:
               business.CompanyNotifiction();
               break;

         }
         business.ConfigSave(account);
         return business.AccountGet();
      }

      /// <summary>
      /// Always builds the Delivery4all integration and selects the OpenDelivery variant with the
      /// given partner.
      /// </summary>
      public Company OpenDeliveryCompanyGet(PartnersEnum openDeliveryPartner)
      {
         return DeliveryAppsIntegrationBusiness.Factory(PartnersEnum.Delivery4all, installAttributes, logger, openDeliveryPartner).OpenDeliveryCompanyGet();
      }

      /// <summary>
      /// Asks every active integration for its merchant status. A partner whose call throws is left
      /// out with no error reported, so the list can be shorter than the set of active partners, or
      /// empty.
      /// </summary>
      public List<DeliveryAppsMerchant> MerchantStatus()
      {
         var merchants = new List<DeliveryAppsMerchant>();
         {
            var deliveries = DeliveryAppsIntegrationBusiness.FactoryActive(installAttributes, logger);
            deliveries.ForEach(delivery =>
            {
               try
               {
                  var merchant = delivery.MerchantStatus();
                  merchants.Add(merchant);
               }
               catch (Exception)
               {
               }
            });
         }
         return merchants;
      }

      /// <summary>
      /// Sends an interruption request for one partner and returns the merchant state that the
      /// integration reports.
      /// </summary>
      public DeliveryAppsMerchant MerchantInterruption(PartnersEnum partnersEnum)
      {
         var delivery = DeliveryAppsIntegrationBusiness.Factory(partnersEnum, installAttributes, logger);
         return delivery.MerchantInterrupt();
      }

      public DeliveryAppsMerchant MerchantBreakInterruption(PartnersEnum partnersEnum)
      {
         var delivery = DeliveryAppsIntegrationBusiness.Factory(partnersEnum, installAttributes, logger);
         return delivery.MerchantRemoveInterrupt();
      }

      /// <summary>
      /// Writes a JSON alert payload to the Alerts S3 place as "&lt;ClientId&gt;.json" under the
      /// client id. Development maps to "dev", Homologation maps to "homolog", and any other
      /// environment maps to "prod".
      /// </summary>
      public void DeliveryStart(string openHour, string closeHour, string firebaseCode)
      {
         var environment = Utils.Application.GetEnvironment();
         string environmentAPI = environment == ApplicationEnvironmentEnum.Development ? "dev" : environment == ApplicationEnvironmentEnum.Homologation ? "homolog" : "prod";
         string payload = JsonHelper.Serialize(new { installAttributes.ClientId, installAttributes.Domain, env = environmentAPI, openHour, closeHour, firebase_code = firebaseCode });
         AmazonHelper.UploadText(AmazonHelper.S3Places.Alerts, installAttributes.ClientId, $"{installAttributes.ClientId}.json", payload);
      }
      /// <summary>
      /// Removes the same S3 object that DeliveryStart writes, so calling it after DeliveryStart
      /// undoes that upload.
      /// </summary>
      public void DeliveryEnd(string firebaseCode)
      {
         AmazonHelper.DeleteItem(AmazonHelper.S3Places.Alerts, installAttributes.ClientId, $"{installAttributes.ClientId}.json");
      }
      /// <summary>
      /// Does nothing for a null list and skips every item without a CategoryID. The menu list is
      /// updated as the loop runs, so later items in the same call find the categories created for
      /// earlier ones.
      /// </summary>
      public void ImportErpItem(List<Item> items)
      {
         if (items == null)
            return;
         var menu = MenuGet();
         var categories = new CategoryBusiness(installAttributes, logger).List();
         foreach (Item item in items)
         {
            if (item.CategoryID != null)
            {
               var categoryErp = categories.FirstOrDefault(x => x.CategoryID == item.CategoryID);
               // Matches by name with case ignored. If the ERP category is not found, categoryErp
               // is null and the comparison is made against null.
               var category = menu.FirstOrDefault(x => x.Name.Equals(categoryErp?.Name, StringComparison.CurrentCultureIgnoreCase));

               if (category == null)
                  category = menu.FirstOrDefault(x => x.Name.Equals(CATEGORY_DEFAULT, StringComparison.CurrentCultureIgnoreCase));
               // Only reached when even "SEM CATEGORIA" is missing. A null ERP category then
               // produces a category named CATEGORY_DEFAULT.
               if (category == null)
               {
                  category = CreateDeliveryAppsCategory(categoryErp);
                  // Adds to the local ERP category list only, not to storage.
                  categories.Add(categoryErp);
               }

               // Saves every time: a new category (ID 0) is inserted and gets its ID, an existing
               // one is updated, and the stored copy replaces the local object.
               category = this.CategorySave(category, null);
               if (!menu.Any(x => x.DeliveryAppsCategoryID == category.DeliveryAppsCategoryID))
                  menu.Add(category);

               // Loads the full ERP item again, because its combined and additional tag lists
               // decide which option groups are built.
               var itemErp = new ItemBusiness(installAttributes, logger).Get(item.ItemID);
               var isMultiple = itemErp.PosCombinedItemTags != null && itemErp.PosCombinedItemTags.Count > 0;
               var hasAdditional = itemErp.PosAdditionalItemTags != null && itemErp.PosAdditionalItemTags.Count > 0;
               DeliveryAppsItem dItem = CreateDeliveryAppsItem(itemErp, category, isMultiple);

               if (!isMultiple && hasAdditional)
               {
                  //caso não tenha PosCombinedItemTags mas tenha PosAdditionalItemTags, cria um optiongroup
                  DeliveryAppsItemOptionGroup group = CreateDeliveryAppsOptionGroup("Extras");
                  group.Options = this.CreateDeliveryAppsOptionList(itemErp.PosAdditionalItemTags);
                  dItem.Groups.Add(group);
               }

               // Combined tags take priority: a single "Extras" group is built only when there are
               // additional tags and no combined ones. Each combined tag becomes its own group,
               // named after the tag.
               if (isMultiple)
               {
                  //caso tenha PosCombinedItemTags, para cada um cria um option
                  foreach (PosCombinedTag combinedTag in itemErp.PosCombinedItemTags)
                  {
                     DeliveryAppsItemOptionGroup group = CreateDeliveryAppsOptionGroup(combinedTag.Name);
                     group.Options = this.CreateDeliveryAppsOptionList(combinedTag);
                     dItem.Groups.Add(group);

                     // The first save inside the loop inserts the item and sets its ID, so later
                     // saves in the loop and the final save below update it. For example, two
                     // combined tags lead to one insert followed by two updates.
                     this.ItemSave(dItem);
                  }
               }

               this.ItemSave(dItem);
            }
         }
      }

      private DeliveryAppsCategory CreateDeliveryAppsCategory(RalsaZo.Models.Sync.Category categoryErp)
      {
         return new DeliveryAppsCategory
         {
            Name = categoryErp?.Name ?? this.CATEGORY_DEFAULT,
            Description = string.Empty,
            Sequence = 0,
            IsActive = true,
         };
      }

      /// <summary>
      /// The ERP sale price goes into OriginalValue and SaleValue starts at 0. ImageURL is the
      /// first image flagged InMain, or null when there is none.
      /// </summary>
      private DeliveryAppsItem CreateDeliveryAppsItem(Item itemErp, DeliveryAppsCategory deliveryAppsCategory, bool isMultiple)
      {
         var dateTimeToday = DateTime.Today;
         return new DeliveryAppsItem
         {
            DeliveryAppsCategoryID = deliveryAppsCategory.DeliveryAppsCategoryID,
            ItemID = itemErp.ItemID,
            Name = itemErp.Name,
            Description = itemErp.Description ?? string.Empty,
            ImageURL = itemErp.ItemImageList.FirstOrDefault(x => x.InMain)?.Image,
            IsActive = true,
            IsMultiple = isMultiple,
            OriginalValue = itemErp.SaleValue,
            SaleValue = 0,
            Groups = new List<DeliveryAppsItemOptionGroup>()
         };
      }

      private DeliveryAppsItemOptionGroup CreateDeliveryAppsOptionGroup(string name)
      {
         return new DeliveryAppsItemOptionGroup
         {
            Name = name,
            Description = string.Empty,
            Options = new List<DeliveryAppsItemOption>()
         };
      }

      /// <summary>
      /// Returns null for a null or empty tag list. Otherwise it makes one active option per item
      /// listed under each tag, skips tags whose lookup returns null, and can return an empty list.
      /// </summary>
      private List<DeliveryAppsItemOption> CreateDeliveryAppsOptionList(List<PosAdditionalTag> PosAdditionalTags)
      {
         if (PosAdditionalTags == null || PosAdditionalTags.Count == 0)
            return null;
         var optionsList = new List<DeliveryAppsItemOption>();
         foreach (PosAdditionalTag additionalTag in PosAdditionalTags)
         {
            var additionalItems = new ItemBusiness(installAttributes, logger).List(additionalTag.TagID, true);
            if (additionalItems != null)
            {
               foreach (Item item in additionalItems)
               {
                  DeliveryAppsItemOption option = new DeliveryAppsItemOption();
                  option.Name = item.Name;
                  option.Description = item.Description;
                  option.IsActive = true;
                  option.ItemID = item.ItemID;
                  option.OriginalValue = item.SaleValue;
                  option.SaleValue = 0;
                  optionsList.Add(option);
               }
            }
         }

         return optionsList;
      }

      /// <summary>
      /// Returns null when the tag is null or its item lookup returns null. Each item found becomes
      /// an active option with its sale price in OriginalValue and SaleValue set to 0.
      /// </summary>
      private List<DeliveryAppsItemOption> CreateDeliveryAppsOptionList(PosCombinedTag posCombinedTag)
      {
         if (posCombinedTag == null)
            return null;
         var optionsList = new List<DeliveryAppsItemOption>();
         var combinedItems = new ItemBusiness(installAttributes, logger).List(posCombinedTag.TagID, true);
         if (combinedItems == null)
            return null;
         foreach (Item item in combinedItems)
         {
            DeliveryAppsItemOption option = new DeliveryAppsItemOption();
            option.Name = item.Name;
            option.Description = item.Description;
            option.IsActive = true;
            option.ItemID = item.ItemID;
            option.OriginalValue = item.SaleValue;
            option.SaleValue = 0;
            optionsList.Add(option);
         }
         return optionsList;
      }

      #region DeliveryAppsCategory
      /// <summary>
      /// Always saves through the IfoodHomologation integration, whatever partners the categories
      /// hold, and returns the same list it was given.
      /// </summary>
      public List<DeliveryAppsCategory> MenuSave(List<DeliveryAppsCategory> deliveryAppsCategories, bool isAutomaticallyImportProducts, bool isInstallationTax)
      {
         DeliveryAppsIntegrationBusiness.Factory(PartnersEnum.IfoodHomologation, installAttributes, logger).MenuSave(deliveryAppsCategories, isAutomaticallyImportProducts, isInstallationTax);
         return deliveryAppsCategories;
      }

      /// <summary>
      /// Returns categories merged by name through CategorySync. MenuGetFromCache returns the same
      /// stored rows without merging.
      /// </summary>
      public List<DeliveryAppsCategory> MenuGet()
      {
         return this.CategorySync(new DeliveryAppsDataAccess(installAttributes, logger).MenuGet());
      }

      /// <summary>
      /// Throws when the domain resolves to null or to 0, so any value returned is non-zero.
      /// </summary>
      public int IntallIDGetByDomain(string domain)
      {
         int? installId = new DeliveryAppsDataAccess(installAttributes, logger).GetInstallID(domain);
         if (installId == null || installId == 0)
            throw new Exception("Cardápio não encontrado!");
         return installId.Value;
      }
      public List<DeliveryAppsCategory> MenuGetFromCache()
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).MenuGet();
      }

      public List<DeliveryAppsMenuBackupHistory> MenuBackupHistory(PartnersEnum partner)
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).BackupHistoryList(partner);
      }

      public void MenuRestore(PartnersEnum partner, int deliveryAppsMenuBackupHistoryID)
      {
         DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger).MenuRestoreBackup(deliveryAppsMenuBackupHistoryID);
      }

      /// <summary>
      /// Salva a Categoria do Delivery
      /// </summary>
      /// <param name="category">Dados da Categoria do Delivery</param>
      /// <param name="partner">Caso seja informado o parceiro (Ex. Ifood), salva o codigo de integração para esta Categoria</param>
      public DeliveryAppsCategory CategorySave(DeliveryAppsCategory category, int? partner)
      {
         if (category.PartnersData == null)
            category.PartnersData = new List<DeliveryAppsCategoryPartnerData>();
         var deliveryAppsDataAccess = new DeliveryAppsDataAccess(installAttributes, logger);
         if (category.DeliveryAppsCategoryID == 0)
            category.DeliveryAppsCategoryID = deliveryAppsDataAccess.CategoryInsert(category);
         else
            deliveryAppsDataAccess.CategoryUpdate(category, partner);
         return deliveryAppsDataAccess.CategoryGet(category.DeliveryAppsCategoryID);
      }

      public DeliveryAppsCategory CategoryGet(int deliveryAppsCategoryID)
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).CategoryGet(deliveryAppsCategoryID);
      }
      /// <summary>
      /// Sincroniza as categorias de acordo com o cache
      /// </summary>
      public List<DeliveryAppsCategory> CategorySync(List<DeliveryAppsCategory> categories)
      {
         List<DeliveryAppsCategory> menu = new List<DeliveryAppsCategory>();
         if (categories.Count == 0) return categories;

         categories.ForEach(category =>
         {
            category.PartnersData.ForEach(categoryPartnerData =>
            {
               // The first partner entry of the first category seeds the menu. After that, a
               // category is merged only into a same-name entry that lacks this partner, and
               // otherwise it is added only if no entry has its name.
               if (menu.Count > 0)
               {
                  if (menu.Any(menuItem => menuItem.Name.ToUpper().Equals(category.Name.ToUpper()) && !menuItem.PartnersData.Any(x => x.Partner == categoryPartnerData.Partner)))
                  {
                     // Prefers a same-name entry that holds some other partner, and falls back to
                     // any same-name entry. The merge changes that entry in place, and it is one
                     // of the input objects.
                     var index = menu.FindIndex(menuItem => menuItem.Name.ToUpper().Equals(category.Name.ToUpper()) && menuItem.PartnersData.Any(y => y.Partner != categoryPartnerData.Partner));
                     if (index == -1)
                        index = menu.FindIndex(menuItem => menuItem.Name.ToUpper().Equals(category.Name.ToUpper()));
                     menu[index].PartnersData.AddRange(category.PartnersData);
                     menu[index].Items.AddRange(category.Items);
                  }
                  else
                  {
                     if (!menu.Exists(x => x.Name.ToUpper().Equals(category.Name.ToUpper())))
                        menu.Add(category);
                  }
               }
               else
               {
                  menu.Add(category);
               }
            });
            // A category with no partner data never enters the inner loop, so it is added here
            // without any check against names.
            if (category.PartnersData == null || category.PartnersData.Count == 0)
               menu.Add(category);
         });

         return menu;
      }

      public List<DeliveryAppsCategory> CategoryList()
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).CategoryList();
      }

      /// <summary>
      /// Reads the category first and throws InvalidOperationException if it does not exist. The
      /// partner is passed on to the delete.
      /// </summary>
      public void CategoryDelete(int deliveryAppsCategoryID, PartnersEnum? partner)
      {
         DeliveryAppsDataAccess deliveryAppsDataAccess = new DeliveryAppsDataAccess(installAttributes, logger);
         DeliveryAppsCategory deliveryAppsCategory = deliveryAppsDataAccess.CategoryGet(deliveryAppsCategoryID);
         if (deliveryAppsCategory == null)
            throw new InvalidOperationException($"DeliveryAppsCategory não encontrada -- ID {deliveryAppsCategoryID}");
         deliveryAppsDataAccess.CategoryDelete(deliveryAppsCategoryID, partner);
      }

      /// <summary>
      /// Altera a ordenação da categoria no bd
      /// </summary>
      public void CategorySequenceUpdate(int deliveryAppsCategoryID, bool toUp)
      {
         new DeliveryAppsDataAccess(installAttributes, logger).CategorySequenceUpdate(deliveryAppsCategoryID, toUp);
      }
      #endregion

      #region DeliveryAppsItem
      /// <summary>
      /// Copies parent IDs down the tree (item to its partner data and groups, group to its partner
      /// data and options, option to its partner data) before saving. An item with ID 0 is inserted
      /// and gets its new ID, and any other item is updated.
      /// </summary>
      public void ItemSave(DeliveryAppsItem item)
      {
         int? partnerID = null;
         if (item.PartnersData == null)
            item.PartnersData = new List<DeliveryAppsItemPartnerData>();
         item.PartnersData.ForEach(ipd =>
         {
            ipd.DeliveryAppsItemID = item.DeliveryAppsItemID;
            // After the loop this holds the partner of the last partner data entry, or null when
            // there is none. It is used only by the update.
            partnerID = (int)ipd.Partner;
         });

         if (item.Groups == null)
            item.Groups = new List<DeliveryAppsItemOptionGroup>();
         item.Groups.ForEach(g =>
         {
            g.DeliveryAppsItemID = item.DeliveryAppsItemID;
            if (g.PartnersData == null)
               g.PartnersData = new List<DeliveryAppsItemOptionGroupPartnerData>();
            g.PartnersData.ForEach(gpd =>
            {
               gpd.DeliveryAppsItemOptionGroupID = g.DeliveryAppsItemOptionGroupID;
            });

            if (g.Options == null)
               g.Options = new List<DeliveryAppsItemOption>();
            g.Options.ForEach(o =>
            {
               o.DeliveryAppsItemOptionGroupID = g.DeliveryAppsItemOptionGroupID;
               if (o.PartnersData == null)
                  o.PartnersData = new List<DeliveryAppsItemOptionPartnerData>();

               o.PartnersData.ForEach(opd =>
               {
                  opd.DeliveryAppsItemOptionID = o.DeliveryAppsItemOptionID;
               });
            });
         });
         DeliveryAppsDataAccess deliveryAppsDataAccess = new DeliveryAppsDataAccess(installAttributes, logger);
         if (item.DeliveryAppsItemID == 0)
            item.DeliveryAppsItemID = deliveryAppsDataAccess.ItemInsert(item);
         else
            deliveryAppsDataAccess.ItemUpdate(item, partnerID);
      }

      public DeliveryAppsItem ItemGet(int deliveryAppsCategoryID)
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).ItemGet(deliveryAppsCategoryID);
      }
      /// <summary>
      /// Looks up an item's ID by category ID and ERP item ID, and returns null when there is no
      /// match.
      /// </summary>
      public int? GetDeliveryAppsItemIDByAlternativeKey(int deliveryAppsCategoryID, int itemId)
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).GetDeliveryAppsItemIDByAlternativeKey(deliveryAppsCategoryID, itemId);
      }

      public List<DeliveryAppsItem> ItemList()
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).ItemList();
      }

      public void ItemSync()
      {
      }

      /// <summary>
      /// Reads the item and then its category before deleting, and dereferences the item, so the
      /// item must exist.
      /// </summary>
      public void ItemDelete(int deliveryAppsItemID)
      {
         DeliveryAppsDataAccess deliveryAppsDataAccess = new DeliveryAppsDataAccess(installAttributes, logger);
         DeliveryAppsItem deliveryAppItem = deliveryAppsDataAccess.ItemGet(deliveryAppsItemID);
         DeliveryAppsCategory category = deliveryAppsDataAccess.CategoryGet(deliveryAppItem.DeliveryAppsCategoryID);

         deliveryAppsDataAccess.ItemDelete(deliveryAppsItemID);
      }
      #endregion

      #region DeliveryAppsItemOptionGroup
      public DeliveryAppsItemOptionGroup ItemOptionGroupGet(int groupID)
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).ItemOptionGroupGet(groupID);
      }
      /// <summary>
      /// When partner data is given with both minimum and maximum at 0, the maximum becomes 10. For
      /// example, min 0 and max 0 become min 0 and max 10, while min 0 and max 3 stay as they are.
      /// The ID returned by the save is written back to the group.
      /// </summary>
      public void ItemOptionGroupSave(DeliveryAppsItemOptionGroup group, DeliveryAppsItemOptionGroupPartnerData partnerData)
      {
         if (partnerData != null && partnerData.MinimumQuantity == 0 && partnerData.MaximumQuantity == 0)
            partnerData.MaximumQuantity = 10;
         if (group.PartnersData == null)
            group.PartnersData = new List<DeliveryAppsItemOptionGroupPartnerData>();
         DeliveryAppsDataAccess deliveryAppsDataAccess = new DeliveryAppsDataAccess(installAttributes, logger);
         group.DeliveryAppsItemOptionGroupID = deliveryAppsDataAccess.ItemOptionGroupSave(group);
      }

      public void ItemOptionGroupDelete(int deliveryAppsItemOptionGroupID)
      {
         new DeliveryAppsDataAccess(installAttributes, logger).ItemOptionGroupDelete(deliveryAppsItemOptionGroupID);
      }
      #endregion

      #region DeliveryAppsItemOption
      /// <summary>
      /// Saves, stores the returned ID on the option, then returns a fresh read of that option from
      /// storage.
      /// </summary>
      public DeliveryAppsItemOption ItemOptionSave(DeliveryAppsItemOption option)
      {
         if (option.PartnersData == null)
            option.PartnersData = new List<DeliveryAppsItemOptionPartnerData>();
         DeliveryAppsDataAccess deliveryAppsDataAccess = new DeliveryAppsDataAccess(installAttributes, logger);
         option.DeliveryAppsItemOptionID = deliveryAppsDataAccess.ItemOptionSave(option);
         return deliveryAppsDataAccess.ItemOptionGet(option.DeliveryAppsItemOptionID);
      }

      public void ItemOptionDelete(int deliveryAppsItemOptionID)
      {
         new DeliveryAppsDataAccess(installAttributes, logger).ItemOptionDelete(deliveryAppsItemOptionID);
      }
      #endregion

      #region DeliveryAppsOrder
      /// <summary>
      /// Collects orders from every active integration. When one fails, its error is added to
      /// message as "&lt;partner&gt; - &lt;error&gt;&lt;br/&gt;" and the remaining partners still
      /// run, so message is an empty string when all of them succeed.
      /// </summary>
      public List<DeliveryAppsOrder> OrderSummaryList(out string message)
      {
         StringBuilder messageLocal = new StringBuilder();
         List<DeliveryAppsOrder> orderSummatyList = new List<DeliveryAppsOrder>();

         var deliverys = DeliveryAppsIntegrationBusiness.FactoryActive(installAttributes, logger);
         deliverys.ForEach(delivery =>
         {
            try
            {
               List<DeliveryAppsOrder> lstOrderLocal = new List<DeliveryAppsOrder>();
               lstOrderLocal = delivery.OrderDetailList();
               if (lstOrderLocal != null && lstOrderLocal.Count > 0)
               {
                  lstOrderLocal.ForEach(item =>
                  {
                     orderSummatyList.Add(item);
                  });
               }
            }
            catch (Exception ex)
            {
               messageLocal.Append($"{delivery.AccountGet().Partner} - {ex.Message}<br/>");
            }
         });
         message = messageLocal.ToString();
         return orderSummatyList;
      }

      public DeliveryAppsOrder OrderStatusUpdate(DeliveryAppsOrderStatus orderStatus)
      {
         return DeliveryAppsIntegrationBusiness.Factory(orderStatus.Partner, installAttributes, logger).OrderStatusUpdate(orderStatus);
      }

      public void OrderStatusUpdatePickedOutItems(string OrderExternalCode, PartnersEnum partner, List<DeliveryAppsPickedOutItem> items)
      {
         DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger).OrderPickedOut(OrderExternalCode, items);
      }

      /// <summary>
      /// Builds an event carrying only the order ID to fetch the order. The integration then checks
      /// that order and fills orderCheck, and orderCheck is returned in place of the fetched order.
      /// </summary>
      public DeliveryAppsOrder OrderGet(string orderID, PartnersEnum partner)
      {
         var delivery = DeliveryAppsIntegrationBusiness.Factory(partner, installAttributes, logger);
         var deliveryAppsOrderEvent = new DeliveryAppsOrderEvent();
         deliveryAppsOrderEvent.OrderId = orderID;

         DeliveryAppsOrder order = delivery.GetDeliveryAppsOrder(deliveryAppsOrderEvent);
         DeliveryAppsOrder orderCheck = new DeliveryAppsOrder();
         delivery.CheckOrderAndApplyItemDetail(order, ref orderCheck);
         return orderCheck;
      }
      #endregion

      #region PaymentType

      public List<DeliveryAppsPaymentType> PaymentTypeList(PartnersEnum partner)
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).PaymentTypeListByPartner(partner);
      }

      public void PartnerPaymentTypeUpdate(PartnersEnum partner, DeliveryAppsPaymentType paymentType)
      {
         new DeliveryAppsDataAccess(installAttributes, logger).PaymentTypePartnerPaymentTypeUpdate(partner, paymentType);
      }
      #endregion

      #region Item

      public List<DeliveryAppsPartnerItem> PartnerItemList(PartnersEnum partner)
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).ItemListByPartner(partner);
      }

      /// <summary>
      /// Forces the partner onto the item, then inserts when the ID is 0 and updates otherwise.
      /// Either way, it returns what the data access gives back.
      /// </summary>
      public DeliveryAppsPartnerItem PartnerItemSave(PartnersEnum partner, DeliveryAppsPartnerItem item)
      {
         item.Partner = partner;
         if (item.DeliveryAppsPartnerItemID == 0)
            return new DeliveryAppsDataAccess(installAttributes, logger).PartnerItemInsert(item);
         else
            return new DeliveryAppsDataAccess(installAttributes, logger).PartnerItemUpdate(item);
      }

      public void PartnerItemDelete(PartnersEnum partner, int deliveryAppsPartnerItemID)
      {
         new DeliveryAppsDataAccess(installAttributes, logger).PartnerItemDelete(partner, deliveryAppsPartnerItemID);
      }

      /// <summary>
      /// Runs the same ItemListByPartner query as PartnerItemList. SyncItemToPartner takes its item
      /// list from here.
      /// </summary>
      public List<DeliveryAppsPartnerItem> PartnerItemListFromCache(PartnersEnum partner)
      {
         return new DeliveryAppsDataAccess(installAttributes, logger).ItemListByPartner(partner);
      }

      #endregion

   }
}
