/*
 * Links one account of the program to a delivery partner's REST API, covering OAuth login, store
 * status and pauses, two-way menu synchronization with backups, and the order lifecycle. All state
 * lives in the inherited _account. Auth fills its token, refresh token, expiry and catalog id, and
 * many operations call Auth before their first request. GetApiClient and NonError override base
 * hooks that build the REST client and turn error bodies into exceptions. A menu push runs in a
 * fixed order: back up the partner's current categories, delete them, then post categories,
 * products, option groups and options, restoring the backup if any post throws.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.DeliveryApps.IFood;

using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using IFood = RalsaZo.Models.Partners.DeliveryApps.IFood;
using IFoodCategory = RalsaZo.Models.Partners.DeliveryApps.IFood.Category;
using IFoodItem = RalsaZo.Models.Partners.DeliveryApps.IFood.Item;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Works on members it does not declare: _account, logger, installAttributes,
    /// deliveryAppsDataAccess and isProduction. Its own fields are only the log label and the three
    /// configuration values below.
    /// </summary>
    internal class IFoodBusiness : DeliveryAppsIntegrationBusiness
    {
        /// <summary>
        /// Included in every log entry this class writes, either as a prefix of the message or as a
        /// separate argument.
        /// </summary>
        protected override string _logMessage => "Integração iFood API";

        /// <summary>
        /// Read once per instance from configuration. GetApiClient uses it as the base address, so
        /// every endpoint path in this class is relative to it.
        /// </summary>
        private string _apiUrl = Configuration.GetString("DeliveryApp:iFood:ApiUrl");
        /// <summary>
        /// The client id goes into the user-code, token and refresh requests; the secret below goes
        /// only into the token and refresh requests.
        /// </summary>
        private string _clientId = Configuration.GetString("DeliveryApp:iFood:ClientID");
        private string _clientSecret = Configuration.GetString("DeliveryApp:iFood:ClientSecret");

        public IFoodBusiness(Models.Common.InstallAttributes installAttributes, ILogger logger)
            : base(installAttributes, logger, (PartnersEnum)18)
        {

        }

        public override void Auth(string code = null, bool forced = false)
        {
            // Throws only when both conditions hold, that is, an inactive account with no merchant
            // id. An inactive account that has a merchant id goes on to the token exchange, which
            // is how the first Auth after UserCodeAuthentication can activate it.
            if (!_account.IsActive && string.IsNullOrEmpty(_account.MerchantId))
            {
                throw new Exception("Dados de autenticação inválidos");
            }

            // forced skips both this early return and the refresh path below. A forced call
            // therefore always performs the full authorization-code exchange and reloads the
            // catalog id.
            if (!_account.IsTokenExpired && !forced)
            {
                return;
            }

            // A refresh needs both tokens. An expired account missing either one falls through to
            // the full exchange below.
            if (_account.IsTokenExpired && !string.IsNullOrEmpty(_account.Token) && !string.IsNullOrEmpty(_account.RefreshToken) && !forced)
            {
                AuthRefresh();
                return;
            }

            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/x-www-form-urlencoded" }
            };

            // Pairs the verifier saved by UserCodeAuthentication with the code kept in
            // AuthorizationCodeReturn, which is upper-cased before sending.
            var content = new Dictionary<string, string>()
            {
                { "grantType", "authorization_code" },
                { "clientId", _clientId },
                { "clientSecret", _clientSecret },
                { "authorizationCode", _account.AuthorizationCodeReturn.ToUpper() },
                { "authorizationCodeVerifier", _account.AuthorizationCode }
            };

            var accessToken = GetResponseAPI<AccessToken, string>("authentication/v1.0/oauth/token", Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_AUTH, headers, content);

            // The expiry is local time plus expiresIn seconds, so expiresIn 21600 at 10:00 gives
            // 16:00. The stored token joins type and value with a space, for example "bearer xyz",
            // and GetApiClient later sends that text unchanged as the Authorization header.
            _account.ExpiredToken = DateTime.Now.AddSeconds(accessToken.expiresIn);
            _account.Token = accessToken.type + " " + accessToken.accessToken;
            _account.RefreshToken = accessToken.refreshToken;

            // A failing merchant lookup is ignored, so it cannot stop the login. _account.Merchant
            // then keeps whatever value it had before.
            try { _account.Merchant = MerchantDetail(); } catch { }

            // A cached catalog id is reused unless it is empty or the call is forced.
            if (string.IsNullOrEmpty(_account.CatalogId) | forced)
            {
                _account.CatalogId = GetCatalogId();
            }

            // If no catalog has the DEFAULT context, the login stops here with an exception. That
            // happens before IsActive is set and before ConfigSaveOnly is called with the new
            // tokens.
            if (string.IsNullOrEmpty(_account.CatalogId))
            {
                throw new ArgumentNullException("CatalogId", "O catalogo do ifood esta vazio!");
            }

            // Only a complete login that found a catalog id marks the account active. Every menu
            // sync method checks this flag before doing anything.
            _account.IsActive = true;

            ConfigSaveOnly();
        }

        /// <summary>
        /// First step of linking an account: requests a user code, then stores the verifier and the
        /// verification address on the given account. The account stays inactive until Auth
        /// completes the exchange with the code the user brings back. The account is changed in
        /// place and also returned.
        /// </summary>
        public override DeliveryAppsPartnerAccount UserCodeAuthentication(DeliveryAppsPartnerAccount account)
        {
            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/x-www-form-urlencoded" }
            };

            var content = new Dictionary<string, string>()
            {
                { "clientId", _clientId }
            };

            // The reply carries the verifier, which Auth needs later, and a complete verification
            // address to show the user.
            var response = GetResponseAPI<UserCode, string>("authentication/v1.0/oauth/userCode", Method.Post,null, DeliveryAppsIntegrationBusiness.ERROR_AUTH, headers, content);

            account.AuthorizationCode = response.authorizationCodeVerifier;
            account.AuthorizationUrl = response.verificationUrlComplete;
            account.IsActive = false;

            return account;
        }

        /// <summary>
        /// Uses the same token endpoint as Auth, with grant type refresh_token. It replaces the
        /// token, refresh token and expiry, but unlike the full exchange it leaves the catalog id,
        /// merchant details and IsActive untouched.
        /// </summary>
        private void AuthRefresh()
        {
            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/x-www-form-urlencoded" }
            };

            var content = new Dictionary<string, string>()
            {
                { "grantType", "refresh_token" },
                { "clientId", _clientId },
                { "clientSecret", _clientSecret },
                { "authorizationCode", _account.AuthorizationCodeReturn },
                { "authorizationCodeVerifier", _account.AuthorizationCode },
                { "refreshToken", _account.RefreshToken }
            };

            var accessToken = GetResponseAPI<AccessToken, string>("authentication/v1.0/oauth/token", Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_AUTH, headers, content);

            _account.ExpiredToken = DateTime.Now.AddSeconds(accessToken.expiresIn);
            _account.Token = accessToken.type + " " + accessToken.accessToken;
            _account.RefreshToken = accessToken.refreshToken;

            ConfigSaveOnly();
        }

        /// <summary>
        /// Reads the merchant record for _account.MerchantId and copies its id, name and address
        /// into a new DeliveryAppsMerchant. The status fields are left unset here; MerchantStatus
        /// fills them. This method does not call Auth: it uses the token the account holds, and
        /// Auth calls it right after storing a new token.
        /// </summary>
        public override DeliveryAppsMerchant MerchantDetail()
        {
            var merchant = new DeliveryAppsMerchant();

            Merchant response = GetResponseAPI<Merchant, string>($"merchant/v1.0/merchants/{_account.MerchantId}", Method.Get, null,
                DeliveryAppsIntegrationBusiness.ERROR_MERCHANT_DETAIL);

            merchant.ID = response.id;
            merchant.Name = response.name;

            merchant.Address = new DeliveryAppsOrderAddress();
            merchant.Address.Country = response.address?.country;
            merchant.Address.State = response.address?.state;
            merchant.Address.City = response.address?.city;
            merchant.Address.StreetName = response.address?.street;
            merchant.Address.StreetNumber = response.address?.number;
            merchant.Address.Neighborhood = response.address?.district;
            merchant.Address.Coordinates = new DeliveryAddressCoordinates();
            // When the address is missing, both coordinates become empty strings rather than null.
            merchant.Address.Coordinates.Latitude = response.address?.latitude.ToString()??String.Empty;
            merchant.Address.Coordinates.Longitude = response.address?.longitude.ToString()??String.Empty;

            return merchant;
        }

        /// <summary>
        /// Starts from the cached _account.Merchant, so the name and address set by MerchantDetail
        /// survive, and overwrites only the status fields. If the cached object exists, it is
        /// modified in place.
        /// </summary>
        public override DeliveryAppsMerchant MerchantStatus()
        {
            DeliveryAppsMerchant merchant = _account.Merchant ?? new DeliveryAppsMerchant();

            var response = GetResponseAPI<List<MerchantStatus>, string>($"merchant/v1.0/merchants/{_account.MerchantId}/status", Method.Get, null,
                DeliveryAppsIntegrationBusiness.ERROR_MERCHANT_STATUS);

            // Only the first status entry and its first validation are read. An empty or null list
            // reports the store as closed, with null texts.
            merchant.IsOpen = response?.FirstOrDefault()?.available  ?? false;
            merchant.Title = response?.FirstOrDefault()?.validations?.FirstOrDefault()?.message?.title;
            merchant.SubTitle = response?.FirstOrDefault()?.validations?.FirstOrDefault()?.message?.subtitle;
            merchant.Description = response?.FirstOrDefault()?.validations?.FirstOrDefault()?.message?.description;
            merchant.PartnerID = _account.Partner;
            // The timestamp comes from the install attributes rather than from the server clock
            // directly.
            merchant.DateUpdated = installAttributes.GetNow();

            return merchant;
        }

        /// <summary>
        /// Pauses the store for a fixed one hour from the moment of the call, then returns the
        /// refreshed status. The length cannot be chosen by the caller.
        /// </summary>
        public override DeliveryAppsMerchant MerchantInterrupt()
        {
            this.Auth();

            Interruption interruption = new Interruption { id = _account.MerchantId, description = "Pausa de 1 hora" };
            {
                // The "Z" in the pattern is a literal character, so the times are taken in UTC.
                interruption.start = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                interruption.end = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            };

            GetResponseAPI<bool, Interruption>($"merchant/v1.0/merchants/{_account.MerchantId}/interruptions", Method.Post, interruption,
                DeliveryAppsIntegrationBusiness.ERROR_MERCHANT_INTERRUPT);

            // Blocks the thread for one second before reading the status, so the status query is
            // not sent immediately after the change.
            Task.Delay(1000).Wait();

            return this.MerchantStatus();
        }

        /// <summary>
        /// Lists every interruption of the merchant and deletes each one by its id; a null list
        /// deletes nothing. If a delete throws, the remaining interruptions stay in place. This
        /// method relies on the current token and does not call Auth itself.
        /// </summary>
        public override DeliveryAppsMerchant MerchantRemoveInterrupt()
        {
            var interruptions = GetResponseAPI<List<RalsaZo.Models.Partners.DeliveryApps.IFood.Interruption>, string>(
                $"merchant/v1.0/merchants/{_account.MerchantId}/interruptions", Method.Get, null,
                $"Ocorreu um problema para listar as interrupções!");

            if (interruptions != null)
            {
                foreach (var interruption in interruptions)
                {
                    GetResponseAPI<Interruption, string>(
                        $"merchant/v1.0/merchants/{_account.MerchantId}/interruptions/{interruption.id}", Method.Delete, null,
                        DeliveryAppsIntegrationBusiness.ERROR_MERCHANT_REMOVE_INTERRUPT);
                }
            }

            Task.Delay(1000).Wait();

            return this.MerchantStatus();
        }

        /// <summary>
        /// Pushes the local menu, or a single category, to the partner. The order of steps keeps a
        /// way back: the partner's current categories are backed up before they are deleted, and a
        /// failure during the posts restores a backup.
        /// </summary>
        public override void SyncMenuToPartner(List<DeliveryAppsCategory> menu, DeliveryAppsCategory partialCategory = null)
        {
            if (!_account.IsActive)
                throw new Exception($"Operação não realizada!<br/>A integração iFOOD x RalsaZo não esta ativa.");

            // Auth runs after the active check, so an inactive account never triggers a token
            // request here.
            Auth();

            // Define se irá fazer a sincronizaçao completa do cardapio ou apenas uma categoria
            var selectedMenu = default(List<DeliveryAppsCategory>);
            // When partialCategory is set, menu is ignored and only that category is pushed. The
            // new list keeps PrepareMenu from altering the caller's list, but the category objects
            // themselves are shared with the caller.
            if (partialCategory is null)
            {
                selectedMenu = new List<DeliveryAppsCategory>(menu);
            }
            else
            {
                selectedMenu = new List<DeliveryAppsCategory>();
                selectedMenu.Add(partialCategory);
            }

            // A deep JSON clone, taken before PrepareMenu changes anything. MenuBackup and
            // DeleteMenuPartner use it, and there only its count, the category names and IsActive
            // matter. A full menu with exactly one category is therefore handled like a partial
            // sync.
            var originalMenu = JsonHelper.CloneObject<List<DeliveryAppsCategory>>(selectedMenu);

            PrepareMenu(selectedMenu);

            MenuSave(selectedMenu);

            // Runs before the deletion and outside the try. If the backup throws, the method stops
            // and nothing has been deleted on the partner yet.
            MenuBackup(originalMenu);

            // Removes the partner's categories (all of them, or the matching one) so the posts
            // below do not meet the old categories. This call is also outside the try, so an
            // exception part-way through the deletion is not followed by a restore.
            DeleteMenuPartner(originalMenu);

            try
            {
                // The order matters because each request path refers to ids posted by an earlier
                // step: products go into categories, option groups link to products, and options
                // attach to a group and an option product.
                CategorySyncToPartner(selectedMenu);
                ItemSyncToPartner(selectedMenu);
                GroupSyncToPartner(selectedMenu);
                OptionSyncToPartner(selectedMenu);

                // On success, a full backup of the new partner menu is written as another history
                // entry.
                MenuBackup(null);
            }
            catch (Exception ex)
            {
                var errorMessage = $"{_logMessage} - Erro no sincronismo do cardápio - {ex.Message}";

                logger.WriteError(ex, errorMessage, _logMessage, MethodBase.GetCurrentMethod());
                
                try
                {
                    // If the restore also throws, the caller gets a message saying the menu could
                    // not be restored. Otherwise the message says the backup was restored. Both
                    // paths end by throwing.
                    MenuRestoreLastBackup();
                }
                catch (Exception exRestore)
                {
                    errorMessage = $"{_logMessage} - Erro na restauração do cardápio - {ex.Message}";

                    logger.WriteError(ex, errorMessage, _logMessage, MethodBase.GetCurrentMethod());

                    throw new Exception($"Ocorreu um erro ao sincronizar o cardápio, não foi possivel restaurar o cardápio!");
                }


                throw new Exception($"Ocorreu um erro ao sincronizar o cardápio, foi realizado a restauração do backup!");
            }
        }

        /// <summary>
        /// Replaces this partner's local menu with the one read from the partner. All partner
        /// categories are parsed, the local menu for the partner is deleted, and the parsed menu is
        /// saved. The parser drops categories without items, so those never reach the local menu.
        /// </summary>
        public override void SyncMenuFromPartner(bool isAutomaticallyImportProducts)
        {
            if (!_account.IsActive)
            {
                throw new Exception($"Operação não realizada!<br/>A integração iFOOD x RalsaZo não esta ativa.");
            }

            Auth();

            var iFoodCategories = CategoryList();
            var menu = ParseMenuFromPartner(iFoodCategories);

            // The delete comes after the read and the parse, so an API error above leaves the
            // local menu untouched.
            MenuDelete(_account.Partner);

            MenuSave(menu, isAutomaticallyImportProducts);
        }

        /// <summary>
        /// Stores a JSON copy of the partner's current categories, exactly as the partner returns
        /// them, and records it in the backup history. A null list or more than one category gives
        /// a full backup labelled FULL. Exactly one category keeps only the partner categories
        /// whose trimmed, upper-cased name equals that category's, and only if it is active. An
        /// empty list backs up nothing.
        /// </summary>
        public override void MenuBackup(List<DeliveryAppsCategory> parcialMenu)
        {
            try
            {
                var categories = CategoryList();
                var categoriesBackup = new List<IFoodCategory>();
                var labelBackup = "";

                // With nothing on the partner side, no file and no history row are written.
                if (categories == null || categories.Count == 0)
                    return;

                // Se for Cardapio Completo
                if (parcialMenu == null || parcialMenu.Count > 1) {
                    labelBackup = "FULL";
                    categoriesBackup = new List<IFoodCategory>(categories);
                }

                // Se for de Categoria Parcial
                else if (parcialMenu.Count == 1) {
                
                    categoriesBackup = new List<IFoodCategory>();

                    parcialMenu.ForEach( category =>
                    {
                        if(category.IsActive)
                        {
                            categories.ForEach( ifoodCategory => 
                            {
                                if (ifoodCategory.name.Trim().ToUpper().Equals(category.Name.Trim().ToUpper()))
                                {
                                    // If several partner categories share the name, all of them
                                    // are backed up and the label is the name of the last one
                                    // matched.
                                    labelBackup = $"{ (!string.IsNullOrEmpty(ifoodCategory.name) ? ifoodCategory.name : "") }";
                                    categoriesBackup.Add(ifoodCategory);
                                }
                            });
                        }
                    });
                }

                if (categoriesBackup != null && categoriesBackup.Count > 0)
                {
                    // Each backup gets a fresh GUID file name, stored under
                    // installAttributes.ClientId. The history row keeps only that name in Url, and
                    // MenuRestore downloads the file by it.
                    var json = JsonHelper.Serialize(categoriesBackup,false, false, false);
                    var filename = $"{Guid.NewGuid()}.json";
                    AmazonHelper.UploadText(AmazonHelper.S3Places.DeliveryAppsBackup, installAttributes.ClientId, filename, json);
                    var backup = new DeliveryAppsMenuBackupHistory();
                    backup.Partner = _account.Partner;
                    backup.TypeOfBackup = labelBackup;
                    backup.Url = filename;
                    deliveryAppsDataAccess.BackupHistoryInsert(backup);
                }
            }
            catch (Exception ex)
            {
                var fullError = $"Erro ao sincronizar Cardapio com dados RalsaZo --  {ex.Message}";

                // Any failure, including the upload or the history insert, is logged and replaced
                // by a generic exception. The original error then appears only in the log.
                logger.WriteError(ex, $"{_logMessage} -- {ex.Message}", fullError, MethodBase.GetCurrentMethod());

                throw new Exception($"Erro na realização do backup, Operação cancelada!");
            }
        }

        /// <summary>
        /// Restores whatever BackupHistoryGetLast returns for this partner.
        /// </summary>
        public override void MenuRestoreLastBackup()
        {
            var backup = deliveryAppsDataAccess.BackupHistoryGetLast(_account.Partner);
            MenuRestore(backup);
        }

        /// <summary>
        /// An id that BackupHistoryGet does not find for this partner returns quietly, without
        /// touching the partner menu.
        /// </summary>
        public override void MenuRestoreBackup(int deliveryAppsMenuBackupHistoryID)
        {
            var backup = deliveryAppsDataAccess.BackupHistoryGet(_account.Partner, deliveryAppsMenuBackupHistoryID);
            if (backup == null)
                return;

            MenuRestore(backup);
        }

        /// <summary>
        /// Rebuilds the partner menu from a stored backup. It downloads the JSON, parses it into
        /// local menu objects that carry the saved partner ids and external codes, deletes the
        /// matching partner categories, and posts everything again in the same order as
        /// SyncMenuToPartner. An empty download, or a body that deserializes to null, ends the
        /// restore before Auth or any deletion.
        /// </summary>
        public void MenuRestore(DeliveryAppsMenuBackupHistory backup)
        {
            var content = AmazonHelper.DownloadText(AmazonHelper.S3Places.DeliveryAppsBackup, installAttributes.ClientId, backup.Url);
            if (string.IsNullOrEmpty(content))
                return;

            Auth();

            var categories = JsonHelper.Deserialize<List<IFoodCategory>>(content);
            if (categories == null) 
                return;

            var menu = ParseMenuFromPartner(categories);

            // The deletion is driven by the parsed menu. A backup holding one category deletes
            // only the partner category with the same name, while a backup of several categories
            // deletes all of them.
            DeleteMenuPartner(menu);

            PrepareMenu(menu);

            CategorySyncToPartner(menu);
            ItemSyncToPartner(menu);
            GroupSyncToPartner(menu);
            OptionSyncToPartner(menu);

            // A successful restore is followed by a fresh full backup, so the restored state also
            // becomes a history entry.
            MenuBackup(null);
        }

        /// <summary>
        /// With more than one category, every partner category is deleted, whatever its name. With
        /// one, only partner categories whose trimmed, upper-cased name equals it are deleted, and
        /// only if it is active. An empty list deletes nothing. Each delete is a separate request,
        /// and the first one that throws stops the loop, leaving earlier deletions done.
        /// </summary>
        private void DeleteMenuPartner(List<DeliveryAppsCategory> parcialMenu)
        {
            var categories = CategoryList();
            if (categories == null || categories.Count == 0)
                return;

            // Se for do tipo FULL remove todas as categorias
            if (parcialMenu.Count > 1)
            {
                categories.ForEach(ifoodCategory =>
                {
                    CategoryDelete(ifoodCategory);
                });
            }
            else if (parcialMenu.Count == 1)
            {
                parcialMenu.ForEach( category => 
                {
                    if (category.IsActive)
                    {
                        categories.ForEach(ifoodCategory =>
                        {
                            if (ifoodCategory.name.Trim().ToUpper().Equals(category.Name.Trim().ToUpper()))
                            {
                                CategoryDelete(ifoodCategory);
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Converts partner categories into the local tree of category, item, group and option.
        /// Each node keeps one PartnersData entry with its partner id and external code. Returns
        /// null for null input. The input list itself is changed: categories without items are
        /// removed from it first.
        /// </summary>
        protected List<DeliveryAppsCategory> ParseMenuFromPartner(List<RalsaZo.Models.Partners.DeliveryApps.IFood.Category> categories)
        {
            if (categories == null)
                return null;

            RemoveCategoryWithoutItems(categories);

            var menu = new List<DeliveryAppsCategory>();

            foreach (var category in categories)
            {
                var mkCategory = ParseCategoryFromPartner(category);

                foreach (var item in category.items)
                {
                    var mkItem = ParseItemFromPartner(item);

                    foreach (var @group in item.optionGroups)
                    {
                        var mkGroup = ParseGroupFromPartner(@group);

                        foreach (var option in @group.options)
                        {
                            var mkOption = ParseOptionFromPartner(option);

                            // No ifood as imagens vem pra cada OPÇÃO de adicional e não pra categoria
                            if (!string.IsNullOrEmpty(option.imagePath))
                            {
                                string baseImageURL = null;
                                // When the item has an image path, the base is the option's own
                                // image path with its last two segments removed. Otherwise, or
                                // when that leaves nothing, the fixed default base is used. For
                                // example, option path "x/y.png" splits into two parts, takes
                                // none, and so falls back to the default. The option path is then
                                // appended to the base.
                                if (!string.IsNullOrEmpty(item.imagePath))
                                {
                                    var returnItemImage = option.imagePath.Split('/');
                                    baseImageURL = string.Join("/", returnItemImage.Take(returnItemImage.Length - 2));
                                }

                                if (string.IsNullOrEmpty(baseImageURL))
                                {
                                    baseImageURL = "https://static-images.ifood.com.br/pratos"; // default
                                }

                                mkOption.ImageURL = $"{baseImageURL}/{option.imagePath}";
                            }
                            else
                            {
                                mkOption.ImageURL = null; // default
                            }

                            mkGroup.Options.Add(mkOption);
                        }

                        mkItem.Groups.Add(mkGroup);
                    }

                    mkCategory.Items.Add(mkItem);
                }

                menu.Add(mkCategory);
            }

            return menu;
        }
        private void RemoveCategoryWithoutItems(List<IFoodCategory> categories)
        {
            // Null and empty item lists are treated alike.
            categories.RemoveAll(x => x.items == null || !x.items.Any());
        }
        private DeliveryAppsCategory ParseCategoryFromPartner(IFoodCategory category)
        {
            var mkCategory = new DeliveryAppsCategory();
            mkCategory.Name = category.name;
            mkCategory.Description = category.description;
            // Active when the status is empty or equals AVAILABLE in any letter case. Any other
            // status gives an inactive category, and its partner data is inactive too.
            mkCategory.IsActive = string.IsNullOrEmpty(category.status) || category.status.Equals("AVAILABLE", StringComparison.CurrentCultureIgnoreCase);
            mkCategory.Sequence = category.index;

            mkCategory.PartnersData = new List<DeliveryAppsCategoryPartnerData>();
            var categoryPartnerData = new DeliveryAppsCategoryPartnerData();
            categoryPartnerData.Partner = _account.Partner;
            // CategoryInsert later sends these values back as id and externalCode, so a restore
            // posts the category with its previous id and external code.
            categoryPartnerData.PartnerCategoryID = category.id;
            categoryPartnerData.ExternalCode = category.externalCode;
            categoryPartnerData.IsActive = mkCategory.IsActive;

            mkCategory.PartnersData.Add(categoryPartnerData);

            // Starts empty; ParseMenuFromPartner adds the items.
            mkCategory.Items = new List<DeliveryAppsItem>();

            return mkCategory;
        }
        private DeliveryAppsItem ParseItemFromPartner(IFoodItem item)
        {
            var mkItem = new DeliveryAppsItem();
            mkItem.Name = item.name;
            mkItem.Description = item.description;
            mkItem.IsActive = string.IsNullOrEmpty(item.status) || item.status.Equals("AVAILABLE", StringComparison.CurrentCultureIgnoreCase);
            mkItem.ImageURL = item.imagePath;
            // OriginalValue falls back to the current price when no original price is given, and
            // SaleValue is 0 when there is no current price. For example, value 20 with no
            // original gives 20 and 20. Value 15 with original 20 gives 20 and 15, which
            // GetRequestPrice later sends as promotional.
            mkItem.OriginalValue = item.price.originalValue.HasValue ? item.price.originalValue.Value : item.price.value.Value;
            mkItem.SaleValue = item.price.value.HasValue ? item.price.value.Value : 0;
            // True only with two or more option groups; one group or none gives false.
            mkItem.IsMultiple = item.optionGroups != null && item.optionGroups.Count > 1;

            mkItem.PartnersData = new List<DeliveryAppsItemPartnerData>();
            var itemPartnerData = new DeliveryAppsItemPartnerData();
            itemPartnerData.Partner = _account.Partner;
            itemPartnerData.PartnerItemID = item.id;
            itemPartnerData.ExternalCode = item.externalCode;
            itemPartnerData.IsActive = mkItem.IsActive;

            mkItem.PartnersData.Add(itemPartnerData);

            mkItem.Groups = new List<DeliveryAppsItemOptionGroup>();

            return mkItem;
        }
        private DeliveryAppsItemOptionGroup ParseGroupFromPartner(RalsaZo.Models.Partners.DeliveryApps.IFood.OptionGroup group)
        {
            var mkGroup = new DeliveryAppsItemOptionGroup();
            mkGroup.Name = group.name;
            mkGroup.MinimumQuantity = group.min;
            mkGroup.MaximumQuantity = group.max;
            mkGroup.Sequence = group.index;
            mkGroup.IsActive = string.IsNullOrEmpty(group.status) || group.status.Equals("AVAILABLE", StringComparison.CurrentCultureIgnoreCase);
            // A group is required exactly when its minimum is above zero. Min and max are copied
            // as given, so a 0/0 group stays 0/0 until GroupSyncToPartner raises its maximum.
            mkGroup.IsRequired = group.min > 0;

            mkGroup.PartnersData = new List<DeliveryAppsItemOptionGroupPartnerData>();
            var groupPartnerData = new DeliveryAppsItemOptionGroupPartnerData();
            groupPartnerData.Partner = _account.Partner;
            groupPartnerData.PartnerItemOptionGroupID = group.id;
            groupPartnerData.ExternalCode = group.externalCode;
            groupPartnerData.IsActive = mkGroup.IsActive;

            mkGroup.PartnersData.Add(groupPartnerData);

            mkGroup.Options = new List<DeliveryAppsItemOption>();

            return mkGroup;
        }
        private DeliveryAppsItemOption ParseOptionFromPartner(RalsaZo.Models.Partners.DeliveryApps.IFood.Option option)
        {
            var mkOption = new DeliveryAppsItemOption();
            mkOption.Name = option.name;
            mkOption.IsActive = string.IsNullOrEmpty(option.status) || option.status.Equals("AVAILABLE", StringComparison.CurrentCultureIgnoreCase); ;
            mkOption.ImageURL = option.imagePath;
            // Same price fallback as for items: the original price defaults to the current one,
            // and the sale price defaults to 0.
            mkOption.OriginalValue = option.price.originalValue.HasValue ? option.price.originalValue.Value : option.price.value.Value;
            mkOption.SaleValue = option.price.value.HasValue ? option.price.value.Value : 0;

            mkOption.PartnersData = new List<DeliveryAppsItemOptionPartnerData>();
            var optionPartnerData = new DeliveryAppsItemOptionPartnerData();
            optionPartnerData.Partner = _account.Partner;
            optionPartnerData.PartnerItemOptionID = option.id;
            optionPartnerData.ExternalCode = option.externalCode;
            optionPartnerData.IsActive = mkOption.IsActive;

            mkOption.PartnersData.Add(optionPartnerData);

            return mkOption;
        }

        #region Interface Estrutura

        private string GetCatalogId()
        {
            // Picks the first catalog whose context list has an entry equal to DEFAULT, ignoring
            // case. Null catalogs, null contexts and empty entries are skipped. Returns null when
            // nothing matches, and Auth turns that into an error.
            var catalogId = GetResponseAPI<List<IFood.Catalog>, string>($"catalog/v1.0/merchants/{_account.MerchantId}/catalogs", Method.Get, null,
                DeliveryAppsIntegrationBusiness.ERROR_MENU_GET).FirstOrDefault(x => x != null && x.context != null && x.context.Any(y => !string.IsNullOrEmpty(y) && y.Equals("DEFAULT", StringComparison.CurrentCultureIgnoreCase)))?.catalogId;

            return catalogId;
        }

        #endregion

        #region Category

        /// <summary>
        /// Posts each active category. Inactive ones are skipped entirely, and the later item,
        /// group and option steps check category.IsActive too, so nothing under an inactive
        /// category is posted.
        /// </summary>
        public void CategorySyncToPartner(List<DeliveryAppsCategory> menu)
        {
            if (!_account.IsActive)
                return;

            menu.ForEach(category =>
            {
                if (category.IsActive)
                {
                    // Outside production, an active category whose name contains the lower-case
                    // text teste (matched with case) throws. That sends SyncMenuToPartner into its
                    // restore path.
                    if(!isProduction && category.Name.Contains("teste")){
                        throw new Exception("Categoria teste - forçar exceção!");
                    }

                    CategorySave(category, new List<Category>());
                }
            });
        }

        /// <summary>
        /// Makes this partner's local categories match the given partner list. It deletes local
        /// categories that are not linked to this partner, or whose linked partner id no longer
        /// exists, then updates or creates one local category per partner category.
        /// </summary>
        public void CategorySyncFromPartner(List<RalsaZo.Models.Partners.DeliveryApps.IFood.Category> iFoodCategories)
        {
            if (!_account.IsActive)
            {
                return;
            }

            var business = new DeliveryAppsBusiness(installAttributes, logger);
            var menu = business.MenuGet();

            var categoriesToDelete = new List<DeliveryAppsCategory>();
            // Marked for deletion: categories with no partner data, with none for this partner, or
            // with an entry for this partner whose partner category id is empty.
            categoriesToDelete = menu.Where(x =>
                x.PartnersData == null || !x.PartnersData.Any(y => y.Partner == _account.Partner) ||
                x.PartnersData.Any(y => y.Partner == _account.Partner && string.IsNullOrEmpty(y.PartnerCategoryID))).ToList();

            menu.Where(x =>
                    x.PartnersData != null && x.PartnersData.Any(y => y.Partner == _account.Partner && !string.IsNullOrEmpty(y.PartnerCategoryID)))
                .ToList().ForEach(category =>
                {
                    // Linked categories are also deleted when their partner id is missing from
                    // iFoodCategories. Only the id is compared.
                    if (!iFoodCategories.Any(x => x.id == category.PartnersData.First(y => y.Partner == _account.Partner && !string.IsNullOrEmpty(y.PartnerCategoryID)).PartnerCategoryID))
                    {
                        categoriesToDelete.Add(category);
                    }
                });

            categoriesToDelete.ForEach(category =>
            {
                // Each category is first removed from the in-memory menu, so the update loop below
                // cannot match it, and then deleted through DeliveryAppsBusiness.
                menu.Remove(category);

                business.CategoryDelete(category.DeliveryAppsCategoryID, _account.Partner);
            });

            iFoodCategories.ForEach(iFoodCategory =>
            {
                var category = menu.FirstOrDefault(c => c.PartnersData != null && c.PartnersData.Any(p => p.Partner == _account.Partner && p.PartnerCategoryID == iFoodCategory.id));
                if (category == null)
                {
                    category = new DeliveryAppsCategory { Items = new List<DeliveryAppsItem>() };
                }

                category.Name = iFoodCategory.name;
                category.Description = iFoodCategory.description;
                // Here the status must equal AVAILABLE exactly, letter case included, unlike the
                // parsers, which ignore case and treat an empty status as active.
                category.IsActive = iFoodCategory.status == "AVAILABLE";
                category.Sequence = iFoodCategory.index;

                // The first save gives a new category its DeliveryAppsCategoryID, which the
                // partner data entry added below carries. The second save stores that entry.
                category = business.CategorySave(category, (int)_account.Partner);


                if (category.PartnersData == null)
                {
                    category.PartnersData = new List<DeliveryAppsCategoryPartnerData>();
                }

                // An existing entry with the same partner id is replaced, so repeated runs keep
                // one entry per partner id. The new entry is always active, and its external code
                // is trimmed, or empty when missing.
                var categoryPartnerData = category.PartnersData.FirstOrDefault(p => p.Partner == _account.Partner && p.PartnerCategoryID == iFoodCategory.id);
                if (categoryPartnerData != null)
                {
                    category.PartnersData.Remove(categoryPartnerData);
                }

                var externalCode = string.IsNullOrEmpty(iFoodCategory.externalCode) ? string.Empty : iFoodCategory.externalCode.Trim();

                category.PartnersData.Add(new DeliveryAppsCategoryPartnerData { Partner = _account.Partner, DeliveryAppsCategoryID = category.DeliveryAppsCategoryID, IsActive = true, PartnerCategoryID = iFoodCategory.id, ExternalCode = externalCode });

                category = business.CategorySave(category, (int)_account.Partner);
            });
        }

        private void CategorySave(DeliveryAppsCategory category, List<Category> categoryList)
        {
            if (!_account.IsActive)
                return;

            if (category.PartnersData == null)
                return;

            // Sends the category only when it has partner data for this account's partner.
            var partnersData = category.PartnersData.FirstOrDefault(x => x.Partner == _account.Partner);

            if (partnersData != null)
            {
                CategoryInsert(category, partnersData);
            }
        }

        private void CategoryInsert(DeliveryAppsCategory category, DeliveryAppsCategoryPartnerData partnerData)
        {
            // A category without an external code is not posted. The item step still posts its
            // products against its partner category id.
            if (string.IsNullOrEmpty(partnerData.ExternalCode))
            {
                return;
            }

            try
            {
                // id carries the partner category id from the local partner data. status follows
                // category.IsActive, although only active categories reach this point from
                // CategorySyncToPartner.
                var categoryInsertRequest = new IFood.CategoryInsertRequest
                {
                    id = partnerData.PartnerCategoryID,
                    name = category.Name,
                    externalCode = partnerData.ExternalCode,
                    status = category.IsActive ? "AVAILABLE" : "UNAVAILABLE",
                    index = category.Sequence,
                    template = "DEFAULT"
                };


                GetResponseAPI<bool, Models.Partners.DeliveryApps.IFood.CategoryInsertRequest>($"catalog/v1.0/merchants/{_account.MerchantId}/catalogs/{_account.CatalogId}/categories",
                    Method.Post, categoryInsertRequest, DeliveryAppsIntegrationBusiness.ERROR_MENU_POST);
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown as a plain Exception whose message wraps the
                // original in square brackets, for example "Erro ao criar categoria - [timeout]".
                // The original exception object is not attached.
                var fullError = $"Erro ao criar categoria - [{ex.Message}]";

                logger.WriteError(ex, fullError, _logMessage, MethodBase.GetCurrentMethod());

                throw new Exception(fullError);
            }
        }

        private void CategoryDelete(IFoodCategory category)
        {
            try
            {
                // Deletes by the partner's own category id inside the account's catalog. Errors
                // are wrapped the same way as in CategoryInsert.
                GetResponseAPI<bool, string>($"catalog/v1.0/merchants/{_account.MerchantId}/catalogs/{_account.CatalogId}/categories/{category.id}",
                    Method.Delete, null, DeliveryAppsIntegrationBusiness.ERROR_MENU_POST);
            }
            catch (Exception ex)
            {
                var fullError = $"Erro ao deletar categoria - [{ex.Message}]";

                logger.WriteError(ex, fullError, _logMessage, MethodBase.GetCurrentMethod());

                throw new Exception(fullError);
            }
        }
        private List<IFoodCategory> CategoryList()
        {
            try
            {
                // Reads every category of the account's catalog, including the items the parsers
                // walk. Callers treat a null or empty result as nothing to back up or delete.
                var result = GetResponseAPI<List<IFoodCategory>, string>($"catalog/v1.0/merchants/{_account.MerchantId}/catalogs/{_account.CatalogId}/categories",
                    Method.Get, null, DeliveryAppsIntegrationBusiness.ERROR_MENU_GET);

                return result;
            }
            catch (Exception ex)
            {
                var fullError = $"Erro ao listar categorias - [{ex.Message}]";

                logger.WriteError(ex, fullError, _logMessage, MethodBase.GetCurrentMethod());

                throw new Exception(fullError);
            }
        }

        #endregion

        #region Item

        /// <summary>
        /// For each active item of each active, linked category that has at least one item, posts
        /// the item as a product placed in its category. It then posts every option of the item's
        /// groups as a product of its own, through OptionSave with false. Options are posted here
        /// whether active or not; only OptionSyncToPartner filters them.
        /// </summary>
        public void ItemSyncToPartner(List<DeliveryAppsCategory> menu)
        {
            if (!_account.IsActive)
                return;

            menu.ForEach(category =>
            {
                if (category.IsActive)
                {
                    var categoryPartnerData = category.PartnersData?.FirstOrDefault(p => p.Partner == _account.Partner);

                    if (categoryPartnerData != null && category.Items != null && category.Items.Count >= 1)
                    {
                        category.Items.ForEach(item =>
                        {
                            if (item.IsActive)
                            {
                                ItemSave(item, categoryPartnerData);

                                if (item.Groups != null && item.Groups.Any())
                                {
                                    item.Groups.ForEach(group =>
                                    {
                                        if (group.Options != null && group.Options.Any())
                                        {
                                            group.Options.ForEach(option =>
                                            {
                                                // The group partner data is passed along, but
                                                // OptionSave reads it only when its last argument is
                                                // true.
                                                OptionSave(option, group.GetPartnerData(_account.Partner), item.GetPartnerData(_account.Partner), false);
                                            });
                                        }
                                    });
                                }
                            }
                        });
                    }
                }
            });
        }

        private void ItemSave(DeliveryAppsItem item, DeliveryAppsCategoryPartnerData categoryPartnerData)
        {
            if (!_account.IsActive)
                return;

            if (item.PartnersData == null)
                return;

            // Requires partner data for this partner. ProductInsert is called with isInsertItem
            // true, so the product is also placed in the category.
            var partnersData = item.PartnersData.FirstOrDefault(x => x.Partner == _account.Partner);

            if (partnersData != null)
            {
                ProductInsert(item, partnersData, categoryPartnerData, true);
            }
        }

        private void ProductInsert(DeliveryAppsItem item, DeliveryAppsItemPartnerData partner, DeliveryAppsCategoryPartnerData categoryPartnerData, bool isInsertItem)
        {
            // Posts a product under the merchant and, when isInsertItem is true, places it in the
            // category through ItemInsert. Option products pass a null category with false, so the
            // null category is never read. A missing partner entry or external code posts nothing.
            if (partner is null || string.IsNullOrEmpty(partner.ExternalCode))
            {
                return;
            }

            try
            {
                // An empty description is sent as null, and the image is converted by
                // ConvertImageURLToBase64 before the request is sent.
                var productRequest = new ProductRequest
                {
                    id = partner.PartnerItemID,
                    name = item.Name,
                    description = string.IsNullOrEmpty(item.Description) ? null : item.Description,
                    externalCode = partner.ExternalCode,
                    image = ConvertImageURLToBase64(item.ImageURL, false),
                    serving = "NOT_APPLICABLE",
                    dietaryRestrictions = new List<string>(),
                    ean = ""
                };

                // A blocking one-second wait comes before every product post. Pushing 40 items and
                // 60 option products therefore spends at least 100 seconds waiting.
                Task.Delay(1000).Wait();
                GetResponseAPI<bool, Models.Partners.DeliveryApps.IFood.ProductRequest>($"catalog/v1.0/merchants/{_account.MerchantId}/products", Method.Post, productRequest,
                    DeliveryAppsIntegrationBusiness.ERROR_MENU_POST);

                if (isInsertItem)
                    ItemInsert(item, partner, categoryPartnerData);
            }
            catch (Exception ex)
            {
                var fullError = $"Erro ao criar produto - [{ex.Message}]";

                logger.WriteError(ex, _logMessage, fullError, MethodBase.GetCurrentMethod());

                throw new Exception(fullError);
            }
        }

        private void ItemInsert(DeliveryAppsItem item, DeliveryAppsItemPartnerData partner, DeliveryAppsCategoryPartnerData categoryPartnerData)
        {
            // Places a product in a category with its status, the price from GetRequestPrice and
            // index 0 for every item, so the local item order is not sent.
            var request = new Models.Partners.DeliveryApps.IFood.ItemRequest
            {
                status = item.IsActive ? "AVAILABLE" : "UNAVAILABLE",
                price = this.GetRequestPrice(item),
                externalCode = partner.ExternalCode,
                index = 0,
                shifts = new List<Shifts>(),
            };

            GetResponseAPI<bool, Models.Partners.DeliveryApps.IFood.ItemRequest>($"catalog/v1.0/merchants/{_account.MerchantId}/categories/{categoryPartnerData.PartnerCategoryID}/products/{partner.PartnerItemID}", Method.Post, request,
                DeliveryAppsIntegrationBusiness.ERROR_MENU_POST);
        }

        #endregion

        #region Group

        /// <summary>
        /// Walks the active items of active, linked categories and creates each item's option
        /// groups. Items with no partner data for this partner, or without groups, are skipped.
        /// </summary>
        public void GroupSyncToPartner(List<DeliveryAppsCategory> menu)
        {
            if (!_account.IsActive)
                return;

            menu.ForEach(category =>
            {
                if (category.IsActive)
                {
                    var categoryPartnerData = category.PartnersData?.FirstOrDefault(p => p.Partner == _account.Partner);

                    if (categoryPartnerData != null && category.Items != null && category.Items.Count >= 1)
                    {
                        category.Items.ForEach(item =>
                        {
                            if (item.IsActive)
                            {
                                var itemPartnerData = item.PartnersData?.FirstOrDefault(p => p.Partner == _account.Partner);

                                if (itemPartnerData != null && item.Groups != null && item.Groups.Count >= 1)
                                {
                                    item.Groups.ForEach(@group =>
                                    {
                                        // No Ifood o minimo e máximo devem ser maiores que 0
                                        if( @group.MinimumQuantity == 0 && @group.MaximumQuantity == 0 ) {
                                            // The change is made on the local group object, so
                                            // GroupItemLink later sends max 10 with min 0. A 0/0
                                            // group thus becomes optional with up to ten choices.
                                            @group.MaximumQuantity = 10;
                                        }

                                        GroupSave(@group, itemPartnerData, new List<OptionGroup>());
                                    });
                                }
                            }
                        });
                    }
                }
            });
        }

        private void GroupSave(DeliveryAppsItemOptionGroup group, DeliveryAppsItemPartnerData itemPartnerData, List<OptionGroup> groups)
        {
            if (!_account.IsActive)
                return;

            // Groups without options are not created and are not linked to the product.
            if (group.Options == null || group.Options.Count == 0)
            {
                return;
            }

            var partnersData = group.PartnersData.FirstOrDefault(x => x.Partner == _account.Partner);

            if (partnersData != null)
            {
                // The partner data gets the same 0/0 to max 10 rule as the group.
                // OptionSyncToPartner reads min and max from this same partner data object, so the
                // raised maximum is what the options are sent with.
                if (partnersData.MinimumQuantity == 0 && partnersData.MaximumQuantity == 0)
                {
                    partnersData.MaximumQuantity = 10;
                }

                GroupInsert(group, partnersData.ExternalCode, itemPartnerData.ExternalCode, partnersData, itemPartnerData);
            }
        }

        private void GroupInsert(DeliveryAppsItemOptionGroup group, string groupExternalCode,
            string itemExternalCode, DeliveryAppsItemOptionGroupPartnerData partnerData, DeliveryAppsItemPartnerData itemPartnerData)
        {
            // A group without an external code is neither created nor linked.
            if (string.IsNullOrEmpty(groupExternalCode))
            {
                return;
            }

            try
            {
                // Creates the option group with only the partner group id and its name. Quantities
                // and order are sent afterwards by GroupItemLink.
                var request = new Models.Partners.DeliveryApps.IFood.OptionGroupInsertRequest
                {
                    id = partnerData.PartnerItemOptionGroupID,
                    name = group.Name,
                };

                GetResponseAPI<bool, Models.Partners.DeliveryApps.IFood.OptionGroupInsertRequest>($"catalog/v1.0/merchants/{_account.MerchantId}/optionGroups", Method.Post, request,
                    DeliveryAppsIntegrationBusiness.ERROR_MENU_POST);

                GroupItemLink(group, groupExternalCode, itemExternalCode, partnerData, itemPartnerData);
            }
            catch (Exception ex)
            {
                var fullError = $"Erro ao criar grupo - [{ex.Message}]";

                logger.WriteError(ex, _logMessage, fullError, MethodBase.GetCurrentMethod());

                throw new Exception(fullError);
            }
        }

        private void GroupItemLink(DeliveryAppsItemOptionGroup group, string groupExternalCode,
            string itemExternalCode, DeliveryAppsItemOptionGroupPartnerData partnerData, DeliveryAppsItemPartnerData itemPartnerData)
        {
            // Links the group to the item's product, using min, max and index from the local group
            // rather than from its partner data. Nothing is sent when either external code is
            // empty. For example, a group parsed as 1/3 with Sequence 2 is linked with min 1, max
            // 3 and index 2.
            if (string.IsNullOrEmpty(groupExternalCode) || string.IsNullOrEmpty(itemExternalCode))
            {
                return;
            }

            try
            {
                var request = new OptionGroupItemLinkRequest()
                {
                    max = group.MaximumQuantity,
                    min = group.MinimumQuantity,
                    index = group.Sequence
                };

                GetResponseAPI<bool, Models.Partners.DeliveryApps.IFood.OptionGroupItemLinkRequest>($"catalog/v1.0/merchants/{_account.MerchantId}/optionGroups/{partnerData.PartnerItemOptionGroupID}/products/{itemPartnerData.PartnerItemID}",
                    Method.Post, request, DeliveryAppsIntegrationBusiness.ERROR_MENU_POST);
            }
            catch (Exception ex)
            {
                var fullError = $"Erro ao linkar grupo/opçcao - [{ex.Message}]";

                logger.WriteError(ex, _logMessage, fullError, MethodBase.GetCurrentMethod());

                throw new Exception(fullError);
            }
        }

        #endregion

        #region Option

        /// <summary>
        /// Last step of a push: attaches each active option to its group on its item, for linked
        /// groups that have at least one option. Inactive options received a product in
        /// ItemSyncToPartner but are not attached here.
        /// </summary>
        public void OptionSyncToPartner(List<DeliveryAppsCategory> menu)
        {
            if (!_account.IsActive)
                return;

            menu.ForEach(category =>
            {
                if (category.IsActive)
                {
                    var categoryPartnerData = category.PartnersData?.FirstOrDefault(p => p.Partner == _account.Partner);

                    if (categoryPartnerData != null && category.Items != null && category.Items.Count >= 1)
                    {
                        category.Items.ForEach(item =>
                        {
                            if (item.IsActive)
                            {
                                var itemPartnerData = item.PartnersData?.FirstOrDefault(p => p.Partner == _account.Partner);

                                if (itemPartnerData != null && item.Groups != null && item.Groups.Count >= 1)
                                {
                                    item.Groups.ForEach(group =>
                                    {
                                        var groupPartnerData = group?.PartnersData?.FirstOrDefault(p => p.Partner == _account.Partner);

                                        if (groupPartnerData != null && group.Options != null && group.Options.Count >= 1)
                                        {
                                            group.Options.ForEach(option =>
                                            {
                                                if (option.IsActive)
                                                {
                                                    OptionSave(option, groupPartnerData, itemPartnerData, true);
                                                }
                                            });
                                        }
                                    });
                                }
                            }
                        });
                    }
                }
            });
        }

        public void OptionSave(DeliveryAppsItemOption option, DeliveryAppsItemOptionGroupPartnerData groupPartnerData, DeliveryAppsItemPartnerData itemPartnerData, bool isInsertOptionIFood)
        {
            // Two modes. With isInsertOptionIFood true, the option is attached to its group
            // through OptionInsert. With false, it is posted as a standalone product built from
            // its name, description and image, using the option's partner id and external code.
            // Nothing happens without partner data for this partner.
            if (!_account.IsActive)
                return;

            if (option.PartnersData == null)
                return;

            var partnersData = option.PartnersData.FirstOrDefault(x => x.Partner == _account.Partner);

            if (partnersData == null)
                return;

            if (isInsertOptionIFood)
            {
                OptionInsert(option, partnersData, groupPartnerData);
            }
            else
            {
                // Only the fields ProductInsert reads are filled; the product request has no
                // price.
                var deliveryAppsItem = new DeliveryAppsItem { Name = option.Name, Description = option.Description, ImageURL = option.ImageURL };
                var partnerData = new DeliveryAppsItemPartnerData { PartnerItemID = partnersData.PartnerItemOptionID, ExternalCode = partnersData.ExternalCode };

                this.ProductInsert(deliveryAppsItem, partnerData, null, false);
            }
        }

        private void OptionInsert(DeliveryAppsItemOption option, DeliveryAppsItemOptionPartnerData partner, DeliveryAppsItemOptionGroupPartnerData groupPartnerData)
        {
            // Posts the option under the group and the option's product id. Status follows the
            // option partner data's IsActive, not option.IsActive. Min and max come from the
            // group's partner data, for example 0 and 10 after GroupSave raised a 0/0 group.
            if (string.IsNullOrEmpty(partner.ExternalCode))
            {
                return;
            }

            try
            {
                var request = new RalsaZo.Models.Partners.DeliveryApps.IFood.ItemRequest
                {
                    name = option.Name,
                    description = option.Description,
                    externalCode = partner.ExternalCode,
                    status = partner.IsActive ? "AVAILABLE" : "UNAVAILABLE",
                    price = this.GetRequestPrice(option),
                    index = 0,
                    min = groupPartnerData.MinimumQuantity,
                    max = groupPartnerData.MaximumQuantity,
                };

                GetResponseAPI<bool, Models.Partners.DeliveryApps.IFood.ItemRequest>($"catalog/v1.0/merchants/{_account.MerchantId}/optionGroups/{groupPartnerData.PartnerItemOptionGroupID}/products/{partner.PartnerItemOptionID}/option", Method.Post, request,
                    DeliveryAppsIntegrationBusiness.ERROR_MENU_POST);
            }
            catch (Exception ex)
            {
                var fullError = $"Erro ao criar opção - [{ex.Message}]";

                logger.WriteError(ex, _logMessage, fullError, MethodBase.GetCurrentMethod());

                throw new Exception(fullError);
            }
        }

        #endregion

        #region Order

        public override List<DeliveryAppsOrderEvent> OrderEventList()
        {
            // Polls the partner for order events of the listed type codes and maps each one to a
            // DeliveryAppsOrderEvent with a local status. Returns null rather than an empty list
            // when the poll yields nothing, so callers have to check for null.
            this.Auth();

            // Busca pelos pedidos na API
            var response = this.GetResponseAPI<List<OrderSummary>, string>("order/v1.0/events:polling?types=PLC,CAN,CARF,CCR,ADR,GTO,AAO,CLT,AAD,RDA,RDS,RDF,RTS,RDR,CFM,RTP,DSP,CON",
                Method.Get, null, DeliveryAppsIntegrationBusiness.ERROR_ORDER_NEW);

            // Caso encontre
            if(response != null && response.Count > 0) {
                // An unknown TimeZoneName makes FindSystemTimeZoneById throw, so no events are
                // returned in that case.
                TimeZoneInfo systemZone = TimeZoneInfo.FindSystemTimeZoneById(installAttributes.TimeZoneName);
                List<DeliveryAppsOrderEvent> deliveryAppsOrderEvents = new List<DeliveryAppsOrderEvent>();

                // Percorre os eventos retornados
                foreach (OrderSummary order in response)
                {
                    // Define o status do evento para o padrão da DeliveryApps 
                    var currentStatus = DeliveryAppsOrderStatusEnum.NEW.From(this._account.Partner, order.fullCode);

                    // Created adds only the whole-hour part of the zone's base offset, with no
                    // daylight-saving adjustment. With a -3 hour zone, an event at 15:00 becomes
                    // 12:00.
                    var deliveryAppsOrderEvent = new DeliveryAppsOrderEvent
                    {
                        Id = order.id,
                        OrderId = order.OrderId,
                        Status = currentStatus,
                        Created = order.createdAt.AddHours(systemZone.BaseUtcOffset.Hours)
                    };

                    deliveryAppsOrderEvents.Add(deliveryAppsOrderEvent);
                }

                return deliveryAppsOrderEvents;
            }

            return null;
        }

        /// <summary>
        /// Pega pedido por evento
        /// </summary>
        /// <param name="orderEvent">Evento recebido</param>
        /// <returns>Pedido DeliveryApps</returns>
        public override DeliveryAppsOrder GetDeliveryAppsOrder(DeliveryAppsOrderEvent orderEvent)
        {
            //Pega detalhes do pedido na API
            IFood.Order @order = OrderGet<IFood.Order>(orderEvent.OrderId);

            // Tratamento de Fuso Horario
            TimeZoneInfo systemZone = TimeZoneInfo.FindSystemTimeZoneById(installAttributes.TimeZoneName);

            #region Mapeamento de Dados de Pedido

            // Status is always NEW here, and times get the same whole-hour shift as in
            // OrderEventList. DeliveryWay is chosen from orderType and deliveredBy joined by an
            // underscore; with no delivery block the key ends in that underscore. IsScheduled is
            // true only when orderTiming is present and differs from IMMEDIATE, because a null
            // orderTiming compares as null == false, which is false. Missing address parts stay
            // null, except state and city, which become empty strings.
            var deliveryOrder = new DeliveryAppsOrder
            {
                EventExternalCode = @order.id,
                PartnerID = this._account.Partner,
                Status = DeliveryAppsOrderStatusEnum.NEW, // Pedido é livre de cancelamentos nas primeiras integrações
                OrderExternalCode = @order.id,
                CreatedAt = @order.createdAt.AddHours(systemZone.BaseUtcOffset.Hours),
                SubTotal = @order.total.subTotal,
                TotalOrder = @order.total.orderAmount,
                DeliveryFee = @order.total.deliveryFee,
                AdditionalFees = @order.total.additionalFees,
                DeliveryWay = DeliveryAppsDeliveryEnum.PICK_UP_OR_DEFAULT.From(this._account.Partner, $"{ @order.orderType }_{@order.delivery?.deliveredBy}"),
                IsScheduled = (@order.orderTiming?.Equals("IMMEDIATE", StringComparison.CurrentCultureIgnoreCase) == false),
                ScheduledDateTime = @order.schedule?.deliveryDateTimeStart.AddHours(systemZone.BaseUtcOffset.Hours),
                PositionReference = @order.indoor?.table ?? string.Empty,
                Customer = new DeliveryAppsOrderCustomer
                {
                    CustomerId = @order.customer.id,
                    Name = @order.customer.name,
                    TaxPayerIdentificationNumber = @order.customer.documentNumber,
                    Phone = @order.customer.phone.number
                },
                DeliveryAddress = new DeliveryAppsOrderAddress
                {
                    FormattedAddress = @order.delivery?.deliveryAddress?.formattedAddress,
                    Country = @order.delivery?.deliveryAddress?.country,
                    State = @order.delivery?.deliveryAddress?.state ?? "",
                    City = @order.delivery?.deliveryAddress?.city ?? "",
                    Neighborhood = @order.delivery?.deliveryAddress?.neighborhood,
                    StreetName = @order.delivery?.deliveryAddress?.streetName,
                    StreetNumber = @order.delivery?.deliveryAddress?.streetNumber,
                    Complement = @order.delivery?.deliveryAddress?.complement,
                    Reference = @order.delivery?.deliveryAddress?.reference,
                    PostalCode = @order.delivery?.deliveryAddress?.postalCode,
                    Coordinates = new DeliveryAddressCoordinates
                    {
                        Latitude = @order.delivery?.deliveryAddress?.coordinates?.latitude,
                        Longitude = @order.delivery?.deliveryAddress?.coordinates?.longitude
                    }
                }
            };

            // Items, payments and benefits are applied in this order. Benefits come last because
            // they add payments and lower the DeliveryFee set above.
            this.AddDeliveryAppsOrderItems(deliveryOrder, @order.items);

            this.AddDeliveryAppsOrderPayments(deliveryOrder, @order.payments);

            this.ApplyDeliveryAppsOrderBenefits(deliveryOrder, @order.benefits);

            #endregion

            return deliveryOrder;
        }

        /// <summary>
        /// Adiciona as informações dos itens do pedido
        /// </summary>
        /// <param name="deliveryAppsOrder">Pedido DeliveryApp</param>
        /// <param name="items">Itens do pedido</param>
        private void AddDeliveryAppsOrderItems(DeliveryAppsOrder deliveryAppsOrder, List<OrderItem> items)
        {
            var business = new DeliveryAppsBusiness(installAttributes, logger);
            var menu = business.MenuGetFromCache();

            foreach (var orderItem in items)
            {
                var deliveryOrderItem = new DeliveryAppsOrderItem();

                deliveryOrderItem.OrderItemId = orderItem.id;
                deliveryOrderItem.OrderItemName = orderItem.name;
                deliveryOrderItem.OrderItemPrice = orderItem.unitPrice;
                // The total is unit price times quantity, so 12.50 × 2 gives 25.00. Sub-items keep
                // the partner's own total, while their unit price adds the addition amount:
                // unitPrice 3 plus addition 1 gives 4.
                deliveryOrderItem.OrderItemTotalPrice = orderItem.unitPrice * orderItem.quantity;
                deliveryOrderItem.OrderItemQuantity = orderItem.quantity;
                deliveryOrderItem.OrderItemObservations = orderItem.observations;
                deliveryOrderItem.OrderItemExternalCodePartner = orderItem.externalCode;

                if (orderItem.options != null && orderItem.options.Count > 0)
                {
                    orderItem.options.ForEach(subitem =>
                    {
                        var deliveryOrderSubItem = new DeliveryAppsOrderSubItem();
                        deliveryOrderSubItem.OrderSubItemId = subitem.id;
                        deliveryOrderSubItem.OrderSubItemName = subitem.name;
                        deliveryOrderSubItem.OrderSubItemQuantity = subitem.quantity;
                        deliveryOrderSubItem.OrderSubItemPrice = subitem.unitPrice + subitem.addition;
                        deliveryOrderSubItem.OrderSubItemTotalPrice = subitem.price;
                        deliveryOrderSubItem.OrderSubItemExternalCodePartner = subitem.externalCode;

                        deliveryOrderItem.OrderItemSubItems.Add(deliveryOrderSubItem);
                    });
                }

                deliveryAppsOrder.Items.Add(deliveryOrderItem);
            }
        }

        /// <summary>
        /// Adiciona as informações de pagamentos do pedido
        /// </summary>
        /// <param name="deliveryAppsOrder">Pedido DeliveryApp</param>
        /// <param name="payments">Informaçoes de pagamento do pedido</param>
        private void AddDeliveryAppsOrderPayments(DeliveryAppsOrder deliveryAppsOrder, Payment payments)
        {
            // Loaded lazily, at most once per order, and only when some payment is not prepaid.
            List<Models.Partners.DeliveryApps.DeliveryAppsPaymentType> deliveryAppsPaymentTypes = null;

            foreach (var payment in payments.methods)
            {
                var paymentOrder = new DeliveryAppsOrderPayment();

                paymentOrder.Name = payment.method;
                // Values arrive as text and are parsed with the invariant culture, so "25.90"
                // reads as 25.90 whatever the server culture is. A missing or empty changeFor
                // becomes 0.
                paymentOrder.Value = decimal.Parse(payment.value, CultureInfo.InvariantCulture);
                paymentOrder.ChangeFor = !string.IsNullOrEmpty(payment.cash?.changeFor) ? decimal.Parse(payment.cash?.changeFor, CultureInfo.InvariantCulture) : 0.00M;
                paymentOrder.PrePaid = payment.prepaid;

                // Campos não utilizados por enquanto
                paymentOrder.Transaction = null;
                paymentOrder.Issuer = null;
                paymentOrder.AuthorizationCode = null;

                // Caso o pagamento ja foi feito (app iFood)
                if (payment.prepaid)
                {
                    // Preenche o Meio de Pagamento de acordo com o que esta no banco
                    paymentOrder.Code = _account.PaymentTypeID.ToString();

                    deliveryAppsOrder.Payment.Add(paymentOrder);
                }

                // Caso O pagamento ficará pro Entregador
                else
                {
                    if (deliveryAppsPaymentTypes == null)
                    {
                        deliveryAppsPaymentTypes = new DeliveryAppsBusiness(installAttributes, logger).PaymentTypeList(_account.Partner);
                    }

                    // Matches the partner's method name against PartnerPaymentTypeID, ignoring
                    // case. With no match, the code falls back to "1" and Name becomes null.
                    var paymentTypeIntegration = deliveryAppsPaymentTypes.FirstOrDefault(pt => pt.PartnerPaymentTypeID?.Equals(paymentOrder.Name, StringComparison.CurrentCultureIgnoreCase) ?? false);
                    paymentOrder.Code = paymentTypeIntegration == null ? "1" : paymentTypeIntegration.PaymentTypeID.ToString();
                    paymentOrder.Name = paymentTypeIntegration?.PartnerPaymentTypeName?.ToUpper();

                    // Caso tenha informações do cartão
                    if (!string.IsNullOrEmpty(payment.card?.brand))
                    {
                        // Appending to a null Name yields only the suffix, for example " - VISA".
                        paymentOrder.Name += $" - { payment.card.brand.ToUpper() }";
                    }

                    deliveryAppsOrder.Payment.Add(paymentOrder);
                }
            }
        }

        /// <summary>
        /// Aplica ao pedido, as instruções dos cupons de desconto que foram usados
        /// </summary>
        /// <param name="deliveryAppsOrder">Pedido DeliveryApp</param>
        /// <param name="benefits">Informaçoes de beneficios do pedido</param>
        private void ApplyDeliveryAppsOrderBenefits(DeliveryAppsOrder deliveryAppsOrder, List<Benefits> benefits)
        {
            // Null or empty benefits leave the order unchanged.
            if (benefits == null || benefits.Count < 1)
            {
                return;
            }

            foreach (var benefit in benefits)
            {
                var newVoucher = new DeliveryAppsOrderVoucher();
                newVoucher.Value = benefit.value;
                newVoucher.Target = benefit.target;

                // Informa quem ira subsidiar o voucher
                newVoucher.Sponsor = new VoucherSponsorShipValues();
                // Sponsor shares are summed by name. Names other than the two handled add to
                // neither share.
                foreach (var sponsor in benefit.sponsorshipValues)
                {
                    switch(sponsor.name)
                    {
                        case "IFOOD":
                            newVoucher.Sponsor.PARTNER += sponsor.value;
                            break;
                        case "MERCHANT":
                            newVoucher.Sponsor.MERCHANT += sponsor.value;
                            break;
                        default:
                            break;
                    }
                }

                switch (newVoucher.Target)
                {
                    // Voucher no carrinho
                    case "CART":

                        // caso for promoção do IFOOD
                        // gera um pagamento de voucher para forçar o pagamento a plataforma
                        if(newVoucher.Sponsor.PARTNER > 0)
                        {
                            // The payment carries the whole voucher value, not only the partner's
                            // share. A 10.00 cart voucher split 4.00 partner and 6.00 merchant
                            // adds one prepaid payment of 10.00 and no discount.
                            var paymentVoucher = new DeliveryAppsOrderPayment();
                            paymentVoucher.PrePaid = true;
                            paymentVoucher.Name = "VOUCHER";
                            paymentVoucher.Code = "2"; // 2 = vale
                            paymentVoucher.Value = newVoucher.Value;

                            deliveryAppsOrder.Payment.Add(paymentVoucher);
                        }

                        // caso for promoção do MERCHANT
                        // aplica como desconto no pedido
                        else
                        {
                            // With no partner share, the full value becomes a discount.
                            deliveryAppsOrder.Discount += newVoucher.Value;
                        }
                        break;

                    // Voucher na taxa de entrega
                    // Subtrai na taxa de entrega
                    case "DELIVERY_FEE":
                        // DeliveryFee is reduced by the whole voucher value, whoever sponsors it:
                        // a fee of 7.00 and a 7.00 voucher give 0.
                        deliveryAppsOrder.DeliveryFee -= newVoucher.Value;

                        break;
                    default:
                        // Other targets count as a discount only when their value is positive.
                        if(newVoucher.Value > 0)
                        {
                            deliveryAppsOrder.Discount += newVoucher.Value;
                        }
                        break;
                }

                // Every benefit is recorded as a voucher, whichever branch applied it.
                deliveryAppsOrder.Voucher.Add(newVoucher);
            }

        }

        /// <summary>
        /// Congela o pedido
        /// </summary>
        /// <param name="orderStatus">Dados do pedido na RalsaZo</param>
        protected override void OrderAcknowledgment(DeliveryAppsOrderStatus orderStatus)
        {
            this.Auth();

            // Acknowledges one event of one order. The request carries the order's external code,
            // its event code, empty code fields and the local time.
            var request = new AcknowledgmentRequest
            {
                createdAt = DateTime.Now,
                fullCode = string.Empty,
                code = string.Empty,
                orderId = orderStatus.OrderExternalCode,
                id = orderStatus.EventExternalCode
            };

            // Wrapped in a one-element list because the request body is a list of acknowledgments.
            this.GetResponseAPI<bool, List<AcknowledgmentRequest>>("order/v1.0/events/acknowledgment", 
                Method.Post, new List<AcknowledgmentRequest>() { request }, 
                DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Integra o pedido no ERP
        /// </summary>
        /// <param name="orderStatus">Dados do pedido na RalsaZo</param>
        protected override void OrderIntegration(DeliveryAppsOrderStatus orderStatus)
        {
            // Pedido integra apenas no acknowledgment;
        }

        /// <summary>
        /// Rejeita o pedido
        /// </summary>
        /// <param name="status">Dados do pedido na RalsaZo</param>
        protected override void OrderRejection(DeliveryAppsOrderStatus status)
        {
            // Irá cancelar o pedido como desculpa operacional para permitir que o cliente trate em outro canal de venda
            this.OrderCancellationRequest(status);
        }

        /// <summary>
        /// Pega os dados do pedido na API referente a Reference
        /// </summary>
        /// <param name="reference">Chave de Identificação do Pedido</param>
        /// <returns>Dados do Pedido</returns>
        protected override OrderV2 OrderGet<OrderV2>(string reference)
        {
            // Realida a autenticação a cada etapa
            this.Auth();

            // OrderV2 here is the method's type parameter, so the reply is read into whatever type
            // the caller names; GetDeliveryAppsOrder uses IFood.Order.
            var response = this.GetResponseAPI<OrderV2, string>(String.Format("order/v1.0/orders/{0}", reference),
                Method.Get, null, DeliveryAppsIntegrationBusiness.ERROR_ORDER_DETAIL);

            return response;
        }

        /// <summary>
        /// Confirma a entrada do pedido a cozinha
        /// </summary>
        /// <param name="status">Dados do pedido na RalsaZo</param>
        protected override void OrderConfirmation(DeliveryAppsOrderStatus status)
        {
            this.Auth();
            // Each status method authenticates first, then posts to the order's action path with
            // no body.
            this.GetResponseAPI<bool, string>(String.Format("order/v1.0/orders/{0}/confirm", status.OrderExternalCode),
                Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Informa ao iFood que o pedido foi para entrega
        /// </summary>
        /// <param name="status">Dados do pedido na RalsaZo</param>
        protected override void OrderDispatch(DeliveryAppsOrderStatus status)
        {
            this.Auth();
            this.GetResponseAPI<bool, string>(String.Format("order/v1.0/orders/{0}/dispatch", status.OrderExternalCode),
                Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Informa ao iFood que o pedido foi para despacho
        /// </summary>
        /// <param name="status">Dados do pedido na RalsaZo</param>
        protected override void OrderReadyPickup(DeliveryAppsOrderStatus status)
        {
            this.Auth();
            this.GetResponseAPI<bool, string>(String.Format("order/v1.0/orders/{0}/readyToPickup", status.OrderExternalCode),
                Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Comunica ao iFood que o pedido foi concluido
        /// </summary>
        /// <param name="status">Dados do pedido na RalsaZo</param>
        protected override void OrderConcluded(DeliveryAppsOrderStatus status)
        {
            // Caso precise de conclusão avisa para comunica o Ifood usar: order/v1.0/orders/{{orderId}}/confirm
        }

        /// <summary>
        /// Envia a solicitação de cancelamento
        /// </summary>
        /// <param name="status">Dados do pedido na RalsaZo</param>
        protected override void OrderCancellationRequest(DeliveryAppsOrderStatus status)
        {
            this.Auth();
            // An empty rejection code or reason falls back to a fixed default, so a rejection
            // without details still sends both fields. OrderRejection also goes through here.
            var cancelRequest = new OrderCancelRequest
            {
                cancellationCode = !string.IsNullOrEmpty(status.RejectionCode) ? status.RejectionCode : "801",
                details = !string.IsNullOrEmpty(status.RejectionReason) ? status.RejectionReason : "Problema operacional",
            };

            this.GetResponseAPI<bool, OrderCancelRequest>(String.Format("order/v1.0/orders/{0}/requestCancellation", status.OrderExternalCode),
                Method.Post, cancelRequest, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Informa que foi aceito o cancelamento do pedido 
        /// (No app do iFood)
        /// </summary>
        /// <param name="status">Dados do pedido na RalsaZo</param>
        protected override void OrderConsumerCancellationAccepted(DeliveryAppsOrderStatus status)
        {
            this.Auth();

            // Reports that the customer's cancellation was accepted; there is no body.
            this.GetResponseAPI<bool, string>(String.Format("order/v1.0/orders/{0}/acceptCancellation", status.OrderExternalCode),
                Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Informa que foi negado o cancelamento do pedido 
        /// (No app do iFood)
        /// </summary>
        /// <param name="status">Dados do pedido na RalsaZo</param>
        protected override void OrderConsumerCancellationDenied(DeliveryAppsOrderStatus status)
        {
            this.Auth();
            // Reports that the customer's cancellation was denied; there is no body.
            this.GetResponseAPI<bool, string>(String.Format("order/v1.0/orders/{0}/denyCancellation", status.OrderExternalCode),
                Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }

        #endregion

        #region Delivery

        public override void DeliveryAvailabilities(DeliveryAppsOrderStatus status)
        {
            // Sends a GET for the merchant's delivery availabilities. Nothing from the reply is
            // stored.
            this.Auth();

            // Chamada para buscar a disponibilidade de transportadoras
            // Com base no CEP do cliente
            this.GetResponseAPI<bool, string>($"/merchants/{this._account.MerchantId}/deliveryAvailabilities", 
                Method.Get, null, DeliveryAppsIntegrationBusiness.ERROR_DELIVERY_AVAILABILITIES);
        }

        public override void DeliveryRequestDriver(DeliveryAppsOrderStatus status)
        {
            // Posts a driver request for the order, with no body.
            this.Auth();

            // Request para contratar o service da Lalamove
            this.GetResponseAPI<bool, string>($"order/v1.0/orders/{status.OrderExternalCode}/requestDriver", 
                Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_DELIVERY_REQUEST);
        }

        public override void DeliveryTracking(DeliveryAppsOrderStatus status)
        {
            this.Auth();

            // Posts to the order's tracking path; the reply is not stored.
            this.GetResponseAPI<bool, string>($"order/v1.0/orders/{status.OrderExternalCode}/tracking", 
                Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_DELIVERY_TRACKING);
        }

        #endregion

        #region Infraestrutura

        /// <summary>
        /// Corrige mensagem de erro da API
        /// </summary>
        /// <param name="content">Mensagem de erro</param>
        protected override void NonError(string content)
        {
            // Turns an error body into an exception. A body that is empty, not valid JSON for
            // BaseModel, or without an Error block passes silently. When isError is set, the
            // message has one line for the main text and one per detail, for example "Mensagem:
            // invalid price" followed by "Campo: price - Mensagem: must be positive".
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            BaseModel error = null;

            try
            {
                // Parse failures are swallowed, so a body that is not JSON is not treated as an
                // error here.
                error = JsonHelper.Deserialize<BaseModel>(content);
            }
            catch { }

            if (error == null || error.Error == null)
            {
                return;
            }

            if (error.Error.isError)
            {
                var sb = new StringBuilder();

                sb.AppendLine($"Mensagem: { error.Error.message}");

                if (error.Error.details != null)
                {
                    foreach (var detail in error.Error.details)
                    {
                        sb.AppendLine($"Campo: { detail.field} - Mensagem: { detail.message}");
                    }
                }

                throw new Exception(sb.ToString());
            }
        }

        protected override RestClient GetApiClient(bool skipType = false, bool skipAuth = false, bool Authentication = false)
        {
            // Builds a new RestClient on each call, on the configured base address. The
            // Authorization header is the stored token text as is, so Auth must have filled it
            // first. skipAuth and skipType leave out the two default headers.
            var client = new RestClient(_apiUrl);

            if (!skipAuth)
            {
                client.AddDefaultHeader("Authorization", _account.Token);
            }

            if (!skipType)
            {
                client.AddDefaultHeader("Content-Type", "application/json");
            }

            return client;
        }

        private ItemPriceRequest GetRequestPrice(DeliveryAppsItem item)
        {
            // Partner-specific prices win when partner data exists and its original value is above
            // zero; otherwise the item's own prices are used. The price is promotional only when
            // the sale value is above zero and below the original. Original 30 with sale 25 sends
            // value 25 and originalValue 30; a sale of 0 or 35 sends value 30 and no
            // originalValue.
            var price = new ItemPriceRequest();
            var itemPartnerData = item.GetPartnerData(_account.Partner);
            decimal newSaleValue;
            decimal newOriginalValue;

            // The is test also fails for null, so a missing partner entry falls back to the item's
            // own values.
            if ( itemPartnerData is DeliveryAppsItemPartnerData && itemPartnerData.OriginalValue > 0)
            {
                newSaleValue = itemPartnerData.SaleValue;
                newOriginalValue = itemPartnerData.OriginalValue;
            }
            else
            {
                newSaleValue = item.SaleValue;
                newOriginalValue = item.OriginalValue;
            }

            price.promotional = newSaleValue > 0 && newSaleValue < newOriginalValue;

            if (price.promotional)
            {
                price.value = newSaleValue;
                price.originalValue = newOriginalValue;
            }
            else
            {
                price.value = newOriginalValue;
            }

            return price;
        }

        private ItemPriceRequest GetRequestPrice(DeliveryAppsItemOption option)
        {
            // Same rule as the item overload, applied to an option and its partner data.
            // OptionInsert uses it for option prices.
            var price = new ItemPriceRequest();

            var optionPartnerData = option.GetPartnerData(_account.Partner);
            decimal newSaleValue;
            decimal newOriginalValue;

            if (optionPartnerData is DeliveryAppsItemOptionPartnerData && optionPartnerData.OriginalValue > 0)
            {
                newSaleValue = optionPartnerData.SaleValue;
                newOriginalValue = optionPartnerData.OriginalValue;
            }
            else
            {
                newSaleValue = option.SaleValue;
                newOriginalValue = option.OriginalValue;
            }

            price.promotional = newSaleValue > 0 && newSaleValue < newOriginalValue;

            if (price.promotional)
            {
                price.value = newSaleValue;
                price.originalValue = newOriginalValue;
            }
            else
            {
                price.value = newOriginalValue;
            }

            return price;
        }

        #endregion
    }
}
