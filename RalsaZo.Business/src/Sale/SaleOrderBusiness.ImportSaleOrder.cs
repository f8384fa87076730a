/*
 * Builds a sale order from an NF-e invoice XML, given as a string or a stream, and returns it
 * without storing the order itself. Along the way it writes the import transaction nature, any
 * missing CFOP links and the customer record. The document is parsed and checked for its required
 * groups. Small lookup lambdas then project it into one anonymous object whose product, det and
 * tax lists are matched by position. The issuer CNPJ must equal the configured company CNPJ, and
 * an invoice already tied to orders is refused. The customer is found by masked CPF/CNPJ or
 * created, and each product is matched by barcode and sent to order items, expanded into composite
 * components, or kept as an imported item.
 */
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Sale;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using System.IO;
using RalsaZo.Models;
using RalsaZo.Models.Location;
using RalsaZo.Models.Financial;
using Microsoft.Extensions.Logging;
using System.Xml.Linq;
using RalsaZo.Models.Tax;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Location;
using RalsaZo.Business.Tax;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Sale
{
    public partial class SaleOrderBusiness
    {
        /// <summary>
        /// Cria um novo pedido através do arquivo XML da NFe (<paramref name="stream"/>).
        /// Utilizado para integrar as notas emitidas pela empresa ao sistema automaticamente.
        /// </summary>
        /// <param name="stream">Stream contendo o XML.</param>
        public SaleOrder ImportSaleOrder(Stream stream = null, string invoiceXml = "")
        {
            // Stays null only when reading or parsing fails, and the catch below then throws, so
            // every later use sees a parsed document.
            XDocument xmlDocument = null;
            // The configured company's Cnpj is compared with the invoice issuer further down.
            var company = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            try
            {
                // A non-empty invoiceXml takes precedence and the stream is ignored; the stream is
                // read only when the string is null or empty.
                if (string.IsNullOrEmpty(invoiceXml))
                {
                    // Rewinding lets a stream the caller has already read be read again from its
                    // start; this needs a seekable stream, and a null stream throws here and is
                    // turned into the generic exception by the catch.
                    stream.Seek(0, SeekOrigin.Begin);
                    // The whole stream is read into memory and trimmed, so leading whitespace
                    // before the XML declaration does not make XDocument.Parse fail.
                    invoiceXml = new StreamReader(stream).ReadToEnd().Trim();
                }
                xmlDocument = XDocument.Parse(invoiceXml);
            }
            catch (Exception ex)
            {
                // Whatever the original exception type, callers receive a plain Exception with the
                // inner message appended.
                throw new Exception($"Erro ao converter o arquivo zip -- {ex.Message}");
            }

            // Matching uses local names only, so namespace prefixes do not matter. infNFe must
            // hold ide, emit and dest, emit and dest must carry their address groups, some det
            // must hold prod and imposto, and total must hold ICMSTot. Optional groups such as
            // entrega and cobr are not required. If any of these is missing, the import stops
            // before any data is read.
            if (!xmlDocument.Descendants().Any(x => x.Name.LocalName == "infNFe")
                || !xmlDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide")
                || !xmlDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit")
                || !xmlDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "emit" && x.Name.LocalName == "enderEmit")
                || !xmlDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest")
                || !xmlDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "dest" && x.Name.LocalName == "enderDest")
                || !xmlDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod")
                || !xmlDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto")
                || !xmlDocument.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot"))
                throw new InvalidOperationException("O XML utilizado para importação não possui formato válido.");

            // Each helper takes the first child with the given local name; getString turns a
            // missing tag into an empty string, so absent optional tags such as CPF or xCpl read
            // as "" rather than null.
            var getString = new Func<IEnumerable<XElement>, string, string>((elements, name) =>
            {
                if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                    return "";
                return elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            });
            var getDateTime = new Func<IEnumerable<XElement>, string, DateTime>((elements, name) =>
            {
                // A missing or empty date falls back to today's date; a present value goes through
                // Convert.ToDateTime, which uses the current culture and throws on text it cannot
                // parse.
                if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value))
                    return DateTime.Today;
                return Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            });
            var getDouble = new Func<IEnumerable<XElement>, string, double>((elements, name) =>
            {
                // A missing tag yields 0, so absent optional amounts such as vDesc or vIPI add
                // nothing to later sums; a tag that is present but empty still reaches the
                // conversion, which throws.
                if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                    return Convert.ToDouble(0);
                // Any comma is swapped for a dot before parsing with the invariant culture, so the
                // value reads the same whatever the machine's culture.
                return Convert.ToDouble(elements.FirstOrDefault(x => x.Name.LocalName == name).Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            });
            // A missing tag yields 0. Present text is parsed as an integer, so a code written 0102
            // reads as 102, and ToString("0000") later restores the four digits.
            var getInt = new Func<IEnumerable<XElement>, string, int>((elements, name) =>
            {
                if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                    return Convert.ToInt32(0);
                return Convert.ToInt32(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            });

            // Each section is projected once into one anonymous object. Single groups use
            // FirstOrDefault, and lists keep document order, which is what lets products, det and
            // fiscal be matched by the same index in the item loop.
            var xml = new
            {
                ide = (from ide in xmlDocument.Descendants()
                       where ide.Parent != null && ide.Parent.Name.LocalName == "infNFe" && ide.Name.LocalName == "ide"
                       select new
                       {
                           // nNF and serie are kept as text; nNF is parsed to an integer only for
                           // the duplicate-import lookup.
                           NumNF = getString(ide.Elements(), "nNF"),
                           NumSerie = getString(ide.Elements(), "serie"),
                           CreationDate = getDateTime(ide.Elements(), "dhEmi"),
                           DeliveryDate = getDateTime(ide.Elements(), "dhSaiEnt"),
                           NatOp = getString(ide.Elements(), "natOp"),
                           Model = getString(ide.Elements(), "mod")
                       }).FirstOrDefault(),
                company = (from emit in xmlDocument.Descendants()
                           where emit.Parent != null && emit.Parent.Name.LocalName == "infNFe" && emit.Name.LocalName == "emit"
                           let ender = emit.Elements().Where(x => x.Name.LocalName == "enderEmit").Elements()
                           select new
                           {
                               // The issuer check below passes only when this raw CNPJ text equals
                               // the configured CNPJ after cleaning, so the XML value has to hold
                               // exactly the same characters.
                               CNPJ = getString(emit.Elements(), "CNPJ"),
                               CPF = getString(emit.Elements(), "CPF"),
                               Name = getString(emit.Elements(), "xNome"),
                               FantasyName = getString(emit.Elements(), "xFant"),
                               IE = getString(emit.Elements(), "IE"),
                               Address = new
                               {
                                   Street = getString(ender, "xLgr"),
                                   Number = getString(ender, "nro"),
                                   Complement = getString(ender, "xCpl"),
                                   Neighborhood = getString(ender, "xBairro"),
                                   City = getString(ender, "xMun"),
                                   State = getString(ender, "UF"),
                                   ZipCode = getString(ender, "CEP"),
                                   Country = getString(ender, "xPais"),
                                   Phone = getString(ender, "fone")
                               }
                           }).FirstOrDefault(),
                client = (from dest in xmlDocument.Descendants()
                          where dest.Parent != null && dest.Parent.Name.LocalName == "infNFe" && dest.Name.LocalName == "dest"
                          let ender = dest.Elements().Where(x => x.Name.LocalName == "enderDest").Elements()
                          select new
                          {
                              // Recipient data feeds the duplicate-import lookup, the customer
                              // search and the saved customer record.
                              CNPJ = getString(dest.Elements(), "CNPJ"),
                              CPF = getString(dest.Elements(), "CPF"),
                              Name = getString(dest.Elements(), "xNome"),
                              IE = getString(dest.Elements(), "IE"),
                              Address = new
                              {
                                  Street = getString(ender, "xLgr"),
                                  Number = getString(ender, "nro"),
                                  Complement = getString(ender, "xCpl"),
                                  Neighborhood = getString(ender, "xBairro"),
                                  City = getString(ender, "xMun"),
                                  State = getString(ender, "UF"),
                                  ZipCode = getString(ender, "CEP"),
                                  Country = getString(ender, "xPais"),
                                  Phone = getString(ender, "fone")
                              },
                              email = getString(dest.Elements(), "email")
                          }).FirstOrDefault(),
                delivery = (from entrega in xmlDocument.Descendants()
                            where entrega.Parent != null && entrega.Parent.Name.LocalName == "infNFe" && entrega.Name.LocalName == "entrega"
                            select new
                            {
                                CNPJ = getString(entrega.Elements(), "CNPJ"),
                                CPF = getString(entrega.Elements(), "CPF"),
                                Street = getString(entrega.Elements(), "xLgr"),
                                Number = getString(entrega.Elements(), "nro"),
                                Complement = getString(entrega.Elements(), "xCpl"),
                                Neighborhood = getString(entrega.Elements(), "xBairro"),
                                City = getString(entrega.Elements(), "xMun"),
                                State = getString(entrega.Elements(), "UF")
                            }).FirstOrDefault(),
                det = (from det in xmlDocument.Descendants()
                       where det.Parent != null && det.Parent.Name.LocalName == "infNFe" && det.Name.LocalName == "det"
                       select new { nItem = Convert.ToInt32(det.Attribute("nItem").Value) }).ToList(),
                products = (from prod in xmlDocument.Descendants()
                            where prod.Parent != null && prod.Parent.Name.LocalName == "det" && prod.Name.LocalName == "prod"
                            select new
                            {
                                // One entry per prod in document order. Code repeats cEAN and is
                                // the first key for the barcode lookup, with cProd as fallback.
                                // Both qCom and qTrib are kept because composite items choose
                                // between them.
                                cProd = getString(prod.Elements(), "cProd"),
                                cEAN = getString(prod.Elements(), "cEAN"),
                                Description = getString(prod.Elements(), "xProd"),
                                CFOP = getInt(prod.Elements(), "CFOP"),
                                Unit = getString(prod.Elements(), "uCom"),
                                Quantity = getDouble(prod.Elements(), "qCom"),
                                NCM = getString(prod.Elements(), "NCM"),
                                CostValue = getDouble(prod.Elements(), "vUnCom"),
                                TotalValue = getDouble(prod.Elements(), "vProd"),
                                DiscountValue = getDouble(prod.Elements(), "vDesc"),
                                Code = getString(prod.Elements(), "cEAN"),
                                CEST = getString(prod.Elements(), "CEST"),
                                QuantityTrib = getDouble(prod.Elements(), "qTrib"),
                                UnitValueTrib = getDouble(prod.Elements(), "vUnTrib"),
                                UnitTrib = getString(prod.Elements(), "uTrib")
                            }).ToList(),
                fiscal = (from fisc in xmlDocument.Descendants()
                          where fisc.Parent != null && fisc.Parent.Name.LocalName == "det" && fisc.Name.LocalName == "imposto"
                          select new
                          {
                              // Descendants rather than Elements is used because orig sits inside
                              // a nested tax group under imposto; a missing orig or vIPI yields 0.
                              Origin = getInt(fisc.Descendants(), "orig"),
                              IPI = getDouble(fisc.Descendants(), "vIPI"),
                          }).ToList(),
                duplicates = (from dup in xmlDocument.Descendants()
                              where dup.Parent != null && dup.Parent.Name.LocalName == "cobr" && dup.Name.LocalName == "dup"
                              select new
                              {
                                  // Each cobr/dup becomes one installment, and its label carries
                                  // the nDup text exactly as written in the XML.
                                  Date = getDateTime(dup.Elements(), "dVenc"),
                                  Value = getDouble(dup.Elements(), "vDup"),
                                  ImportedAux = "IMPORTAÇÃO DE XML - PARCELA " + getString(dup.Elements(), "nDup"),
                              }).ToList(),
                totals = (from tot in xmlDocument.Descendants()
                          where tot.Parent != null && tot.Parent.Name.LocalName == "total" && tot.Name.LocalName == "ICMSTot"
                          select new
                          {
                              // First() would throw without ICMSTot, which the structural check
                              // already rules out. vProd plus vIPI later forms the order subtotal,
                              // and vST, vFCPST, vII, vSeg and vOutro form GeneralTaxes.
                              Discount = getDouble(tot.Elements(), "vDesc"),
                              Product = getDouble(tot.Elements(), "vProd"),
                              Shipping = getDouble(tot.Elements(), "vFrete"),
                              Insurance = getDouble(tot.Elements(), "vSeg"),
                              Others = getDouble(tot.Elements(), "vOutro"),
                              ICMSST = getDouble(tot.Elements(), "vST"),
                              FCPST = getDouble(tot.Elements(), "vFCPST"),
                              II = getDouble(tot.Elements(), "vII"),
                              IPI = getDouble(tot.Elements(), "vIPI"),
                              Total = getDouble(tot.Elements(), "vNF")
                          }).First()
            };

            // Without dup entries, a single installment for the whole invoice total, due on the
            // issue date, is added. The Add compiles because the new anonymous object has the same
            // property names, types and order as the projected ones, so it shares their type.
            if (xml.duplicates.Count < 1)
                xml.duplicates.Add(new { Date = xml.ide.CreationDate, Value = xml.totals.Total, ImportedAux = "IMPORTAÇÃO DE XML - PARCELA UNICA" });

            // Throws when the issuer CNPJ is empty or differs from the company CNPJ passed through
            // RemoveSpecialCharacters, so an issuer identified only by CPF cannot be imported.
            if (!string.IsNullOrEmpty(xml.company.CNPJ) && xml.company.CNPJ != RalsaZo.Library.Text.RemoveSpecialCharacters(company.Cnpj, false, true, false, false, "")
                || string.IsNullOrEmpty(xml.company.CNPJ))
                throw new InvalidOperationException("Empresa difere do emitente do XML.");

            // Verifica se o tipo de transação de importação existe, caso não exista ela é criada
            var transactionNatureImport = new TransactionNatureBusiness(installAttributes, logger).List().FirstOrDefault(x => x.Code == "IMP");
            // The created nature is inactive, marked as system and set to the entry operation
            // type; the id returned by Insert is kept so the record can be reloaded.
            if (transactionNatureImport == null)
            {
                transactionNatureImport = new TransactionNature()
                {
                    Code = "IMP",
                    Name = "IMPORTAÇÃO XML",
                    Description = "Importação de XML",
                    OperationTypeID = (int)TaxOperationTypeEnum.Entrada,
                    OperationType = "Entrada",
                    IsActive = false,
                    ActiveValue = "Não",
                    IsWithinState = false,
                    IsOwnEmitter = false,
                    IsSystem = true,
                    Origin = 0
                };
                transactionNatureImport.TransactionNatureID = new TransactionNatureDataAccess(installAttributes, logger).Insert(transactionNatureImport, null);
            }
            // Reloaded in both cases so that CfopList is filled, which the next check reads.
            transactionNatureImport = new TransactionNatureBusiness(installAttributes, logger).Get(transactionNatureImport.TransactionNatureID);
            // Only the first product's CFOP is linked to the import nature. When it is missing, it
            // is looked up in the full CFOP table and linked, and a code absent from that table
            // aborts the import.
            if (transactionNatureImport.CfopList.FirstOrDefault(x => x.TaxCfop.Code == xml.products.FirstOrDefault().CFOP.ToString("0000")) == null)
            {
                var taxCfop = new TaxCfopBusiness(installAttributes, logger).List(null, null, null).FirstOrDefault(x => x.Code == xml.products.FirstOrDefault().CFOP.ToString("0000"));
                if (taxCfop != null)
                {
                    TransactionNatureCfop transactionNatureCfop = new TransactionNatureCfop()
                    {
                        TaxCfopID = taxCfop.TaxCfopID,
                        TransactionNatureID = transactionNatureImport.TransactionNatureID,
                        TransactionNatureName = transactionNatureImport.Name,
                        IsMain = false,
                        InstallID = installAttributes.ClientId
                    };
                    transactionNatureCfop.TransactionNatureCfopID = new TransactionNatureDataAccess(installAttributes, logger).CfopAdd(transactionNatureCfop);
                }
                else
                    throw new InvalidOperationException("Não foi possível encontrar a CFOP do primeiro item - CFOP: " + xml.products.FirstOrDefault().CFOP.ToString());
            }
            // Orders already matching the recipient name, issue date, invoice number, series and
            // document (CPF first, else CNPJ) block the import; int.Parse throws if nNF is empty
            // or not numeric.
            var oldOrders = new SaleOrderDataAccess(installAttributes, logger).ListSummaryByClientInvoice(xml.client.Name, xml.ide.CreationDate, int.Parse(xml.ide.NumNF), xml.ide.NumSerie,
                !string.IsNullOrEmpty(xml.client.CPF) ? xml.client.CPF : xml.client.CNPJ);
            if (oldOrders.Count > 0)
            {
                StringBuilder ordersIds = new StringBuilder();
                // With two earlier orders 7 and 9, the plural prefix is followed by "7, 9"; with
                // one order, only its id follows the singular prefix.
                ordersIds.Append(oldOrders.Count > 1 ? " e gerou os Pedidos de Venda de números " : "e gerou o Pedido de Venda de número ");
                for (int i = 0; i < oldOrders.Count; i++)
                {
                    ordersIds.AppendFormat(i > 0 ? ", {0}" : "{0}", oldOrders[i].SaleOrderID);
                }
                throw new InvalidOperationException("O XML já foi importado " + ordersIds.ToString());
            }

            Models.Person.Client currentClient = null;
            var clientDataAccess = new ClientDataAccess(installAttributes, logger);
            string strCpfCnpj = "";
            // Here CNPJ is tried before CPF. The digits are parsed as an unsigned number and
            // reformatted into the masked form searched by the customer autocomplete, and the
            // fixed-width pattern restores leading zeros lost in parsing. Non-digit text makes
            // Convert.ToUInt64 throw.
            if (!string.IsNullOrEmpty(xml.client.CNPJ))
                strCpfCnpj = Convert.ToUInt64(xml.client.CNPJ).ToString(@"00\.000\.000\/0000\-00");
            else if (!string.IsNullOrEmpty(xml.client.CPF))
                strCpfCnpj = Convert.ToUInt64(xml.client.CPF).ToString(@"000\.000\.000\-00");
            // The first autocomplete hit is taken as the existing customer.
            currentClient = new ClientBusiness(installAttributes, logger).Autocomplete(strCpfCnpj).FirstOrDefault();
            // A customer found by the search is reloaded in full by id before its fields are
            // overwritten.
            if ((currentClient?.ClientID ?? 0) != 0)
                currentClient = new ClientBusiness(installAttributes, logger).Get(currentClient?.ClientID ?? 0);

            // With no match, a fresh customer object is built for the Save call below.
            if (currentClient == null)
                currentClient = new Models.Person.Client();

            // CPF takes precedence here: a recipient with a CPF is stored as an individual;
            // otherwise it is stored as a legal entity, and Cnpj is set only when present.
            if (!string.IsNullOrEmpty(xml.client.CPF))
            {
                currentClient.PersonEntityType = Models.Person.PersonEntityTypesEnum.Individual;
                currentClient.Cpf = xml.client.CPF.FormatCpf();
            }
            else
            {
                currentClient.PersonEntityType = Models.Person.PersonEntityTypesEnum.Legal;
                if (!string.IsNullOrEmpty(xml.client.CNPJ))
                    currentClient.Cnpj = xml.client.CNPJ.FormatCnpj();
            }

            // XML values overwrite what an existing customer held; email and IE become "" when
            // their tags are absent.
            currentClient.ClientTypeID = (int)ClientTypesEnum.Customer;
            currentClient.OfficialName = xml.client.Name;
            currentClient.Name = xml.client.Name;
            currentClient.Email = xml.client.email;
            currentClient.Phone = (xml.client.Address?.Phone != null) ? xml.client.Address.Phone : "";
            currentClient.Ie = xml.client.IE;

            // The address list is replaced with just the invoice address, so only that address
            // goes to Save.
            currentClient.ClientAddressList = new List<ClientAddress>();
            var address = new Models.Person.ClientAddress();
            address.Address = xml.client.Address.Street;
            address.City = xml.client.Address.City;
            address.Complement = xml.client.Address.Complement;
            address.Country = xml.client.Address.Country;
            address.Number = xml.client.Address.Number;
            address.District = xml.client.Address.Neighborhood;
            address.State = xml.client.Address.State;
            address.Zipcode = xml.client.Address.ZipCode;
            address.AddressTypeID = (int)ClientAddressTypesEnum.Residential;

            // The zipcode lookup supplies the IBGE city code; only a result with a non-empty
            // Zipcode is used, and otherwise CityIbgeCode stays unset.
            var resAddress = new LocationBusiness(installAttributes, logger).GetZipcodeAddressInfo(address.Zipcode);
            if (resAddress != null
                && !string.IsNullOrEmpty(resAddress.Zipcode))
            {
                address.CityIbgeCode = resAddress.Ibgecode;
            }

            // Runs only for a customer with a positive ClientID, so a newly built customer skips
            // the stored-address match.
            if (currentClient.ClientID.HasValue)
            {
                if (currentClient.ClientID > 0)
                {
                    var addrList = new ClientBusiness(installAttributes, logger).ClientAddressesListByPersonID(currentClient.ClientID.Value);
                    if (addrList.Any())
                    {
                        var item = addrList.FirstOrDefault(x => x.Address == address.Address && x.Number == address.Number && x.Zipcode == address.Zipcode); // Se o Endereço ja existir no banco de dados setar o Id no objeto sendo criado
                        address.AddressID = item?.AddressID;
                        address.ClientAddressID = item?.ClientAddressID;
                    }
                }
            }

            currentClient.ClientAddressList.Add(address);

            // The saved customer returned here supplies ClientID and the address list used for the
            // order.
            currentClient = new ClientBusiness(installAttributes, logger).Save(currentClient);

            var order = new Models.Sale.SaleOrder();

            order.Client = currentClient;
            order.ClientID = currentClient.ClientID ?? 0;
            order.IssueDate = xml.ide.CreationDate;
            order.DeliveryDate = xml.ide.DeliveryDate;
            // OrderByDescending on IsDefault puts a default address first, and otherwise the first
            // in list order is taken; billing and delivery get the same address.
            order.BillingAddress = order.Client.ClientAddressList.OrderByDescending(x => x.IsDefault).FirstOrDefault();
            order.BillingAddressID = order.BillingAddress.ClientAddressID ?? 0;
            order.DeliveryAddress = order.Client.ClientAddressList.OrderByDescending(x => x.IsDefault).FirstOrDefault();
            order.DeliveryAddressID = order.BillingAddress.ClientAddressID ?? 0;
            // The stored text is serialized from the parsed document, not taken from the raw input
            // string, so its formatting and XML declaration can differ from the file.
            order.InvoiceXml = xmlDocument.ToString();

            // For example, vST 2, vFCPST 1, vII 0, vSeg 3 and vOutro 4 give GeneralTaxes 10, while
            // vProd 100 and vIPI 5 give Subtotal 105; each double sum is cast to decimal.
            order.GeneralTaxes = (decimal)(xml.totals.ICMSST + xml.totals.FCPST + xml.totals.II + xml.totals.Insurance + xml.totals.Others);
            order.Total = (decimal)xml.totals.Total;
            // This discount is provisional and is set again once the product discounts have been
            // summed.
            order.GeneralDiscount = (decimal)xml.totals.Discount;
            order.Shipping = (decimal)xml.totals.Shipping;
            order.Subtotal = (decimal)(xml.totals.Product + xml.totals.IPI);
            // The imported order is created already approved, with NFe as its financial origin.
            order.Status = SaleOrderStatusEnum.Approved;
            order.Origin = SaleOrderOriginEnum.SalesMan;
            order.FinancialOrigin = FinancialOriginsEnum.NFe;

            // Installments keep XML order in the list; only their numbers follow date order.
            order.Installments = xml.duplicates.Select(x => new Models.Sale.SaleOrderInstallment()
            {
                Date = x.Date,
                Value = (decimal)x.Value,
                InvoiceDocument = x.ImportedAux
            }).ToList();

            // Reescreve o numero da parcela baseado na ordem das datas das parcelas para exibição na tela
            int installmentNumber = 1;
            // OrderBy yields the same installment objects, so numbering them here changes the
            // entries in order.Installments without reordering the list; an installment due
            // earlier than one listed before it gets the lower number.
            foreach (var install in order.Installments.OrderBy(x => x.Date))
            {
                install.InstallmentNumber = installmentNumber;
                installmentNumber++;
            }

            var itemBusiness = new ItemBusiness(installAttributes, logger);
            var supplierItemBusiness = new SupplierItemBusiness(installAttributes, logger);

            // NCM and CEST codes of all products are collected so that each table is queried once
            // and matched per product in memory; missing tags add "" entries.
            var ncmCodes = new List<string>();
            xml.products.ForEach(x =>
            {
                ncmCodes.Add(x.NCM);
            });

            var ncmList = new RalsaZo.Business.Tax.NcmBusiness(installAttributes, logger).ListByCodeList(ncmCodes);

            var cestCodes = new List<string>();
            xml.products.ForEach(x =>
            {
                cestCodes.Add(x.CEST);
            });
            var cestList = new RalsaZo.Business.Tax.CestBusiness(installAttributes, logger).ListByCodeList(cestCodes);

            if (xml.products != null)
            {
                // When any product carries its own vDesc, the discount lives on the items, and the
                // order-level discount is 0 so it is not counted twice. For example, item
                // discounts of 2 and 3 sum to 5, so GeneralDiscount is 0. With no item discounts,
                // the ICMSTot vDesc is used.
                if (xml.products.Sum(s => s.DiscountValue) != 0)
                    order.GeneralDiscount = 0M;
                else
                    order.GeneralDiscount = (decimal)xml.totals.Discount;
            }

            order.Items = new List<SaleOrderItem>();
            order.ImportedItems = new List<ImportItem>();
            // Set when any product expands into composite components; it triggers the total
            // recalculation after the loop.
            bool isComposite = false;

            // The CFOP links of the default sell and sell-exception natures form the set of known
            // product CFOPs; links created in the loop are appended, so a repeated CFOP is added
            // only once.
            var sellTransactionNature = new TransactionNatureBusiness(installAttributes, logger).Get((int)TransactionNatureDefaultsEnum.Sell);
            var SellExcTransactionNature = new TransactionNatureBusiness(installAttributes, logger).Get((int)TransactionNatureDefaultsEnum.SellExc);
            var cfops = new List<TransactionNatureCfop>();
            cfops.AddRange(sellTransactionNature.CfopList);
            cfops.AddRange(SellExcTransactionNature.CfopList);

            for (int i = 0; i < xml.products.Count; i++)
            {
                // A product CFOP absent from that set is linked to the transaction nature of the
                // set entry whose CFOP code is 1949.
                if (cfops.Where(x => x.TaxCfop.Code == xml.products[i].CFOP.ToString("0000")).Count() <= 0)
                {
                    TransactionNatureCfop transactionCfop = new TransactionNatureCfop();
                    transactionCfop = cfops.FirstOrDefault(x => x.TaxCfop.Code == "1949");
                    var taxCfop = new TaxCfopBusiness(installAttributes, logger).List(null, null, null).FirstOrDefault(x => x.Code == xml.products[i].CFOP.ToString("0000"));
                    TransactionNatureCfop transactionNatureCfop = new TransactionNatureCfop()
                    {
                        TaxCfopID = taxCfop.TaxCfopID,
                        TransactionNatureID = transactionCfop.TransactionNatureID,
                        TransactionNatureName = transactionCfop.Name,
                        IsMain = false,
                        InstallID = installAttributes.ClientId
                    };
                    // TaxCfop is filled in by hand after the insert because later iterations match
                    // the set on TaxCfop.Code.
                    transactionNatureCfop.TransactionNatureCfopID = new TransactionNatureDataAccess(installAttributes, logger).CfopAdd(transactionNatureCfop);
                    transactionNatureCfop.TaxCfop = taxCfop;
                    cfops.Add(transactionNatureCfop);
                }

                Item currentItem = null;
                // Codes with no match leave ncm or cest null; these values feed only imported-item
                // records.
                var ncm = ncmList.Where(x => x.NcmCode == xml.products[i].NCM).FirstOrDefault();
                var cest = cestList.Where(x => x.CestCode == xml.products[i].CEST).FirstOrDefault();

                // The unit is looked up by the uCom text; when none matches, the fallbacks in each
                // branch apply.
                var prodItemUnit = new ItemUnitBusiness(installAttributes, logger).GetByName(xml.products[i].Unit);
                // The barcode lookup tries cEAN first, then cProd; when both are empty,
                // currentItem stays null and the product goes to the imported-item list.
                if (!string.IsNullOrEmpty(xml.products[i].Code))
                    currentItem = itemBusiness.GetByBarcode(xml.products[i].Code);
                else if (!string.IsNullOrEmpty(xml.products[i].cProd))
                    currentItem = itemBusiness.GetByBarcode(xml.products[i].cProd);

                // Busca o valor de IPI que está em outro objeto
                var ipiValue = i < xml.fiscal.Count ? xml.fiscal[i].IPI : 0;

                // There are four routes. A plain catalogue item becomes an order line, a grid item
                // and an unmatched product both go to ImportedItems, and a composite item is
                // expanded into its components.
                if (currentItem != null
                    && !currentItem.InGrid
                    && !currentItem.InMoveStockComposite)
                {
                    currentItem.nItemImported = xml.det[i].nItem; 
                    // The unit price spreads the product's IPI over its quantity, rounded to four
                    // places. For example, vUnCom 10, vIPI 3 and qCom 4 give 10 + 0.75 = 10.75.
                    // With vProd 40 and vDesc 2, Total is 40 - 2 + 3 = 41 and Subtotal is 43. A
                    // zero quantity gives an infinite double, and the decimal cast throws.
                    order.Items.Add(new SaleOrderItem()
                    {
                        Name = xml.products[i].Description,                        
                        Item = currentItem,
                        ItemID = currentItem.ItemID,
                        Amount = (decimal)xml.products[i].Quantity,
                        Value = (decimal)(xml.products[i].CostValue + Math.Round(ipiValue / xml.products[i].Quantity, 4)),
                        Discount = (decimal)xml.products[i].DiscountValue,
                        Total = (decimal)(xml.products[i].TotalValue - xml.products[i].DiscountValue + ipiValue),
                        Subtotal = (decimal)(xml.products[i].TotalValue + ipiValue),
                        ApplyDiscountPercentage = false,
                        InStock = currentItem.InStock,
                        ItemUnit = prodItemUnit ?? new ItemUnitBusiness(installAttributes, logger).Get(currentItem.ItemUnitID),
                        ItemUnitID = prodItemUnit?.ItemUnitID ?? 1
                    });
                }
                else if (currentItem != null
                    && currentItem.InGrid)
                {
                    // Grid items are reloaded in full and sent to ImportedItems rather than Items,
                    // together with their NCM, CEST and origin data.
                    RalsaZo.Models.Catalog.Item itemCurrent = null;
                    itemCurrent = new RalsaZo.Business.Catalog.ItemBusiness(installAttributes, logger).Get(currentItem.ItemID);
                    itemCurrent.nItemImported = xml.det[i].nItem;
                    order.ImportedItems.Add(new Models.Catalog.ImportItem()
                    {
                        Name = xml.products[i].Description,
                        BarCode = xml.products[i].Code,
                        InternalCode = xml.products[i].cProd,
                        Quantity = (decimal)xml.products[i].Quantity,
                        Value = (decimal)(xml.products[i].CostValue + Math.Round(ipiValue / xml.products[i].Quantity, 4)),
                        Discount = (decimal)xml.products[i].DiscountValue,
                        Subtotal = (decimal)(xml.products[i].TotalValue + ipiValue),
                        CstID = i < xml.fiscal.Count ? xml.fiscal[i].Origin : 0,
                        NcmID = ncm?.NcmID,
                        CestID = cest?.CestID,
                        ItemUnit = prodItemUnit != null ? prodItemUnit.Code : "UN",
                        ItemUnitID = prodItemUnit != null ? prodItemUnit.ItemUnitID : 1,
                        InGrid = currentItem != null ? currentItem.InGrid : false,
                        Item = itemCurrent,
                        nItemImported = xml.det[i].nItem
                    });
                }
                else if (currentItem != null && currentItem.InMoveStockComposite)
                {
                    // Reloaded so that ItemCompositeList is filled. Each component becomes its own
                    // order line priced at the component's cost, not at the invoice price, and the
                    // invoice item's discount and IPI are not carried over.
                    currentItem = itemBusiness.Get(currentItem.ItemID);
                    for (int j = 0; j < currentItem.ItemCompositeList.Count; j++)
                    {
                        RalsaZo.Models.Catalog.Item itemCurrent = null;
                        itemCurrent = new RalsaZo.Business.Catalog.ItemBusiness(installAttributes, logger).Get(currentItem.ItemCompositeList[j].ItemID);
                        // The smaller of qCom and qTrib multiplies each component quantity. For
                        // example, qCom 12 and qTrib 1 give 1, so a component with quantity 2 and
                        // cost 5 yields Amount 2 and Total 10.
                        bool considerTrib = xml.products[i].Quantity > xml.products[i].QuantityTrib;
                        order.Items.Add(new SaleOrderItem()
                        {
                            Item = itemCurrent,
                            Amount = (considerTrib ? (decimal)xml.products[i].QuantityTrib : (decimal)xml.products[i].Quantity) * currentItem.ItemCompositeList[j].Quantity,
                            Value = currentItem.ItemCompositeList[j].Item.Cost,
                            Total = (considerTrib ? (decimal)xml.products[i].QuantityTrib : (decimal)xml.products[i].Quantity) * currentItem.ItemCompositeList[j].Quantity * currentItem.ItemCompositeList[j].Item.Cost,
                            Subtotal = (considerTrib ? (decimal)xml.products[i].QuantityTrib : (decimal)xml.products[i].Quantity) * currentItem.ItemCompositeList[j].Quantity * currentItem.ItemCompositeList[j].Item.Cost,
                            ApplyDiscountPercentage = false,
                            InStock = itemCurrent.InStock,
                            ItemUnit = itemCurrent.ItemUnit ?? new ItemUnitBusiness(installAttributes, logger).Get(currentItem.ItemUnitID),
                            ItemUnitID = itemCurrent.ItemUnit?.ItemUnitID ?? 1
                        });
                    }
                    isComposite = true;
                }
                else
                {
                    // Products with no catalogue match keep their XML codes, price and tax ids as
                    // imported items, with no Item attached.
                    order.ImportedItems.Add(new Models.Catalog.ImportItem()
                    {
                        Name = xml.products[i].Description,
                        BarCode = xml.products[i].Code,
                        InternalCode = xml.products[i].cProd,
                        Quantity = (decimal)xml.products[i].Quantity,
                        Value = (decimal)(xml.products[i].CostValue + Math.Round(ipiValue / xml.products[i].Quantity, 4)),
                        Discount = (decimal)xml.products[i].DiscountValue,
                        Subtotal = (decimal)(xml.products[i].TotalValue + ipiValue),
                        CstID = i < xml.fiscal.Count ? xml.fiscal[i].Origin : 0,
                        NcmID = ncm?.NcmID,
                        CestID = cest?.CestID,
                        ItemUnit = prodItemUnit != null ? prodItemUnit.Code : "UN",
                        ItemUnitID = prodItemUnit != null ? prodItemUnit.ItemUnitID : 1,
                        InGrid = currentItem != null ? currentItem.InGrid : false,
                        nItemImported = xml.det[i].nItem
                    });
                }
            }

            // When a composite was expanded, the order totals are rebuilt from all Items lines,
            // and ImportedItems is left out. For example, lines totalling 50 with GeneralTaxes 10
            // and GeneralDiscount 0 give Total 60. The invoice installments are dropped, leaving
            // an empty list.
            if (isComposite)
            {
                decimal subtotal = 0;
                for (int i = 0; i < order.Items.Count; i++)
                {
                    subtotal += order.Items[i].Total;
                }
                order.Subtotal = subtotal;
                order.Total = order.Subtotal + order.GeneralTaxes - order.GeneralDiscount;
                order.Installments = new List<SaleOrderInstallment>();
            }

            // The order itself is returned without being stored here; the customer, the import
            // nature and any CFOP links were already written during the call.
            return order;
        }
    }
}
