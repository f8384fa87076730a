using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Sync;
using RalsaZo.Utils;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Pos;
using RalsaZo.Models.Fiscal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalsaZo.Business.Sync
{
	public partial class SyncBusiness
	{
		#region The Methods

		#region Private Methods


		/// <summary>
		/// Preenche as listas de transactions usando uma transactionList enviada anteriormente
		/// e guarda em cahce
		/// </summary>
		/// <param name="operation"></param>
		/// <param name="paymentTypeList"></param>
		/// <param name="paymentConditionList"></param>
		/// <param name="userList"></param>
		private void FillOperationUsingDatabase(Operation operation, List<PaymentType> paymentTypeList = null, List<PaymentCondition> paymentConditionList = null,
		List<User> userList = null)
		{
			// The cast fails if UserID is null. Transactions are filled before the user is
			// resolved, so a missing user still throws only after the payment references have been
			// replaced.
			int userID = (int)operation.UserID;
			

			if (operation.TransactionList != null)
			{
				foreach (var tran in operation.TransactionList)
				{					
					FillTransactionUsingDatabase(tran, paymentTypeList, paymentConditionList);
				}
			}

			User userSearch = null;
			if(userList != null)
			{
				// int.Parse throws on any user whose ID is not numeric, even when that user is not
				// the one being searched for.
				userSearch = userList.FirstOrDefault(a => int.Parse(a.ID) == userID);
			}
			// The list passed in by the caller is tried first, and the cached database list is
			// used only when the user is not in it.
			if(userSearch == null)
			{
				//procura a lista de users no database
				userSearch = ListUsersWithCache().FirstOrDefault(a => int.Parse(a.ID) == userID);
			}
			
			// Unknown users fall back to user ID 1. When that user does not exist either, the
			// whole operation fails instead of saving without an operator.
			if (userSearch == null)
			{
				//Obtem o USER com ID 1, se exsistir, usa este usuario como o usuario da operação				
				userSearch = ListUsersWithCache().FirstOrDefault(a => int.Parse(a.ID) == 1);
				if (userSearch != null)
				{
					operation.UserID = 1;
				}
				else
				{
					throw new InvalidOperationException($"UserID={operation.UserID} da Operation={operation.ID} não encontrado e também não existe um usuário ID=1 para usar como padrão");
				}
			}

			operation.OperatorID = userSearch.OperatorID;
		}

		/// <summary>
		/// Preenche as listas de transactions usando uma transactionList enviada anteriormente
		/// e guarda em cahce
		/// </summary>
		/// <param name="transaction"></param>
		/// <param name="paymentTypeList"></param>
		/// <param name="paymentConditionList"></param>
		private void FillTransactionUsingDatabase(Transaction transaction, List<PaymentType> paymentTypeList = null, List<PaymentCondition> paymentConditionList = null)
		{
			// A zero or null PaymentTypeID skips the lookup entirely and leaves PaymentType as it
			// was.
			if (transaction.PaymentTypeID > 0)
			{
				//tipo de pagamento
				int paymentTypeID = (int)transaction.PaymentTypeID;
				if(paymentTypeList != null)
				{
					transaction.PaymentType = paymentTypeList.FirstOrDefault(a => int.Parse(a.ID) == paymentTypeID);
				}
				if(transaction.PaymentType == null)
				{
					transaction.PaymentType = ListPaymentTypesWithCache().FirstOrDefault(a => int.Parse(a.ID) == paymentTypeID);
				}				

				if (transaction.PaymentType == null)
				{
					//Obtem o PaymentType com ID 1, se exsistir, usa este PaymentType como o tipo de pagamento
					//Como o condicionalRecord pode vir quebrado, pois usuário está usando uma condição que na realidade é de outro fornecedor
					//Se usá-lá vai dar erro de constraint no services, então sistema irá forçar um pagamento em dinheiro (PaymentTypeID=1)
					//Mais simples que forçar um pagamento via cartão de crédito, que pode ser depois configurado pelo fornecedor da refeição

					transaction.PaymentType = ListPaymentTypesWithCache().FirstOrDefault(a => int.Parse(a.ID) == 1);
				}
			}

			//condição de pagamento
			if (transaction.PaymentConditionID > 0)
			{
				int paymentConditionID = (int)transaction.PaymentConditionID;
				if (paymentConditionList != null)
				{
					transaction.PaymentCondition = paymentConditionList.FirstOrDefault(a => int.Parse(a.ID) == paymentConditionID);
				}
				if(transaction.PaymentCondition == null)
				{
					transaction.PaymentCondition = ListPaymentConditionsWithCache().FirstOrDefault(a => int.Parse(a.ID) == paymentConditionID);
				}				

				if (transaction.PaymentCondition == null)
				{
					//Obtem o ID com ID 1, se exsistir, usa este ID como a condição de pagamento
					//Como o condicionalRecord pode vir quebrado, pois usuário está usando uma condição que na realidade é de outro fornecedor
					//Se usá-lá vai dar erro de constraint no services, então sistema irá forçar uma condição de dinheiro (PaymentConditionID=1)
					//Mais simples que forçar um pagamento via cartão de crédito.
					transaction.PaymentCondition = ListPaymentConditionsWithCache().FirstOrDefault(a => int.Parse(a.ID) == 1);
					
				}
			}

			// PaymentTypeID is left unchanged, so a differing ID here means the type was replaced
			// with ID 1. The log is the only record of that substitution. The condition fallback
			// is not logged.
			if (transaction.PaymentType != null && int.Parse(transaction.PaymentType.ID) != (int)transaction.PaymentTypeID)
			{
				logger.WriteMessage("PaymentType da Operation não encontrado, então foi alterado para ID = 1 para continuar a sincronização",
					$"PaymentTypeID={(int)transaction.PaymentTypeID} -- TransactionID={transaction.ID} -- OperationID={transaction.OperationID}", MethodBase.GetCurrentMethod());
			}
			
		}

		#endregion Private Methods


		#region Public Methods

		/// <summary>
		/// Saves one synced product and returns syncItem.ItemID. Precondition: syncItem is not
		/// null. An ID that does not parse as an int, or is zero, is treated as a new item and is
		/// first matched by barcode, so a product already known by barcode is reused, not
		/// duplicated.
		/// </summary>
		public int SaveSyncItems(Item syncItem, int Plataform = 1)
        {
            if(syncItem == null)
            {
				throw new ArgumentNullException("Item não pode ser nulo");
            }

			var itemBusiness = new ItemBusiness(installAttributes, logger);
			Int32.TryParse(syncItem.ID.ToString(), out int itemID);

			if (itemID == 0)
			{
				//Procura pelo código de barras!
				var possibleItemIdByBarcode = itemBusiness.GetItemIDByBarcode(syncItem.Barcode);
				if (possibleItemIdByBarcode.HasValue && possibleItemIdByBarcode != 0)
                {
					itemID = possibleItemIdByBarcode.Value;
                }
			}

			// OfflineID has to keep the terminal's ID before ID is overwritten, because
			// SaveSyncButtons later matches button items by OfflineID when the server ID no longer
			// matches.
			syncItem.OfflineID = syncItem.ID.ToString();
			syncItem.ID = itemID.ToString();

			//Aqui significa que o item novo será comprado no estoque
			if (itemID == 0)
			{
				var item = new RalsaZo.Models.Catalog.Item();
				try
				{
					item.ItemID = 0;
					item.ItemTypeID = 1;
					item.BarCode = syncItem.Barcode;
					item.Name = syncItem.Name;
					item.Cost = (decimal)syncItem.CostValue;
					item.SaleValue = (decimal)syncItem.SaleValue;
					item.Description = $"Cadastro automático sincronização PDV ({installAttributes.GetNow().ToString("dd/MM/yyyy")})";
					item.ItemUnitID = 1;
					item.IsService = false;
					item.IsActive = true;
					item.InBalance = false;
					item.InStock = false;
					item.InEcommerce = false;
					item.NcmID = syncItem.TaxNcmCodeID;
					item.CestID = syncItem.CestID;

					itemID = itemBusiness.Save(item).ItemID;
					syncItem.ID = itemID.ToString();
				}
				catch (Exception ex)
				{
					logger.WriteError(ex, $"Erro ao salvar item -- {ex.Message}",
					 RalsaZo.Utils.JsonHelper.Serialize(syncItem), MethodBase.GetCurrentMethod());
					throw new InvalidOperationException($"Erro ao salvar item -- {ex.Message}", ex);
				}
			}


			// The update runs only for an item that already exists, when Plataform is above 1 and
			// the terminal sent a LastChange. With the default Plataform = 1 an existing item is
			// never updated. Name, prices and IsActive come from the terminal, and everything else
			// keeps the stored values.
			if(itemID > 0 && Plataform > 1 && syncItem.LastChange != default(DateTime))
			{
				var item = new RalsaZo.Models.Catalog.Item();
				try
				{
					var currItem = itemBusiness.GetForSale(itemID, null);

					item.ItemID = currItem.ItemID;
					item.ItemTypeID = currItem.ItemTypeID;
					item.BarCode = currItem.BarCode;
					item.Name = syncItem.Name;
					item.Cost = (decimal)syncItem.CostValue;
					item.SaleValue = (decimal)syncItem.SaleValue;
					item.Description = currItem.Description;
					item.ItemUnitID = currItem.ItemUnitID;
					item.IsService = currItem.IsService;
					item.IsActive = syncItem.IsActive;
					item.InBalance = currItem.InBalance;
					item.InStock = currItem.InStock;
					item.InEcommerce = currItem.InEcommerce;
					// A null NCM or CEST from the terminal keeps the stored value and never clears
					// it.
					item.NcmID = syncItem.TaxNcmCodeID ?? currItem.NcmID;
					item.CestID = syncItem.CestID ?? currItem.CestID;

					itemID = itemBusiness.Save(item).ItemID;
					syncItem.ID = itemID.ToString();
				}
				catch (Exception ex)
				{
					logger.WriteError(ex, $"Erro ao salvar item -- {ex.Message}",
					 RalsaZo.Utils.JsonHelper.Serialize(syncItem), MethodBase.GetCurrentMethod());
					throw new InvalidOperationException($"Erro ao salvar item -- {ex.Message}", ex);
				}
			}



			// The returned value is ItemID, not the ID string set above.
			return syncItem.ItemID;

		}

		/// <summary>
		/// Only clients referenced by some operation are saved, and each OfflineID is saved once.
		/// For example, three sent clients with two operations pointing to the same one lead to one
		/// save.
		/// </summary>
		internal void SaveSyncClients(List<Client> syncClients, List<ClientAddress> syncClientAddresses, List<Operation> syncOperations)
		{
			//não tem cliente, então não precisa sincronizar, pois ou não preenchido ou Item
			if(syncClients == null || syncClients.Count < 1)
			{
				return;
			}

			//Limpa todos os clientes enviados que não estão em nenhuma operacao
			var syncClientsOperation = new List<Client>();
			syncOperations.ForEach(y =>
			{
				Client client = null;
				if(y.Client != null)
				{
					// An operation client without both OfflineID and ID is never matched. A match
					// by either OfflineID or ID is enough.
					client = syncClients.Find(x => y.Client.OfflineID != null && y.Client.ID != null && (x.OfflineID == y.Client.OfflineID || x.ID == y.Client.ID));
				}

				if (client != null)
				{
					syncClientsOperation.Add(client);
				}
			});

			//Terminar de limpar todos os clintes repetidos
			var clientResult = new List<List<Client>>();
			if(syncClientsOperation != null)
            {
				// Duplicates are collapsed by OfflineID, and the first occurrence wins.
				clientResult =
				syncClientsOperation.GroupBy(x => x.OfflineID).Select(grp => grp.ToList()).ToList();
			}
			

			var clients = new List<Client>();
			foreach(var cliento in clientResult)
            {
				clients.Add(cliento[0]);
            }

			if(clients == null || clients.Count < 1)
			{
				return;
			}

			var syncClientAddressListAll = new List<ClientAddress>();

			foreach (var syncClient in clients)
			{
				var syncClientAddressList = syncClient.AddressList ?? new List<ClientAddress>();

				// Addresses are joined by the server ClientID when one exists, otherwise by the
				// offline ID. Invalid addresses are dropped before saving.
				syncClientAddressList.AddRange(syncClientAddresses.Where(x => x.ClientID == (syncClient.ClientID.HasValue ? syncClient.ClientID.ToString() : syncClient.ID) && x.IsValidAddress()).ToList());

				SaveSyncClient(syncClient, syncClientAddressList);

				syncClientAddressListAll.AddRange(syncClientAddressList);
			}

			// Lookup here uses the full syncClients list, not the deduplicated one, so operations
			// can still find clients whose ID matches.
			SetOperationClient(syncOperations, syncClients, syncClientAddressListAll);

		}

		internal void SaveSyncCompanies(List<Company> syncCompanies, List<Operation> syncOperations)
		{
			//não tem fornecedor, então não precisa sincronizar, pois Sistema não encontrou refeições eticket
			if (syncCompanies == null || syncCompanies.Count < 1)
			{
				return;
			}

			foreach (var company in syncCompanies)
			{
				SaveSyncCompany(company);
			}
		}

		internal void SetOperationClient(List<Operation> operations, List<Client> clients, List<ClientAddress> clientAddresses)
		{   
			foreach (var operation in operations)
			{
				//Aqui sistema só trabalha com essa operação, pois foi a única que descobrimos que podia receber cliente do PDV offline
				if (operation.OperationTypeID == (int)OperationTypesEnum.FinalConsumerCustomerInvoice)
				{
					// Matching uses the client's offline ID. The operation then gets the server
					// ClientID when one was assigned, otherwise it keeps that ID.
					var client = clients.FirstOrDefault(a => a.ID == operation.ClientID);
					if (client != null)
					{
						operation.ClientID = client.ClientID.HasValue ? client.ClientID.Value.ToString() : client.ID;
						operation.Client = client;
					}

					var clientAddress = clientAddresses.FirstOrDefault(b => b.ID == operation.ClientAddressID);
					if (clientAddress != null)
					{
						operation.ClientAddressID = clientAddress.ClientAddressID.ToString();
						operation.ClientAddress = clientAddress;
					}
				}
			}            
		}

		/// <summary>
		/// Recebe assincronamente o processo do thread que gera o registro do cupom no database
		/// </summary>
		private void CouponReturn(List<int> couponIDlist)
		{
			new PosCouponDataAccess(this.installAttributes, this.logger).CouponReturn(couponIDlist, (int)Models.Stock.StockMovementOriginTypeEnum.CouponCancel);
		}

		internal void SaveSyncButtons(IList<Button> listButton, IList<ButtonGroup> listButtonGroup, IList<ButtonItem> listButtonsItem, IList<Item> listItems)
		{
			try
			{
				int buttonGroupID = 0;
				int buttonID = 0;

				ButtonItem itemButton = null;
				IEnumerable<ButtonItem> listItemsButton = null;

				var dataAccess = new SyncDataAccess(installAttributes, logger);

				foreach (var buttonGroup in listButtonGroup)
				{
					buttonGroupID = 0;
					Int32.TryParse(buttonGroup.ID.ToString(), out buttonGroupID);

					if (buttonGroupID == 0)
					{
						buttonGroupID = dataAccess.ButtonGroupSyncInsert(buttonGroup);
					}

					// long.Parse throws on a non-numeric group ID. The catch below only logs, so
					// the rest of the buttons stop being synced without any error reaching the
					// caller.
					foreach (var button in listButton.Where(x => x.ButtonGroupID == long.Parse(buttonGroup.ID)))
					{
						listItemsButton = listButtonsItem.Where(x => x.ButtonID == long.Parse(button.ID)).ToList();

						// Only buttons with exactly one ButtonItem are synced. Buttons with
						// several ButtonItems are skipped.
						if (listItemsButton.Any() && listItemsButton.Count() <= 1)
						{
							itemButton = listItemsButton.FirstOrDefault();

							// The item is matched first by its server ID and then by the
							// terminal's OfflineID, which is why SaveSyncItems must have run
							// first.
							button.Item = listItems.FirstOrDefault(x => x.ID.ToString() == itemButton.ItemID);
							if (button.Item == null)
							{
								button.Item = listItems.FirstOrDefault(x => x.OfflineID == itemButton.ItemID.ToString());
							}
							if (button.Item != null)
							{
								buttonID = 0;
								Int32.TryParse(button.ID.ToString(), out buttonID);

								button.ButtonGroupID = buttonGroupID;
								button.ItemID = button.Item.ItemID;

								if (buttonID == 0)
								{
                                    buttonID = dataAccess.ButtonSyncInsert(button);
                                }
                                else
                                {
                                    dataAccess.ButtonSyncUpdate(button);
                                }
								// Inicialmente os ButtonItem vão ser do mesmo ItemID mudando apenas a quantidade e os preços
								itemButton.ButtonID = buttonID;
								itemButton.ItemID = button.Item.ItemID.ToString();
								itemButton.ItemName = button.Item.Name;
                                dataAccess.ButtonItemSyncInsert(itemButton);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				logger.WriteMessage("PdvBusiness.SaveSyncButtons -- Erro ao sincronizar botões.",
										  $"Erro={ex.Message} | Exception_Object={ex.ToString()}",
										  MethodBase.GetCurrentMethod(),
										  System.Diagnostics.Stopwatch.StartNew().ElapsedMilliseconds);
			}
		}

		internal void SaveSyncMovements(List<Operation> syncOperations, IList<Seller> syncSellers, IPdvInvoice posData, List<User> userList = null)
		{
			// Irá executar de forma ascendente (sendo assim irá inserir as mais antigas primeiro para poder atualziar o client da caixa caso usuário tenha
			// inserido um novo titular de caixa sem ter fechado, enquanto estava offline)
			var listMovementsID = syncOperations.OrderBy(x => x.Date).Select(x => x.MovementID).Distinct().ToList();
			List<Coupon> couponList = new List<Coupon>();
			var couponOperations = syncOperations.FindAll(o => o.OperationTypeID == (int)OperationTypesEnum.CouponInvoice);
			var offlineOperationIds = string.Join(",", couponOperations.Select(z => z.OperationID));
			// Coupon operations already registered on the server by their offline ID are removed
			// so they are not saved twice.
			var foundOfflineIds = new PosOperationBusiness(installAttributes, logger).GetOperationsByCloseOperationListOfflineID(offlineOperationIds);
            if (foundOfflineIds != null)
            {
                foreach (var operationId in foundOfflineIds)
                {
                    var found = syncOperations.Where(x => x.OperationID.ToString() == operationId).FirstOrDefault();
                    if (found != null)
                    {
                        syncOperations.Remove(found);
                    }
                }
            }

			foreach (var movementID in listMovementsID)
			{   
				// Reservar coupons que foram cancelados para envio posterior
				var listCanceledCouponIds = new List<int> { };
				var listCouponIds = new List<int> { };
				var listNonCouponsMovements = new List<int> { };
				var deliverySyncDataList = new List<DeliverySyncData>();

				foreach (var operation in syncOperations.Where(x => x.MovementID == movementID).OrderBy(x => x.Date).ToList())
				{   
					PosOperation posOperation = null;

					switch (operation.OperationTypeID)
					{   
						case (int)OperationTypesEnum.FinalConsumerCustomerInvoice:
						// An operation that arrives with a coupon reuses it. Otherwise a coupon is
						// created, and an operation with no items is logged and skipped without
						// being saved.
						int? couponIdRecovery = null;
						//Caso eu esteja recebendo uma operação do PDV que já veio com o cupom preenchido, então, eu não preciso criar um cupom no coupon_data
						//Caso ela tenha sido chamada pelo whp, não tem o cupom preenchido, então eu preciso criá-lo!
						if(operation.CouponID.GetValueOrDefault() != default(int)){
							couponIdRecovery = operation.CouponID;
						}
						else{
							UpdateNewSellerIDInOperation(syncSellers, operation);

							var currCoupon = SaveOperationCoupon(operation, posData, operation.Client, userList);
							if (currCoupon == null)
							{
								logger.WriteError(null, "Operation não tem nenhum OperationItem", $"OperationID={operation.ID}", MethodBase.GetCurrentMethod());
								continue;
							}

							couponList.Add(currCoupon);
							couponIdRecovery = (int)currCoupon.CouponID;
						}
								
						//Caso algum erro no assíncrono seja causado, conseguimos recuperar quais serão os cupons e setar este cupom como cancelado através da variavel
						//listCanceledCouponIds
						if(operation.Status == OperationStatus.Cancelado){
							// Cancelled coupons are still collected so the background CouponReturn
							// call can mark them. That call runs on Task.Run and is not awaited,
							// so its errors are not seen here.
							listCanceledCouponIds.Add(couponIdRecovery.Value);
						}
						listCouponIds.Add(couponIdRecovery.Value);

						if(operation.DeliveryEndDate.HasValue || operation.DeliveryPersonName != null){
							deliverySyncDataList.Add(new DeliverySyncData(){
								CouponID = couponIdRecovery.Value,
								DeliveryEndDate = operation.DeliveryEndDate,
								DeliveryPersonName = operation.DeliveryPersonName
							});
						}

						posOperation = SavePosOperation(posData, operation, couponID: couponIdRecovery);
						break;
						
						// Closing a cash register receives the coupon IDs and other operation IDs
						// gathered so far for this movement. Because operations are ordered by
						// date, only those earlier than the close are included.
						case (int)OperationTypesEnum.CloseCashRegister:
						string listCouponIdsOperation = (listNonCouponsMovements == null) 
							? string.Empty : string.Join(",", listNonCouponsMovements);
						string listOpId = (listCouponIds == null) 
							? string.Empty : string.Join(",", listCouponIds);

						posOperation = SavePosOperation(posData, operation, null, listOpId, listCouponIdsOperation, syncOperations);

						break;

						default:
						posOperation = SavePosOperation(posData, operation);
						if (posOperation != null)
						{
						    listNonCouponsMovements.Add(posOperation.PosOperationID);
						}
						break;
					}

					// The server-side ID is written back to the operation so later steps can refer
					// to it.
					if(posOperation != null)
                    {
						operation.OperationID = posOperation.PosOperationID;
					}
				}

				//Sistema executar um final de sincronização assíncrono que irá rodar mais lento para poder continuar gerar coupon personalizados sem prejudicar a experiência do usuário.
				if(listCanceledCouponIds.Any()){
					Task.Run(() => CouponReturn(listCanceledCouponIds));
				}

				if(deliverySyncDataList != null && deliverySyncDataList.Count > 0){
					var dataAccess = new SyncDataAccess(this.installAttributes, this.logger);

					foreach(var deliverySync in deliverySyncDataList){
						dataAccess.PosCouponSyncDeliver(deliverySync.CouponID, deliverySync.DeliveryEndDate, deliverySync.DeliveryPersonName);
					}

				}
			}

		}

		/// <summary>
		/// Any value other than 1 returns the same unavailable message. A failed call always
		/// returns the general error message.
		/// </summary>
		private string GetProviderEnabledMessage(bool success, string generalErrorMessage, int enabled)
		{
			if (!success)
			{
				return generalErrorMessage;
			}

			switch (enabled)
			{
				case 1:
					return "Disponível";
				case 2:
					return "Emissão desse tipo de nota não está disponível";
				case 3:
					return "Emissão desse tipo de nota não está disponível";
				default:
					return "Emissão desse tipo de nota não está disponível";
			}
		}

		#endregion Public Methods

		#endregion The Methods
	}
}
