/*
 * Turns an order plus the company, client and tax data passed in into an Invoice ready for
 * issuing, either filling a new Invoice or refreshing one passed as existingInvoice. Validation
 * comes first: addresses, client presence, whether the company has the model enabled, and the CFOP
 * and transaction nature picked by emissionCode. It then copies company, carrier, person and
 * address data onto the invoice and narrows the tax matrix by state, date window, model and
 * contributor type. Next it builds items through BuildInvoiceItemList and derives the issue
 * purpose code, payments, duplicates and totals. Last, it scales payments to match the computed
 * total.
 */
using RalsaZo.DataAccess.Location;
using RalsaZo.DataAccess.Person;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Location;
using RalsaZo.Models.ZenvoVo;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Fiscal
{
	public partial class InvoiceBusiness
	{
		public Invoice BuildInvoiceAutonomus(InvoiceGenerationModeEnum generationMode, InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, Order order, long invoiceNumber, string invoiceSerie,
			IClientInvoice client, ICompanyInvoice company, IList<ITaxCalcInvoice> taxMatrix, IList<ITransactionNatureTaxCfopInvoice> listTransactionNatureTaxCFOP,
			IList<ITransactionNatureInvoice> listTransactionNature, IList<ITransactionNatureTaxCfopItemInvoice> listTransactionNatureTaxCFOPItem, IList<ITaxIBPTInvoice> listTaxIBPT
			, int emissionCode, int? emissionCodeNfeService, string additionalInformation, DateTime? contingencyDateTime = null, string contingencyReason = null,
			Invoice existingInvoice = null, int? consumerPresenceCode = null, int? IntermediaryCode = null, string IntermediaryCNPJ = null, string IntermediaryIdentification = null,
			int? shippingTypeID = null, bool skipCalc = false, string returnAccessKey = null, IList<IFiscalInvoiceDownloadAllowed> allowedInvoiceDownloadList = null)
		{
			// The install's client id is read here and written to invoice.InstallID near the end.
			int? clientId = installAttributes.ClientId;
			// A null existingInvoice means a fresh invoice is created further down; otherwise that
			// object is updated in place and returned.
			var invoice = existingInvoice;

			if (company.BillingAddressInvoice == null)
			{
				throw new InvalidOperationException("Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações.");
			}

			// Address codes are looked up only when both city and state are present; either one
			// may stay null and later steps check for that.
			LocationDataAccess ld = new LocationDataAccess(installAttributes, logger);
			AddressCode addressCodeDelivery = null;
			if (!string.IsNullOrEmpty(order.DeliveryAddressCity) && !string.IsNullOrEmpty(order.DeliveryAddressState))
			{
				addressCodeDelivery = ld.AddressCodeGet(order.DeliveryAddressCity, order.DeliveryAddressState, order.DeliveryAddressCountry);
			}

			AddressCode addressCodeClient = null;
			if (!string.IsNullOrEmpty(order.BillingAddressCity) && !string.IsNullOrEmpty(order.BillingAddressState))
			{
				addressCodeClient = ld.AddressCodeGet(order.BillingAddressCity, order.BillingAddressState, order.BillingAddressCountry);
			}

			if (invoiceModel != InvoiceModelEnum.NFCe && invoiceModel != InvoiceModelEnum.CFe)
			{
				// Models other than NFC-e and CF-e need a client, unless the order is a globalized
				// CT-e.
				if (client == null && order.IsGlobalizedCTe != true)
				{
					throw new InvalidOperationException("Cliente não informado ou cliente bloqueado.");
				}

				// For NF-e with no delivery street, the billing number, district, zipcode, city
				// and state are copied into the delivery fields and the billing address code is
				// reused, so the checks below can pass.
				if (order.DeliveryAddressAddress == null && invoiceModel == InvoiceModelEnum.NFe)
				{
					order.DeliveryAddressNumber = order.BillingAddressNumber;
					order.DeliveryAddressDistrict = order.BillingAddressDistrict;
					order.DeliveryAddressZipcode = order.BillingAddressZipcode;
					order.DeliveryAddressCity = order.BillingAddressCity;
					order.DeliveryAddressState = order.BillingAddressState;

					addressCodeDelivery = addressCodeClient;
				}

				if (order.DeliveryAddressAddress == null && invoiceModel == InvoiceModelEnum.NFAe)
				{
					// For NFA-e the delivery data comes from the first address of the invoice's
					// person, and the client address code is looked up again from that address.
					PersonInvoiceAddress personInvoiceAddress = invoice.PersonInvoice.PersonInvoiceAddressList.FirstOrDefault();
					if (!String.IsNullOrEmpty(personInvoiceAddress.City) && !String.IsNullOrEmpty(personInvoiceAddress.State))
					{
						addressCodeClient = ld.AddressCodeGet(personInvoiceAddress.City, personInvoiceAddress.State, personInvoiceAddress.Country);
					}
					order.DeliveryAddressAddress = personInvoiceAddress.Address;
					order.DeliveryAddressNumber = personInvoiceAddress.Number;
					order.DeliveryAddressDistrict = personInvoiceAddress.District;
					order.DeliveryAddressZipcode = personInvoiceAddress.Zipcode;
					order.DeliveryAddressCity = personInvoiceAddress.City;
					order.DeliveryAddressState = personInvoiceAddress.State;

					addressCodeDelivery = addressCodeClient;
				}


				// Each required delivery field is checked in turn, so the first blank one found
				// sets the error message.
				if (string.IsNullOrEmpty(order.DeliveryAddressNumber))
				{
					throw new InvalidOperationException("Número do endereço de entrega não informado.");
				}
				if (string.IsNullOrEmpty(order.DeliveryAddressDistrict))
				{
					throw new InvalidOperationException("Bairro do endereço de entrega não informado.");
				}
				if (string.IsNullOrEmpty(order.DeliveryAddressZipcode))
				{
					throw new InvalidOperationException("CEP do endereço de entrega não informado.");
				}
				if (string.IsNullOrEmpty(order.DeliveryAddressCity))
				{
					throw new InvalidOperationException("Cidade do endereço de entrega não informado.");
				}
				if (string.IsNullOrEmpty(order.DeliveryAddressState))
				{
					throw new InvalidOperationException("Estado do endereço de entrega não informado.");
				}
			}

			// Only an existing, non-exterior invoice is checked here: if the city and state are
			// filled but the lookup returned no address code, the build stops.
			if (invoice != null && !invoice.IsExterior)
			{
				if (addressCodeDelivery == null && (!string.IsNullOrEmpty(order.DeliveryAddressCity) && !string.IsNullOrEmpty(order.DeliveryAddressState)))
				{
					throw new InvalidOperationException(string.Format("Objeto com o código de endereço de entrega não preenchido -- Order: (país: {0} / estado: {1} / cidade: {2})",
						order.DeliveryAddressCountry, order.DeliveryAddressState, order.DeliveryAddressCity));
				}

				if (addressCodeClient == null && (!string.IsNullOrEmpty(order.BillingAddressCity) && !string.IsNullOrEmpty(order.BillingAddressState)))
				{
					throw new InvalidOperationException(string.Format("Objeto com o código de endeço do cliente não preenchido -- Order: (país: {0} / estado: {1} / cidade: {2})",
						order.BillingAddressCountry, order.BillingAddressState, order.BillingAddressCity));
				}
			}

			// Only NF-e, NFS-e and NFC-e are gated by a company switch; a value of 0 disables the
			// model, and any other model passes through unchecked.
			switch (invoiceModel)
			{
				case InvoiceModelEnum.NFe:
					if (company.UseNfe == 0)
					{
						throw new InvalidOperationException(
							"Para emitir um documento fiscal NF-e, você deve primeiro habilitar a emissão de NF-e na tela de configurações.");
					}

					break;
				case InvoiceModelEnum.NFSe:
					if (company.UseNfse == 0)
					{
						throw new InvalidOperationException(
							"Para emitir um documento fiscal NFS-e, você deve primeiro habilitar a emissão de NFS-e na tela de configurações.");
					}

					break;
				case InvoiceModelEnum.NFCe:
					if (company.UseNfce == 0)
					{
						throw new InvalidOperationException(
							"Para emitir um documento fiscal NFC-e, você deve primeiro habilitar a emissão de NFC-e na tela de configurações.");
					}

					break;
			}

			// A null download list is replaced with an empty one so the cast near the end always
			// has a list to work on.
			if (allowedInvoiceDownloadList == null)
			{
				allowedInvoiceDownloadList = new List<IFiscalInvoiceDownloadAllowed>();
			}

			// Transaction Nature Cfop
			ITransactionNatureTaxCfopInvoice transactionNatureTaxCFOP = new RalsaZo.Models.Sync.TransactionNatureTaxCfop();
			// These blank objects stand in for NFS-e, which skips the CFOP lookup, so later reads
			// of TaxCfopID and TransactionNatureID find default values.
			ITransactionNatureInvoice transactionNature = new RalsaZo.Models.Sync.TransactionNature();
			if (invoiceModel != InvoiceModelEnum.NFSe)
			{
				// For models other than NFS-e, emissionCode holds a TransactionNatureTaxCfopID; a
				// value of 0 or below, or one missing from the list, throws.
				int transactionNatureCfopID = emissionCode;
				if (transactionNatureCfopID <= 0)
				{
					throw new InvalidOperationException(string.Format("CFOP não informado (id_transaction_nature_tax_cfop={0})", transactionNatureCfopID));
				}

				// Load transactionNatureCfopID
				transactionNatureTaxCFOP =
					listTransactionNatureTaxCFOP.FirstOrDefault(a => a.TransactionNatureTaxCfopID == transactionNatureCfopID);
				if (transactionNatureTaxCFOP == null)
				{
					throw new InvalidOperationException(string.Format("CFOP não informado (id_transaction_nature_tax_cfop={0})", transactionNatureCfopID));
				}

				// When the CFOP row has no transaction nature id, the blank nature from above is
				// kept and passes the null check.
				if (transactionNatureTaxCFOP.TransactionNatureID > 0)
				{
					transactionNature = listTransactionNature.FirstOrDefault(a => a.TransactionNatureID == transactionNatureTaxCFOP.TransactionNatureID);
				}
				if (transactionNature == null)
				{
					throw new InvalidOperationException(string.Format("Natureza da operação não encontrada (id_transaction_nature={0})",
						transactionNatureTaxCFOP.TransactionNatureID));
				}

				// Atualizar lista de aliquotas com filtro da cfop
				listTransactionNatureTaxCFOPItem =
					listTransactionNatureTaxCFOPItem.Where(a => a.TransactionNatureID == transactionNature.TransactionNatureID).ToList();
			}

			// Create
			if (invoice == null)
			{
				// A new invoice starts with number 0 and origin key 0 so the numbering step below
				// treats it as unnumbered.
				invoice = new Invoice();
				invoice.InvoiceNumber = 0;
				invoice.NextInvoiceNumber = 0;
				invoice.InvoiceControl = new List<InvoiceControl>();
				invoice.OriginKey = 0;
				invoice.ServiceInvoiceNumber = null;
				invoice.InvoiceModel = (int)invoiceModel;
			}

			if (invoiceModel == InvoiceModelEnum.NFSe)
			{
				invoice.OperationTypeID = 2;
				// For NFS-e, emissionCodeNfeService takes priority over emissionCode as the
				// activity code id.
				invoice.CompanyActivityCodeID = emissionCodeNfeService ?? emissionCode;
				// With an emissionCode below 1 any TaxCalcID matches, so the first NFS-e row with
				// tribute 6 supplies the activity code.
				ITaxCalcInvoice taxNFSE = taxMatrix.Where(x => x.InvoiceModelID == (int)invoiceModel && (emissionCode < 1 || x.TaxCalcID == emissionCode) && x.TaxTributeID == 6).FirstOrDefault();

				if (taxNFSE != null)
				{
					invoice.CompanyActivityCode = taxNFSE.ActivityCode;
				}

				if (company.IdTaxRegime == (int)EnumTaxRegime.SimplesNacional)
				{
					var personAttribute = new PersonAttributeDataAccess(installAttributes, logger).Get(1, (int)PersonAttributeEnum.NfseCodigoIncentivoFiscal);
					if (personAttribute != null)
					{
						// int.Parse throws if the stored attribute value isn't numeric.
						invoice.NfseIncentiveTax = int.Parse(personAttribute.Value);
					}
				}
			}
			else
			{
				invoice.CompanyActivityCodeID = 0;
			}

			invoice.IsSyncEmission = 0;
			//Deve ser 1 quando a notas forem feita na hora da venda, ou quando for nota automatica prévia
			if (invoiceModel == InvoiceModelEnum.NFCe || invoiceModel == InvoiceModelEnum.NFAe)
			{
				invoice.IsSyncEmission = 1;
			}
			invoice.DefaultCfopID = transactionNatureTaxCFOP.TaxCfopID;

			if (invoiceModel == InvoiceModelEnum.NFAe)
			{
				invoice.DefaultCfopCode = transactionNatureTaxCFOP.TaxCfopCode;
			}

			if (contingencyDateTime.HasValue)
			{
				invoice.ContingencyDate = contingencyDateTime.Value;
			}
			if (!string.IsNullOrEmpty(contingencyReason))
			{
				invoice.ContingencyReason = contingencyReason;
			}

			// Invoice Number
			if (invoice.InvoiceNumber == null || invoice.InvoiceNumber == 0)
			{
				if (generationMode == InvoiceGenerationModeEnum.Automatically)
				{
					invoice.InvoiceNumber = invoiceNumber;
				}
				else
				{
					invoice.NextInvoiceNumber = invoiceNumber;
				}
			}

			if (existingInvoice != null && recreateDanfe(existingInvoice))
			{
				existingInvoice.Danfe = ValidateDanfeData(existingInvoice);
			}

			// Company Data
			if (invoice.InvoiceModel != (int)InvoiceModelEnum.CTe)
			{
				FillCompanyData(invoice, company);
			}
			// Carrier
			if (invoice.InvoiceCarrier == null)
			{
				invoice.InvoiceCarrier = new InvoiceCarrier();
				invoice.InvoiceCarrier.Name = order.InvoiceCarrierName;
				invoice.InvoiceCarrier.ShippingTypeID = order.ShippingTypeID ?? 0;
				// The carrier document is passed through ToString as it is, with no digit
				// stripping.
				invoice.InvoiceCarrier.CnpjCpf = (order.InvoiceCarrierCnpjCpf).ToString();
				invoice.InvoiceCarrier.Address = order.InvoiceCarrierAddress;
				invoice.InvoiceCarrier.City = order.InvoiceCarrierCity;
				invoice.InvoiceCarrier.State = order.InvoiceCarrierState;
				invoice.InvoiceCarrier.VolumeAmount = order.VolumeAmount;
				invoice.InvoiceCarrier.VolumeType = order.VolumeType;
				invoice.InvoiceCarrier.VolumeMark = order.VolumeMark;
				invoice.InvoiceCarrier.VolumeNumber = order.VolumeNumber;
				invoice.InvoiceCarrier.GrossWeight = order.GrossWeight;
				invoice.InvoiceCarrier.NetWeight = order.NetWeight;
				invoice.InvoiceCarrier.Ie = order.InvoiceCarrierIe;
				invoice.InvoiceCarrier.VehiclePlate = order.VehiclePlate;
				invoice.InvoiceCarrier.VehicleState = order.VehicleState;
				invoice.InvoiceCarrier.AnttCode = order.AnttCode;
			}

			if (invoice.InvoiceModel == (int)InvoiceModelEnum.CTe)
			{
				invoice.InvoiceCarrier.Crt = company.CrtNumber;
			}

			// For CT-e without a carrier address, the company billing address is used, mapping
			// Quarter to District and the name fields to City, State and Country.
			if (invoice.InvoiceCarrier.CarrierAddress == null && invoice.InvoiceModel == (int)InvoiceModelEnum.CTe)
			{
				invoice.InvoiceCarrier.CarrierAddress = new CompanyAddress();
				invoice.InvoiceCarrier.CarrierAddress.Address = company.BillingAddressInvoice.Address;
				invoice.InvoiceCarrier.CarrierAddress.Number = company.BillingAddressInvoice.Number;
				invoice.InvoiceCarrier.CarrierAddress.Complement = company.BillingAddressInvoice.Complement;
				invoice.InvoiceCarrier.CarrierAddress.District = company.BillingAddressInvoice.Quarter;
				invoice.InvoiceCarrier.CarrierAddress.City = company.BillingAddressInvoice.CityName;
				invoice.InvoiceCarrier.CarrierAddress.CityIbgeCode = company.BillingAddressInvoice.CityIbgeCode;
				invoice.InvoiceCarrier.CarrierAddress.State = company.BillingAddressInvoice.StateName;
				invoice.InvoiceCarrier.CarrierAddress.Zipcode = company.BillingAddressInvoice.ZipCode;
				invoice.InvoiceCarrier.CarrierAddress.Country = company.BillingAddressInvoice.CountryName;
				invoice.InvoiceCarrier.CarrierAddress.CountryBacenCode = company.BillingAddressInvoice.CountryBacenCode;
			}

			// An unset shipping type (below 1) takes the shippingTypeID argument if one is given,
			// or else 80.
			if (invoice.InvoiceCarrier.ShippingTypeID < 1 && shippingTypeID != null)
			{
				invoice.InvoiceCarrier.ShippingTypeID = shippingTypeID.Value;
			}
			else if (invoice.InvoiceCarrier.ShippingTypeID < 1)
			{ //Sem Transporte
				invoice.InvoiceCarrier.ShippingTypeID = 80;
			}
			// Only unsaved invoices (InvoiceID below 1) get a shipping type code. IDs 79, 81, 82,
			// 83 and 84 map to 0, 2, 9, 3 and 4, and every other ID, 80 included, maps to 1.
			if (invoice.InvoiceID < 1)
			{
				switch (invoice.InvoiceCarrier.ShippingTypeID)
				{
					case 79: invoice.InvoiceCarrier.ShippingTypeCode = "0"; break;
					case 81: invoice.InvoiceCarrier.ShippingTypeCode = "2"; break;
					case 82: invoice.InvoiceCarrier.ShippingTypeCode = "9"; break;
					case 83: invoice.InvoiceCarrier.ShippingTypeCode = "3"; break;
					case 84: invoice.InvoiceCarrier.ShippingTypeCode = "4"; break;
					default: invoice.InvoiceCarrier.ShippingTypeCode = "1"; break;
				}
				invoice.RemoveCnpjCpf = null;
			}

			// Person
			if (invoice.PersonInvoice == null)
			{
				invoice.PersonInvoice = new PersonInvoice();
			}

			// Person data from the order is applied first; the client block below can replace the
			// email, and fills CPF/CNPJ only if both are still empty.
			invoice.PersonInvoice.Email = order.PersonEmail;
			if (!string.IsNullOrEmpty(order.PersonCpf))
			{
				invoice.PersonInvoice.Cpf = Text.GetNumericCharacters(order.PersonCpf);
			}
			if (!string.IsNullOrEmpty(order.PersonCnpj))
			{
				invoice.PersonInvoice.Cnpj = Text.GetNumericCharacters(order.PersonCnpj);
			}

			// PersonEntityType 0 on the order means Individual, and any other value means Legal.
			invoice.PersonInvoice.PersonEntityType = order.PersonEntityType == 0 ? PersonEntityTypesEnum.Individual : PersonEntityTypesEnum.Legal;

			if (client != null)
			{
				// Client data is applied only when the client has a positive id; a client with a
				// null or zero id adds nothing here.
				if (client.ClientID != null && client.ClientID.GetValueOrDefault(0) > 0)
				{
					if (client.ClientID.HasValue)
					{
						invoice.PersonInvoice.PersonInvoiceID = client.ClientID.Value;
						invoice.PersonInvoiceID = client.ClientID.Value;
					}
					invoice.IcmsContributorTypeID = client.IcmsContributorTypeID ?? 3;
					// IsConsumer is 0 only when the client is explicitly not a consumer and the
					// contributor type isn't 3. For example, IsConsumer null with type 1 gives 1.
					invoice.IsConsumer = (client.IsConsumer == false && invoice.IcmsContributorTypeID != 3) ? 0 : 1;
					invoice.PersonInvoice.IsConsumer = invoice.IsConsumer == 1;
					invoice.PersonInvoice.WithHoldingISS = client.IsIssRetained;

					// The contributor check reads the client's raw value, so the default of 3 set
					// above does not satisfy it for NF-e.
					if (client.IcmsContributorTypeID == null && invoiceModel == InvoiceModelEnum.NFe)
					{
						throw new InvalidOperationException("Seu cliente não possui informação do tipo de contribuinte no cadastro. Por favor, acesse o cadastro de seu cliente e atualize essa informação.");
					}

					if (invoiceModel == InvoiceModelEnum.NFCe)
					{
						invoice.IcmsContributorTypeID = 3; // Fixo 3
					}

					if (string.IsNullOrEmpty(invoice.PersonInvoice.Cpf) && string.IsNullOrEmpty(invoice.PersonInvoice.Cnpj))
					{

						if (!String.IsNullOrEmpty(client.CPF))
						{
							// The digits go through Int64 and back to text, so leading zeros are
							// dropped; for example "012.345.678-90" becomes "1234567890".
							invoice.PersonInvoice.Cpf = Parser.ToInt64(Text.GetNumericCharacters(client.CPF)).ToString();
						}
						if (!String.IsNullOrEmpty(client.CNPJ))
						{
							invoice.PersonInvoice.Cnpj = Parser.ToInt64(Text.GetNumericCharacters(client.CNPJ)).ToString();
						}
					}
					invoice.PersonInvoice.OfficialName = client.Name != null ? client.Name : "";
					if (client.IE != null)
						invoice.PersonInvoice.Ie = client.IE.Trim();

					invoice.PersonInvoice.Im = client.IM;
					if (!String.IsNullOrEmpty(Text.GetNumericCharacters(client.Phone)))
					{
						invoice.PersonInvoice.Phone = (Parser.ToInt64(Text.GetNumericCharacters(client.Phone))).ToString();
					}
				}
			}

			// A client NF-e email replaces the order email and also becomes the fiscal recipient
			// email.
			if (client != null && !string.IsNullOrEmpty(client.EmailNfe))
			{
				invoice.PersonInvoice.Email = client.EmailNfe.Trim();
				invoice.PersonInvoice.FiscalRecipientEmail = client.EmailNfe.Trim();
			}

			ApplicationEnvironmentEnum env = Application.GetEnvironment();
			if (env == ApplicationEnvironmentEnum.Production)
			{
				invoice.Environment = 1; // Produção
			}
			else
			{
				invoice.Environment = 2; // Homologação
			}

			// This fallback to the order's documents and name covers a null client or a client
			// without a positive id.
			if (invoice.PersonInvoice != null)
			{
				if (string.IsNullOrEmpty(invoice.PersonInvoice.Cpf) && string.IsNullOrEmpty(invoice.PersonInvoice.Cnpj))
				{
					if (!string.IsNullOrEmpty(order.PersonCpf))
					{
						invoice.PersonInvoice.Cpf = Text.GetNumericCharacters(order.PersonCpf);
					}
					if (!string.IsNullOrEmpty(order.PersonCnpj))
					{
						invoice.PersonInvoice.Cnpj = Text.GetNumericCharacters(order.PersonCnpj);
					}
				}

				if (string.IsNullOrEmpty(invoice.PersonInvoice.OfficialName) && order.PersonOfficialName != null)
				{
					invoice.PersonInvoice.OfficialName = order.PersonOfficialName.RemoveSpecialCharacters();
				}
			}

			// A delivery document that is already set is kept; otherwise the CPF is preferred and
			// the CNPJ is used when the CPF is empty.
			if (string.IsNullOrEmpty(invoice.DeliveryCnpjCpf))
			{
				invoice.DeliveryCnpjCpf = string.IsNullOrEmpty(invoice.PersonInvoice.Cpf) ? invoice.PersonInvoice.Cnpj : invoice.PersonInvoice.Cpf;
			}

			// Billing Address
			if (invoice.BillingAddress == null)
			{
				invoice.BillingAddress = new PersonInvoiceAddress();
			}

			// Each billing field is overwritten only when the order value is non-null, so an
			// existing invoice keeps any field the order leaves null.
			if (order.BillingAddressID != null)
			{
				invoice.BillingAddressID = order.BillingAddressID.Value;
			}

			if (order.BillingAddressAddress != null)
			{
				invoice.BillingAddress.Address = order.BillingAddressAddress.RemoveSpecialCharacters();
			}

			if (order.BillingAddressNumber != null)
			{
				invoice.BillingAddress.Number = order.BillingAddressNumber.RemoveSpecialCharacters();
			}

			if (order.BillingAddressComplement != null)
			{
				invoice.BillingAddress.Complement = order.BillingAddressComplement.RemoveSpecialCharacters();
			}

			if (order.BillingAddressDistrict != null)
			{
				invoice.BillingAddress.District = order.BillingAddressDistrict.RemoveSpecialCharacters();
			}

			if (addressCodeClient != null)
			{
				invoice.BillingAddress.CityIbgeCode = addressCodeClient._nu_city_ibge_code;
				invoice.BillingAddress.CitySiafiCode = addressCodeClient._nu_city_siafi_code;
			}

			if (order.BillingAddressCity != null)
			{
				invoice.BillingAddress.City = order.BillingAddressCity.RemoveSpecialCharacters();
			}

			if (order.BillingAddressState != null)
			{
				invoice.BillingAddress.State = order.BillingAddressState.RemoveSpecialCharacters();
			}

			if (!string.IsNullOrEmpty(order.BillingAddressZipcode))
			{
				// The zipcode is stored as a number converted to text, so "01310-100" becomes
				// "1310100".
				invoice.BillingAddress.Zipcode = (Parser.ToInt32(Text.GetNumericCharacters(order.BillingAddressZipcode))).ToString();
			}

			if (order.BillingAddressCountry != null)
			{
				invoice.BillingAddress.Country = order.BillingAddressCountry.RemoveSpecialCharacters();
			}

			if (addressCodeClient != null)
			{
				invoice.BillingAddress.CountryBacenCode = addressCodeClient._nu_country_bacen_code;
			}

			// Delivery Address
			if (invoice.DeliveryAddress == null)
			{
				invoice.DeliveryAddress = new PersonInvoiceAddress();
			}

			if (order.DeliveryAddressID != null)
			{
				invoice.DeliveryAddressID = order.DeliveryAddressID.Value;
			}

			if (order.DeliveryAddressAddress != null)
			{
				invoice.DeliveryAddress.Address = order.DeliveryAddressAddress.RemoveSpecialCharacters();
			}

			if (order.DeliveryAddressNumber != null)
			{
				invoice.DeliveryAddress.Number = order.DeliveryAddressNumber.RemoveSpecialCharacters();
			}

			if (order.DeliveryAddressComplement != null)
			{
				invoice.DeliveryAddress.Complement = order.DeliveryAddressComplement.RemoveSpecialCharacters();
			}

			if (order.DeliveryAddressDistrict != null)
			{
				invoice.DeliveryAddress.District = order.DeliveryAddressDistrict.RemoveSpecialCharacters();
			}

			// Unlike the billing block, only the IBGE city code is copied from the delivery
			// address code.
			if (addressCodeDelivery != null)
			{
				invoice.DeliveryAddress.CityIbgeCode = addressCodeDelivery._nu_city_ibge_code;
			}

			if (order.DeliveryAddressCity != null)
			{
				invoice.DeliveryAddress.City = order.DeliveryAddressCity.RemoveSpecialCharacters();
			}

			if (order.DeliveryAddressState != null)
			{
				invoice.DeliveryAddress.State = order.DeliveryAddressState.RemoveSpecialCharacters();
			}

			if (!string.IsNullOrEmpty(order.DeliveryAddressZipcode))
			{
				// The nullable parse yields an empty string when the digits can't be parsed.
				invoice.DeliveryAddress.Zipcode = Parser.ToInt32Nullable(Text.GetNumericCharacters(order.DeliveryAddressZipcode)).ToString();
			}

			// Payment Type
			invoice.PaymentType = 5;
			if (order.Payments.Count > 0)
			{
				invoice.PaymentType = order.Payments.Any(x => x.PaymentDate > order.IssueDate) ? 4 : 3;
			}

			// Operation Type
			if (transactionNature.TransactionNatureID > 0 && origin != InvoiceOriginEnum.Fulfillment)
			{
				invoice.OperationTypeID = transactionNature.OperationTypeID;
				if (transactionNature.OperationTypeID == 1)
				{
					invoice.OperationTypeCode = 0;
				}
				else
				{
					invoice.OperationTypeCode = 1;
				}

				invoice.TransactionNatureID = transactionNature.TransactionNatureID;
				if (invoice.TransactionNature == null)
				{
					invoice.TransactionNature = new TransactionNature();
				}
				invoice.TransactionNature.TransactionNatureID = transactionNature.TransactionNatureID;
				invoice.TransactionNature.Name = transactionNature.Name.Trim();
			}

			// InvoiceModel
			invoice.InvoiceModel = (int)invoiceModel;

			// PrintOrientationID - Set to printing id
			invoice.PrintOrientationID = company.NfePrintOrientation;
			// InHomologation at this point is the invoice's prior value; it is replaced with the
			// order's value only near the end.
			if (invoice.InHomologation == true)
			{
				invoice.PrintOrientationID = company.NfePrintOrientationHomolog;
			}

			// Orientation 1 or 21 becomes 21, 2 or 22 becomes 22, and any other value falls back
			// to 21.
			switch (invoice.PrintOrientationID)
			{
				case 1:
				case 21:
					{
						invoice.PrintOrientationID = 21;
						break;
					}
				case 2:
				case 22:
					{
						invoice.PrintOrientationID = 22;
						break;
					}
				default:
					{
						invoice.PrintOrientationID = 21;
						break;
					}
			}

			// The cast requires a ClientId in installAttributes.
			invoice.InstallID = (int)clientId;

			if (!String.IsNullOrEmpty(order.ReturnAccessKey))
			{
				invoice.ReturnAccessKey = order.ReturnAccessKey;
			}

			// Nota Fiscal
			invoice.InvoiceSerie = invoiceSerie.ToString();

			// A contingency date, whether passed in or already on the invoice, becomes the issue
			// date; otherwise the install's current time is used.
			if (invoice.ContingencyDate == null)
			{
				invoice.IssueDate = installAttributes.GetNow();
			}
			else
			{
				invoice.IssueDate = invoice.ContingencyDate;
			}

			// UseInputOutputHour
			invoice.UseInputOutputHour = order.UseInputOutputHour;

			// Inputoutputdate
			if (origin != InvoiceOriginEnum.Fulfillment)
			{
				// The order's input/output date is copied only when the invoice has none yet, so a
				// date already stored is kept.
				if (order.InputOutputDate != null && order.InputOutputDate != DateTime.MinValue)
				{
					if ((invoice.InputOutputDate == null || invoice.InputOutputDate == DateTime.MinValue) &&
						invoice.InputOutputDate != order.InputOutputDate)
					{
						invoice.InputOutputDate = order.InputOutputDate;
					}
				}
			}

			// InvoiceConsumerPresenceCode
			if (consumerPresenceCode == null)
			{ // 1 para NFCe, 2 para NFe
				// Without an explicit code, NFC-e gets 1 and every other model gets 2.
				invoice.InvoiceConsumerPresenceCode = invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe ? 1 : 2;
			}
			else
			{
				invoice.InvoiceConsumerPresenceCode = consumerPresenceCode;
			}

			if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFe)
			{ // NFe, only
				invoice.IntermediaryCode = IntermediaryCode;
				invoice.IntermediaryCNPJ = IntermediaryCNPJ.RemoveSpecialCharacters(false, true, false);
				invoice.IntermediaryIdentification = IntermediaryIdentification;
			}

			// OriginID / OriginKey
			switch (origin)
			{
				case InvoiceOriginEnum.OrderReceive:
					invoice.OriginID = 1;
					invoice.OriginKey = (int)order.OrderID;
					break;
				case InvoiceOriginEnum.Accreditation:
					invoice.OriginID = 2;
					invoice.OriginKey = (int)order.OrderID;
					break;
				case InvoiceOriginEnum.Fulfillment:
					invoice.OriginID = 3;
					invoice.OriginKey = (int)order.OrderID;
					break;
				case InvoiceOriginEnum.AutonomusServices:
					invoice.OriginID = 6;
					invoice.OriginKey = (int)order.OrderID;
					invoice.ServiceDescription = order.ServiceDescription;
					break;
			}

			// Danfe
			if (generationMode == InvoiceGenerationModeEnum.Automatically)
			{
				invoice.Danfe = ValidateDanfeData(invoice);
			}

			// The state filter keeps rows with no state or with the client's state. It is skipped
			// for NFC-e, for exterior invoices and when no client address code was found.
			if (invoiceModel != InvoiceModelEnum.NFCe && !invoice.IsExterior)
			{
				if (!invoice.IsExterior && addressCodeClient != null)
				{
					taxMatrix = taxMatrix.Where(a => a.StateID == null || a.StateID == addressCodeClient._id_state).ToList();
				}
			}

			// Both bounds of the validity window are inclusive, and a missing bound is treated as
			// open.
			taxMatrix = taxMatrix.Where(a => !a.StartDate.HasValue || a.StartDate.Value <= installAttributes.GetNow()).ToList();
			taxMatrix = taxMatrix.Where(a => !a.EndDate.HasValue || a.EndDate.Value >= installAttributes.GetNow()).ToList();

			if (invoiceModel == InvoiceModelEnum.NFCe)
			{
				// For NFC-e only ICMS rows whose CST parses to 0, 20, 40, 41, 60, 90, 102, 103,
				// 300, 400 or 500 are kept, and IPI and ISSQN rows are removed. Candidates are
				// copied with ToList before removal, so the matrix isn't changed while it is being
				// enumerated.
				taxMatrix.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS && Parser.ToInt32(x.TaxCstCode) != 00
					&& Parser.ToInt32(x.TaxCstCode) != 20 && Parser.ToInt32(x.TaxCstCode) != 90 && Parser.ToInt32(x.TaxCstCode) != 40
					&& Parser.ToInt32(x.TaxCstCode) != 41 && Parser.ToInt32(x.TaxCstCode) != 60
					&& Parser.ToInt32(x.TaxCstCode) != 102 && Parser.ToInt32(x.TaxCstCode) != 103
					&& Parser.ToInt32(x.TaxCstCode) != 300 && Parser.ToInt32(x.TaxCstCode) != 400 && Parser.ToInt32(x.TaxCstCode) != 500).ToList().ForEach(x =>
					{
						taxMatrix.Remove(x);
					});

				taxMatrix.Where(x => x.TaxTributeID == (int)EnumTaxTribute.IPI || x.TaxTributeID == (int)EnumTaxTribute.ISSQN || x.TaxTributeID == (int)EnumTaxTribute.ISSQN).ToList().ForEach(x =>
				{
					taxMatrix.Remove(x);
				});
			}

			// The same CST whitelist, plus 900, applies to Legal persons, to contributor type 3
			// (or none), and to individual consumers.
			if (invoice.PersonInvoice.PersonEntityType == PersonEntityTypesEnum.Legal || (invoice.IcmsContributorTypeID ?? 3) == 3 || (invoice.PersonInvoice.PersonEntityType == PersonEntityTypesEnum.Individual && invoice.IsConsumer == 1))
			{
				taxMatrix.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS && Parser.ToInt32(x.TaxCstCode) != 00
					&& Parser.ToInt32(x.TaxCstCode) != 20 && Parser.ToInt32(x.TaxCstCode) != 90 && Parser.ToInt32(x.TaxCstCode) != 40
					&& Parser.ToInt32(x.TaxCstCode) != 41 && Parser.ToInt32(x.TaxCstCode) != 60
					&& Parser.ToInt32(x.TaxCstCode) != 102 && Parser.ToInt32(x.TaxCstCode) != 103
					&& Parser.ToInt32(x.TaxCstCode) != 300 && Parser.ToInt32(x.TaxCstCode) != 400 && Parser.ToInt32(x.TaxCstCode) != 500
					&& Parser.ToInt32(x.TaxCstCode) != 900).ToList().ForEach(x =>
					{
						taxMatrix.Remove(x);
					});
			}

			// Discount distribution runs on the full item list, before the service filter below
			// removes any items.
			if (order.TotalDiscount != null && order.TotalDiscount > 0)
			{
				DistributeOrderDiscount(order);
			}

			// Computed before the filter, because the filter strips services from every model
			// except NFS-e, and the duplicate split below depends on this flag.
			bool orderHasService = order.Items.Exists(p => p.IsService.GetValueOrDefault() > 0);

			if (invoiceModel != InvoiceModelEnum.NFSe)
			{
				order.Items = order.Items.Where(a => a.IsService.GetValueOrDefault() == 0).ToList();
			}
			else
			{
				order.Items = order.Items.Where(a => a.IsService.GetValueOrDefault() == 1).ToList();
			}

			var invoiceCfopUsedAtdptRtrn = "";

			if (invoice.InvoiceModel == (int)InvoiceModelEnum.CTe)
			{
				invoiceCfopUsedAtdptRtrn = invoice.Items[0].TaxCfopCode;
			}

			// Items are always rebuilt from the order; the loop below only carries over selected
			// fields from the previous items.
			var invoiceItemList = BuildInvoiceItemList(company, order, transactionNatureTaxCFOP, listTransactionNatureTaxCFOPItem, listTaxIBPT, invoiceModel, (InvoiceOriginEnum)invoice.OriginID, invoiceCfopUsedAtdptRtrn);

			// Maintain TaxCfopID in items from Fulfillment
			if (origin != InvoiceOriginEnum.Fulfillment && invoice.Items != null && invoice.Items.Count > 0)
			{
				foreach (InvoiceItem item in invoiceItemList)
				{
					InvoiceItem existingItem = invoice.Items.Where(x => x.OriginKey == item.OriginKey).FirstOrDefault();

					if (existingItem != null)
					{
						item.PurchaseOrderItemNumber = existingItem.PurchaseOrderItemNumber;
						item.PurchaseOrderNumber = existingItem.PurchaseOrderNumber;
						if (item.TaxCfopID != null)
						{
							item.TaxCfopCode = existingItem.TaxCfopCode;
							item.TaxCfopID = existingItem.TaxCfopID;
							item.IsCfopST = invoice.Items.Where(x => x.ItemID == item.ItemID).FirstOrDefault().IsCfopST;
						}
					}
				}
			}

			invoice.Items = invoiceItemList;

			if (invoiceModel != InvoiceModelEnum.NFSe)
			{
				// Outside NFS-e every item needs a CFOP code; the first item without one aborts
				// the build.
				InvoiceItem invoiceItem = invoice.Items.FirstOrDefault(x => String.IsNullOrEmpty(x.TaxCfopCode));
				if (invoiceItem != null)
				{
					throw new Exception(string.Format("Natureza de Operação \"{0}\" contém uma CFOP não suportada. Favor entrar em contato com o suporte. Informações: TaxCfopID = {1}", invoice.TransactionNature.Code, invoiceItem.TaxCfopID));
				}
			}

			//verificando se existe um CFOP de devolução na lista de itens.
			List<ITransactionNatureTaxCfopInvoice> cfopsDevolucao = listTransactionNatureTaxCFOP.Where(x => x.IsDevolutionCFOP).ToList();
			// The purpose becomes 4 when any item's CFOP code matches a devolution CFOP from the
			// list. Complementary and adjust flags then override it in that order, so adjust (3)
			// wins over complementary (2).
			bool TargetIssueCodeIs4 = invoice.Items.Any(x => cfopsDevolucao.Count(y => y.TaxCfopCode == x.TaxCfopCode) > 0);

			if (TargetIssueCodeIs4)
			{
				invoice.TargetIssueCode = "4";
			}
			else
			{
				invoice.TargetIssueCode = "1";
			}

			if (invoice.IsComplementary) { invoice.TargetIssueCode = "2"; }

			if (invoice.IsAdjust) { invoice.TargetIssueCode = "3"; }

			if (invoiceModel != InvoiceModelEnum.NFSe)
			{
				emissionCode = 0;
			}
			if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFe)
			{
				//regra para identificar caso a nota seja: interna e Não contribuinte, localiza se existe a mesma na Matrix.
				if (invoice.IcmsContributorTypeID != null && invoice.IcmsContributorTypeID == 3 && invoice.CompanyFatAddress.StateUF != invoice.BillingAddress.State && invoice.IsConsumer == 1 && !invoice.IsExterior)
				{
					if (taxMatrix.Any(x => x.NotTaxPayer != null && x.NotTaxPayer == 1 && x.StateName == invoice.BillingAddress.State && x.TaxTributeID == (int)EnumTaxTribute.ICMS
											   && (x.InHomologation.GetValueOrDefault() == invoice.InHomologation.GetValueOrDefault())) == false)
					{
						throw new InvalidOperationException("Para operações interestaduais com consumidor final não contribuinte do ICMS é necessário criar uma regra fiscal com as informações específicas" + (invoice.InHomologation.GetValueOrDefault() ? " em Homologação.<br><br>" : ".<br><br>"));
					}

					//removendo todas as combinaçoes que não possuem, is tax payer = 1 e tributo = 1
					for (int i = taxMatrix.Count; i > 0; i--)
					{
						if (taxMatrix[i - 1].TaxTributeID == (int)EnumTaxTribute.ICMS)
						{
							if (taxMatrix[i - 1].NotTaxPayer != null && taxMatrix[i - 1].NotTaxPayer == 1 && taxMatrix[i - 1].StateName == invoice.BillingAddress.State && taxMatrix[i - 1].TaxTributeID == (int)EnumTaxTribute.ICMS)
							{
								continue;
							}
							else
							{
								taxMatrix.Remove(taxMatrix[i - 1]);
							}
						}
					}
				}
			}

			// Any negative rate, ICMS share or destination basis on any item stops the build.
			if (invoice.Items.Count(item => item.InvoiceItemTaxList.Count(tax => tax.Tax < 0 || tax.SenderIcms < 0 || tax.ReceiverIcms < 0 || tax.BasisDestinationCalculation < 0) > 0) > 0)
			{
				throw new InvalidOperationException("Verifique as alíquotas cadastradas em sua matriz fiscal.");
			}

			invoice.Payments = new List<InvoicePayment>();
			// Devolution invoices carry no payments or duplicates. Otherwise each payment's value
			// is multiplied by CreditDebitMultiplier, or by 1 when it is null.
			if (!TargetIssueCodeIs4)
			{
				foreach (OrderPayment payment in order.Payments)
				{
					InvoicePayment invoicePayment = new InvoicePayment();
					if (payment.PaymentTypeName != null)
					{
						invoicePayment.Name = payment.PaymentTypeName.RemoveSpecialCharacters(false, true, false, false).Trim(); //Forma de Pagamento - Nome do meio de pagamento
					}

					if (payment.PaymentTypeID != 0)
					{
						invoicePayment.PaymentTypeID = payment.PaymentTypeID;
					}

					invoicePayment.Value = payment.Value * (payment.CreditDebitMultiplier ?? 1);

					invoice.Payments.Add(invoicePayment);
				}

				// NF-e duplicates are made for more than one payment, or for a single payment
				// dated after the issue day. Descriptions read like "00042-0", "00042-1" from the
				// invoice number and the index.
				if (invoiceModel == InvoiceModelEnum.NFe && (order.Payments.Count > 1 || (order.Payments.Count == 1 && order.Payments[0].PaymentDate.Date > invoice.IssueDate.Value.Date)))
				{
					// Vencimento = pagamento
					invoice.Duplicates = new List<InvoiceDuplicate>();
					if (!orderHasService)
					{
						for (int i = 0; i < order.Payments.Count; i++)
						{
							OrderPayment payment = order.Payments[i];
							InvoiceDuplicate duplicate = new InvoiceDuplicate();
							duplicate.Description = string.Format("{0}-{1}", (invoice.InvoiceNumber ?? 0).ToString("00000"), i);
							duplicate.ExpireDate = payment.PaymentDate;
							duplicate.Value = Math.Round(payment.Value, 2);
							invoice.Duplicates.Add(duplicate);
						}
					}
					else
					{
						// With services in the order, the non-service value (items rounded to
						// cents, plus shipping and general taxes, minus item discounts) is split
						// evenly. If that value is below 1, the duplicate list stays empty.
						double orderValue = order.Items.Where(x => x.IsService == 0).Sum(x => Math.Round((x.Value * x.Amount) * Math.Pow(10, 2), MidpointRounding.AwayFromZero) / Math.Pow(10, 2))
							+ order.Shipping.GetValueOrDefault(0)
							+ order.GeneralTaxes.GetValueOrDefault(0);

						double orderDiscountValue = order.Items.Where(x => x.IsService == 0).Sum(x => Math.Round((x.Discount) * Math.Pow(10, 2), MidpointRounding.AwayFromZero) / Math.Pow(10, 2));

						if (orderValue >= 1)
						{
							if (orderDiscountValue > 0)
							{
								orderValue = orderValue - orderDiscountValue;
							}

							double paymentValueDivided = Math.Round(orderValue / order.Payments.Count, 2);
							// The rounding remainder goes to the first duplicate. For example,
							// 100.00 over 3 gives 33.33 each and 33.34 first.
							double paymentValueFirst = Math.Round(paymentValueDivided + Math.Round(orderValue - (paymentValueDivided * order.Payments.Count), 2), 2);

							for (int i = 0; i < order.Payments.Count; i++)
							{
								OrderPayment payment = order.Payments[i];
								InvoiceDuplicate duplicate = new InvoiceDuplicate();
								duplicate.Description = string.Format("{0}-{1}", (invoice.InvoiceNumber ?? 0).ToString("00000"), i);
								duplicate.ExpireDate = payment.PaymentDate;
								duplicate.Value = Math.Round(i == 0 ? paymentValueFirst : paymentValueDivided, 2);
								invoice.Duplicates.Add(duplicate);
							}
						}
					}
				}
				else if (invoiceModel == InvoiceModelEnum.NFCe)
				{
					// NFC-e is always treated as a consumer sale with shipping type 82, and
					// unsaved invoices also get code 9.
					invoice.IsConsumer = 1;
					invoice.PersonInvoice.IsConsumer = true;
					invoice.InvoiceCarrier.ShippingTypeID = 82; //Shipping Free
					if (invoice.InvoiceID < 1) { invoice.InvoiceCarrier.ShippingTypeCode = "9"; }
				}
			}

			double FinalBillValue = 0;
			double FinalBillDiscount = 0; // apenas o rateio dos itens
			double FinalBillOriginalValue = 0;
			double roundedBillValue = 0;
			double multiplier = Math.Pow(10, 2);
			// Each item total is parsed to decimal from its text and rounded to cents away from
			// zero, for example 10.005 to 10.01. If the text doesn't parse, the item adds 0.
			foreach (InvoiceItem item in invoiceItemList)
			{
				roundedBillValue = item.Total;
				decimal FinalBillOriginal = 0;
				decimal.TryParse(roundedBillValue.ToString(), out FinalBillOriginal);
				FinalBillOriginalValue += (double)((Math.Round(FinalBillOriginal * (decimal)multiplier, MidpointRounding.AwayFromZero) / (decimal)multiplier));
				FinalBillDiscount += item.Discount;
			}
			// Approximate taxes are percentages of each item's total. For example, a total of 200
			// at 13.45 percent federal adds 26.90.
			invoice.FederalTax = Math.Round(invoiceItemList.Sum(x => x.Total * x.FederalTax / 100), 2);
			invoice.ImportTax = Math.Round(invoiceItemList.Sum(x => x.Total * x.ImportTax / 100), 2);
			invoice.StateTax = Math.Round(invoiceItemList.Sum(x => x.Total * x.StateTax / 100), 2);
			invoice.MunicipalTax = Math.Round(invoiceItemList.Sum(x => x.Total * x.MunicipalTax / 100), 2);

			if (listTaxIBPT.Count > 0)
			{
				// The source text comes from the first IBPT row only.
				invoice.IbptSource = string.Format("{0} {1}", listTaxIBPT.First().Source, listTaxIBPT.First().Key);
			}

			// Calculation of totals
			invoice.ProductTotal = (double)invoiceItemList.Where(x => x.IsService == 0).Sum(x => Math.Round((decimal)x.Value * (decimal)x.Amount * (decimal)multiplier, MidpointRounding.AwayFromZero) / (decimal)multiplier);
			invoice.ServiceTotal = (double)invoiceItemList.Where(x => x.IsService == 1).Sum(x => Math.Round((decimal)x.Value * (decimal)x.Amount * (decimal)multiplier, MidpointRounding.AwayFromZero) / (decimal)multiplier);
			invoice.Discount = Math.Round(FinalBillDiscount, 2);
			invoice.Shipping = Math.Round(invoice.Items.Sum(x => x.Shipping.GetValueOrDefault(0)), 2);
			invoice.GeneralTaxes = invoiceItemList.Sum(x => x.GeneralTaxes.GetValueOrDefault(0));
			invoice.Insurance = Math.Round(invoiceItemList.Sum(x => x.Insurance.GetValueOrDefault(0)), 2);
			// Total is original value plus shipping, general taxes and insurance, minus discount;
			// NFS-e then drops shipping and taxes and uses service total minus discount.
			invoice.Total = Math.Round(FinalBillOriginalValue + invoice.Shipping + invoice.GeneralTaxes + invoice.Insurance - invoice.Discount, 2);
			invoice.BillValue = Math.Round(FinalBillOriginalValue - FinalBillDiscount, 2);
			invoice.BillOriginalValue = Math.Round(FinalBillOriginalValue, 2);
			invoice.BillDiscount = Math.Round(FinalBillDiscount, 2);
			invoice.AdditionalInformation = additionalInformation;

			if (invoiceModel == InvoiceModelEnum.NFSe)
			{
				invoice.Shipping = 0;
				invoice.GeneralTaxes = 0;
				invoice.Total = Math.Round(invoice.ServiceTotal - invoice.Discount, 2);
			}

			// Payment Adjust - O sistema ajusta o valor total do pagamento para bater com o total da nota
			double invoicePaymentsTotal = invoice.Payments.Sum(x => x.Value);
			// Verificar se os valores estao iguais
			if (invoice.Total != Math.Round(invoicePaymentsTotal, 2))
			{
				// Payments are scaled by the ratio of invoice total to payment total. For example,
				// 60 and 30 against a total of 100 become 66.67 and 33.33.
				double valueDifference = invoice.Total / invoicePaymentsTotal;
				for (int i = 0; i < invoice.Payments.Count; i++)
				{
					invoice.Payments[i].Value = Math.Round(invoice.Payments[i].Value * valueDifference, 2);
				}
			}
			double invoicePaymentsTotalAfterTreatment = invoice.Payments.Sum(x => x.Value);
			// A positive cent gap left by rounding goes to the first payment, and an overshoot is
			// left as it is.
			double lastValueToAdjust = Math.Round(invoice.Total - invoicePaymentsTotalAfterTreatment, 2);
			if (lastValueToAdjust > 0 && invoice.Payments.Count > 0)
			{
				invoice.Payments[0].Value += lastValueToAdjust;
			}

			if (invoiceModel == InvoiceModelEnum.NFe || invoiceModel == InvoiceModelEnum.NFCe)
			{
				// Cast throws InvalidCastException if any element isn't a
				// FiscalInvoiceDownloadAllowed.
				invoice.InvoiceDownloadAllowedList = allowedInvoiceDownloadList.Cast<FiscalInvoiceDownloadAllowed>().ToList();
			}

			debugLog.WriteInvoiceState(MethodBase.GetCurrentMethod(), "invoice", invoice);

			// Add IE contributor type definition in person object
			invoice.PersonInvoice.IcmsContributorTypeID = invoice.IcmsContributorTypeID ?? 3;

			// The returnAccessKey argument is used only when the order has no key of its own; a
			// key on the order was already applied earlier.
			if ((!string.IsNullOrEmpty(returnAccessKey)) && (string.IsNullOrEmpty(order.ReturnAccessKey)))
			{
				invoice.ReturnAccessKey = returnAccessKey;
			}

			// These CT-e and homologation flags are copied from the order last, after the print
			// orientation and tax-matrix steps have read the invoice's previous values.
			invoice.InHomologation = order.InHomologation;
			invoice.IsGlobalizedCTe = order.IsGlobalizedCTe;
			invoice.IsMultipleRecipients = order.IsMultipleRecipients;
			invoice.IsMultipleSenders = order.IsMultipleSenders;
			invoice.IsSubstitutionCTe = order.IsSubstitutionCTe;
			invoice.SubstitutionAccessKey = order.SubstitutionAccessKey;
			invoice.IsComplementaryCTe = order.IsComplementaryCTe;
			invoice.ComplementaryCTeAccessKey = order.ComplementaryCTeAccessKey;
			return invoice;
		}
	}
}
