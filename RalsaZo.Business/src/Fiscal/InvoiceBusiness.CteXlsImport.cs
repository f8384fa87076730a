using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Location;
using RalsaZo.Models.Person;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region Excel Files

        /// <summary>
        /// Lazily yields one InvoiceFerry for each row whose Danfe text equals danfe exactly, using
        /// an ordinal comparison, so stray spaces or formatting stop a match. A null table, which
        /// is what a missing sheet gives, yields nothing.
        /// </summary>
        private static IEnumerable<InvoiceFerry> GetFerry(DataTable table, string danfe)
        {
            if (table == null)
                yield break;
            foreach (DataRow row in table.Rows)
                if (row["Danfe"].ToString() == danfe)
                    yield return new InvoiceFerry
                    {
                        FerryIdentification = row["FerryIdentification"].ToString()
                    };
        }

        /// <summary>
        /// Works the same way as GetFerry, but for the Allowed sheet: one entry per matching row,
        /// and nothing for a null table.
        /// </summary>
        private static IEnumerable<FiscalInvoiceDownloadAllowed> GetAllowed(DataTable table, string danfe)
        {
            if (table == null)
                yield break;
            foreach (DataRow row in table.Rows)
                if (row["Danfe"].ToString() == danfe)
                    yield return new FiscalInvoiceDownloadAllowed
                    {
                        DocumentAllowed = row["DocumentAllowed"].ToString()
                    };
        }

        /// <summary>
        /// Keeps only digit characters before parsing, so "12.345-6" becomes 123456, a minus sign
        /// is lost ("-3" gives 3) and a decimal point is dropped ("1.5" gives 15). A null cell
        /// reaches the parser as an empty string.
        /// </summary>
        static int ToInt(object data)
        {
            return Parser.ToInt32(new string(data?.ToString().Where(d => char.IsDigit(d)).ToArray()));
        }

        /// <summary>
        /// Uses the same digit filter as ToInt, but the result is nullable, so the empty string
        /// from a null cell is left to Parser.ToInt64Nullable.
        /// </summary>
        static long? ToLong(object data)
        {
            return Parser.ToInt64Nullable(new string(data?.ToString().Where(d => char.IsDigit(d)).ToArray()));
        }

        /// <summary>
        /// Pads the text to at least ten characters, keeps the first ten and trims them, so a value
        /// holding a date followed by a time keeps only the date part. Shorter values come back
        /// unchanged after the trim, and a null cell passes null to the parser.
        /// </summary>
        static DateTime? ToDate(object data)
        {
            return Parser.ToDateTimeNullable(data?.ToString().PadRight(10, ' ').Substring(0, 10).Trim());
        }

        /// <summary>
        /// Parses with the current culture and does not strip characters; unparsable text or null
        /// gives 0.
        /// </summary>
        static double ToDouble(object data)
        {
            if (!double.TryParse(data?.ToString(), out double result)) return 0;
            return result;
        }

        #endregion

        #region ConvertXLSToObject CTe
        /// <summary>
        /// Only Tables[0] supplies invoice rows, so the file must have at least one sheet; the
        /// other sheets are looked up by name inside DatarowToInvoiceCTE. An empty first sheet
        /// saves nothing and still returns "OK", and an exception from building or saving stops the
        /// loop, leaving earlier rows already saved.
        /// </summary>
        private string ImportCTEFromXls(System.IO.Stream excelFile, ICompanyInvoice company)
        {
            var set = ExcelReader.ReadAllSheets(excelFile);
            var table = set.Tables[0];
            foreach (DataRow row in table.Rows)
            {
                var invoice = DatarowToInvoiceCTE(row, set, company);
                SaveInvoice(invoice, false); // Salva aqui direto para liberar o array
            }

            return "OK";
        }

        /// <summary>
        /// Every column named below must exist in the row's table, or the DataRow indexer throws.
        /// Empty cells arrive as DBNull, whose ToString is an empty string. The recipient document
        /// goes to Cpf when it has 11 characters and to Cnpj when it has 14; any other length
        /// leaves both empty, so a formatted CPF such as "123.456.789-01", which has 14 characters,
        /// lands in Cnpj.
        /// </summary>
        private Invoice DatarowToInvoiceCTE(DataRow row, DataSet set, ICompanyInvoice company)
        {
            var invoice = new Invoice
            {
                Danfe = row["Danfe"].ToString(),
                DefaultCfopCode = row["DefaultCfopCode"].ToString(),
                TransactionNature = new RalsaZo.Models.Tax.TransactionNature { Name = row["TransactionNatureName"].ToString() },
                InvoiceModel = (int)InvoiceModelEnum.CTe, // 6 para CT 57 para CTe
                InvoiceSerie = row["InvoiceSerie"].ToString(),
                InvoiceNumber = ToLong(row["InvoiceNumber"]),
                IssueDate = ToDate(row["IssueDateFormatted"]),
                PrintOrientationID = ToInt(row["PrintTypeID"]),
                EmissionCode = ToInt(row["EmissionTypeID"]),
                Environment = ToInt(row["EnvironmentID"]),
                OperationTypeCode = ToInt(row["OperationType"]),
                ServiceDescription = row["ServiceType"].ToString(),
                IcmsContributorTypeID = ToInt(row["TakenIcmsType"]),
                AdditionalInformation = row["AdditionalInformationFormatted"].ToString(),
                InvoiceCarrier = new InvoiceCarrier
                {
                    Ie = row["TransportIE"].ToString(),
                    Name = row["TransportName"].ToString(),
                    Address = row["TransportStreetAddress"].ToString(),
                    CarrierAddress = new RalsaZo.Models.Person.CompanyAddress
                    {
                        Number = row["TransportNumberAddress"].ToString(),
                        Complement = row["TransportComplementAddress"].ToString(),
                        District = row["TransportQuarter"].ToString(),
                        City = row["TransportCity"].ToString(),
                        Zipcode = row["TransportZipCode"].ToString(),
                        State = row["TransportStateUF"].ToString()
                    },
                    Crt = ToInt(row["TransportCRT"]),
                    AnttCode = row["roadANTTCode"].ToString(),
                    DraftNumber = row["DraftNumber"].ToString(),
                    OperationNumber = row["OperationNumber"].ToString(),
                    ExpectedDeliveryDate = ToDate(row["ExpectedDeliveryDate"]),
                    FareCode = row["FareCode"].ToString(),
                    FareClassID = ToInt(row["FareClass"].ToString()),
                    FareValue = ToDouble(row["FareValue"]),
                    InstallmentAFRMM = ToDouble(row["InstallmentAFRMM"]),
                    AdditionalShipping = ToDouble(row["AdditionalShipping"]),
                    ShipIdentification = row["ShipIdentification"].ToString(),
                    TripNumber = ToInt(row["TripNumber"]),
                    TripDirectionID = ToInt(row["TripDirectionID"]),
                    ShipIrin = row["ShipIrin"].ToString(),
                    TrafficTypeID = ToInt(row["TrafficType"]),
                    BillingResponsibleID = ToInt(row["BillingResponsible"]),
                    IssuerRailway = ToInt(row["IssuerRailway"]),
                    MutualTrafficFreightValue = ToDouble(row["MutualTrafficFreightValue"]),
                    DanfeCTeOrigin = row["DanfeCTeOrigin"].ToString(),
                    RailwayFlow = row["RailwayFlow"].ToString(),
                    OperatorCertificateNumber = row["OperatorCertificateNumber"].ToString(),
                    TradableIndicatorID = ToInt(row["TradableIndicator"]),
                    InsurerName = row["InsurerName"].ToString(),
                    InsurerCNPJ = row["InsurerCNPJ"].ToString(),
                    PolicyNumber = row["PolicyNumber"].ToString(),
                    RegistrationNumber = row["RegistrationNumber"].ToString(),
                    MultimodalAccessKey = row["MultimodalAccessKey"].ToString()
                },
                DeliveryCnpjCpf = row["CompanyCnpj"].ToString(),
                Company = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration
                {
                    Cnpj = row["ConsignorCPFCNPJ"].ToString(),
                    Ie = row["ConsignorIE"].ToString(),
                    OfficialName = row["ConsignorOfficialName"].ToString(),
                },
                CompanyFatAddress = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress
                {
                    StreetName = row["ConsignorStreet"].ToString(),
                    StreetNumber = row["ConsignorNumber"].ToString(),
                    AddressComplement = row["ConsignorComplement"].ToString(),
                    Quarter = row["ConsignorNeighbor"].ToString(),
                    City = row["ConsignorCity"].ToString(),
                    ZipCode = row["ConsignorZipcode"].ToString(),
                    StateUF = row["ConsignorUF"].ToString(),
                    CityIbgeCode = ToInt(row["ConsignorCityIbgeCode"]),
                },
                PersonInvoice = new PersonInvoice
                {
                    Cpf = row["RecipientCnpjCpf"].ToString().Length == 11 ? row["RecipientCnpjCpf"].ToString() : string.Empty,
                    Cnpj = row["RecipientCnpjCpf"].ToString().Length == 14 ? row["RecipientCnpjCpf"].ToString() : string.Empty,
                    IcmsContributorTypeID = ToInt(row["RecipientIcmsType"]),
                    OfficialName = row["RecipientName"].ToString(),
                    Phone = row["RecipientPhone"].ToString(),
                    PersonInvoiceAddressList = new List<PersonInvoiceAddress>
                    {
                        new PersonInvoiceAddress
                        {
                            // The recipient gets exactly one address, and
                            // CastPersonInvoiceInClient reads it as element [0].
                            Address = row["RecipientStreetAddress"].ToString(),
                            Number = row["RecipientNumberAddress"].ToString(),
                            Complement = row["RecipientComplementAddress"].ToString(),
                            District = row["RecipientQuarter"].ToString(),
                            CityIbgeCode = ToInt(row["RecipientCityIbgeCode"]),
                            City = row["RecipientCity"].ToString(),
                            Zipcode = row["RecipientZipCode"].ToString(),
                            CountryBacenCode = ToInt(row["RecipientCountryBacenCode"])
                        }
                    },
                    Email = row["RecipientEmail"].ToString()
                },

                Items = new List<InvoiceItem>
                {
                    new InvoiceItem
                    {
                        // Each spreadsheet row gives a single item with a blank name and barcode,
                        // carrying its tax figures from the same row.
                        Name = string.Empty,
                        Item = new RalsaZo.Models.Catalog.Item
                        {
                            BarCode = string.Empty
                        },
                        CstDigit = ToInt(row["Cst"]),
                        BenefitCode = row["Bc"].ToString(),
                        TotalTax = ToDouble(row["TotalTax"]),
                        InvoiceItemTaxList = new List<InvoiceItemTax>
                        {
                            new InvoiceItemTax
                            {
                                Name = string.Empty,
                                Aliq = ToDouble(row["Aliq"]),
                                Tax = ToDouble(row["Tax"]),
                                IcmsSTTaxModeID = ToInt(row["IcmsSTRet"]),
                                AliquoteSubstitution = ToDouble(row["AliqSTRet"]),
                                IcmsCred = ToDouble(row["IcmsCred"]),
                                ReductionPercentual = ToDouble(row["ReductionPercentual"])
                            }
                        }
                    }
                }
            };

            // DataSet returns null for a sheet name that is absent, and GetFerry and GetAllowed
            // treat null as having no rows.
            var rodo = set.Tables["Rodo"];
            var aereo = set.Tables["Aereo"];
            var dangerous = set.Tables["Dangerous"];
            var ferry = set.Tables["Ferry"];
            var rail = set.Tables["Rail"];
            var allowed = set.Tables["Allowed"];

            // ToList runs each lazy lookup now; each invoice scans every row of each child sheet
            // to find matching Danfe values.
            invoice.InvoiceCarrier.CollectionOrderList = GetRodo(rodo, invoice.Danfe).ToList();
            invoice.InvoiceCarrier.HandlingInformation = GetAereo(aereo, invoice.Danfe).ToList();
            invoice.InvoiceCarrier.InvoiceDangerousItem = GetDangerous(dangerous, invoice.Danfe).ToList();
            invoice.InvoiceCarrier.RailwayInvolvedList = GetRail(rail, invoice.Danfe).ToList();
            invoice.InvoiceCarrier.FerryList = GetFerry(ferry, invoice.Danfe).ToList();
            invoice.InvoiceDownloadAllowedList = GetAllowed(allowed, invoice.Danfe).ToList();

            // A failure inside FillCompanyData is swallowed, and the invoice is returned carrying
            // only the spreadsheet data.
            try
            {
                FillCompanyData(invoice, company);
            }
            catch
            {
            }

            return invoice;
        }

        /// <summary>
        /// Finds an existing client by formatted document, preferring CNPJ over CPF, and reloads
        /// the full record when one is found; otherwise it starts a new Client. It then overwrites
        /// the names, phone, IE and entity type, and replaces the address list with the recipient's
        /// first address. The documents must be all digits, because Convert.ToUInt64 throws on
        /// anything else.
        /// </summary>
        private RalsaZo.Models.Person.Client CastPersonInvoiceInClient(PersonInvoice personInvoice)
        {
            RalsaZo.Models.Person.Client client = null;
            var clientDA = new RalsaZo.DataAccess.Person.ClientDataAccess(installAttributes, logger);
            var clientBusiness = new RalsaZo.Business.Person.ClientBusiness(installAttributes, logger);
            // Stays empty when neither document is present, and Autocomplete is then called with
            // an empty string.
            var documenCpfCnpj = "";

            if (!string.IsNullOrEmpty(personInvoice.CNPJ))
            {
                // The "00" placeholders restore leading zeros lost in the numeric conversion:
                // "01234567000189" becomes 1234567000189 and then "01.234.567/0001-89".
                var valorNumerico = Convert.ToUInt64(personInvoice.CNPJ);
                documenCpfCnpj = valorNumerico.ToString(@"00\.000\.000\/0000\-00");
            }
            else if (!string.IsNullOrEmpty(personInvoice.CPF))
            {
                // For example, "12345678901" is formatted as "123.456.789-01".
                var valorNumerico = Convert.ToUInt64(personInvoice.CPF);
                documenCpfCnpj = valorNumerico.ToString(@"000\.000\.000\-00");
            }

            // Only the first Autocomplete match is used.
            client = clientBusiness.Autocomplete(documenCpfCnpj).FirstOrDefault();

            if (client?.ClientID > 0)
                client = clientBusiness.Get(client.ClientID.GetValueOrDefault());
            if (client == null)
                client = new RalsaZo.Models.Person.Client();

            // A CPF makes the client Individual. With neither document, the client is marked Legal
            // and keeps whatever Cnpj it already had.
            if (!string.IsNullOrEmpty(personInvoice.CPF))
            {
                client.PersonEntityType = PersonEntityTypesEnum.Individual;
                client.Cpf = personInvoice.CPF.FormatCpf();
            }
            else
            {
                client.PersonEntityType = PersonEntityTypesEnum.Legal;

                if (!string.IsNullOrEmpty(personInvoice.CNPJ))
                    client.Cnpj = personInvoice.CNPJ.FormatCnpj();
            }

            client.ClientTypeID = 1;
            client.OfficialName = personInvoice.Name;
            client.Name = personInvoice.Name;
            // A null phone becomes an empty string.
            client.Phone = personInvoice?.Phone != null ? personInvoice?.Phone : "";
            client.Ie = personInvoice.IE;
            // A fresh list means only the single address built below is carried on the client.
            client.ClientAddressList = new List<ClientAddress>();

            var address = new ClientAddress();
            // The recipient must have at least one address; index 0 throws on an empty list.
            address.Address = personInvoice.PersonInvoiceAddressList[0].Address;
            address.City = personInvoice.PersonInvoiceAddressList[0].City;
            address.Complement = personInvoice.PersonInvoiceAddressList[0].Complement;
            address.Country = personInvoice.PersonInvoiceAddressList[0].Country;
            address.Number = personInvoice.PersonInvoiceAddressList[0].Number;
            address.District = personInvoice.PersonInvoiceAddressList[0].District;
            address.State = personInvoice.PersonInvoiceAddressList[0].State;
            address.Zipcode = personInvoice.PersonInvoiceAddressList[0].Zipcode;
            address.IsActive = true;
            address.AddressTypeID = 1;

            var locationBusiness = new RalsaZo.Business.Location.LocationBusiness(installAttributes, logger);

            // The IBGE city code is set only when the zipcode lookup returns a result with a
            // non-empty Zipcode; otherwise CityIbgeCode keeps its default.
            ZipcodeAddressInfo zipcodeAddressInfo = locationBusiness.GetZipcodeAddressInfo(address.Zipcode);
            if (zipcodeAddressInfo != null && !string.IsNullOrEmpty(zipcodeAddressInfo.Zipcode))
            {
                address.CityIbgeCode = zipcodeAddressInfo.Ibgecode;
            }

            // Verifica na lista existing se tem o endereço igual, se for pular
            if (client.ClientID.HasValue && client.ClientID > 0)
            {
                // Only stored values pass through RemoveSpecialCharacters, and text is compared
                // case-insensitively in the current culture. Number and Zipcode are compared after
                // OnlyNumber on both sides. A blank incoming Complement or Country matches any
                // stored value.
                var existingAddress = new RalsaZo.Business.Person.ClientBusiness(installAttributes, logger)
                .ClientAddressesListByPersonID(client.ClientID.Value);

                if (existingAddress.Any())
                {
                    var matchingAddress = existingAddress.FirstOrDefault(clientAddressInDB =>
                       address.Address.Equals(clientAddressInDB.Address.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase) &&
                       address.City.Equals(clientAddressInDB.City.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase) &&
                       (string.IsNullOrEmpty(address.Complement) || address.Complement.Equals(clientAddressInDB.Complement.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase)) &&
                       (string.IsNullOrEmpty(address.Country) || address.Country.Equals(clientAddressInDB.Country.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase))
                       && address.Number.OnlyNumber().Equals(clientAddressInDB.Number.OnlyNumber())
                       && address.District.Equals(clientAddressInDB.District.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase)
                       && address.State.Equals(clientAddressInDB.State.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase)
                       && address.Zipcode.OnlyNumber().Equals(clientAddressInDB.Zipcode.OnlyNumber()));

                    // With no match, both IDs become null.
                    address.AddressID = matchingAddress?.AddressID;
                    address.ClientAddressID = matchingAddress?.ClientAddressID;
                }
            }

            client.ClientAddressList.Add(address);

            return client;
        }

        /// <summary>
        /// Finds the first infNFe or infCte element by local name, ignoring namespaces, and takes
        /// its Id attribute. Every "NFe" and "CTe" substring is removed, not just the prefix. With
        /// no such element the result is "", and a node without an Id throws.
        /// </summary>
        public string getInvoiceKey(System.Xml.Linq.XDocument doc)
        {
            var invoiceNode = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe" || x.Name.LocalName == "infCte");
            string key = invoiceNode == null ? "" : invoiceNode.Attribute("Id").Value;

            return key.Replace("NFe", "").Replace("CTe", "");
        }

        /// <summary>
        /// Strips the literal "ID110110" wherever it appears; other event Ids keep their prefix.
        /// With no infEvento element the result is "".
        /// </summary>
        public string getEventInvoiceKey(System.Xml.Linq.XDocument doc)
        {
            var eventNode = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infEvento");
            string key = eventNode == null ? "" : eventNode.Attribute("Id").Value;

            return key.Replace("ID110110", "");
        }

        private double getInvoiceVersion(System.Xml.Linq.XDocument doc)
        {
            var invoiceNode = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe" || x.Name.LocalName == "infCte");
            double version = 0;
            // Invariant culture makes "3.10" parse as 3.1 on any machine locale. A missing node,
            // or text that fails to parse, gives 0.
            double.TryParse(invoiceNode == null ? "0.00" : invoiceNode.Attribute("versao").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out version);
            return version;
        }

        private int GetCteVersion(System.Xml.Linq.XDocument doc)
        {

            // The first element found in this priority order wins: cteProc, procEventoCTe,
            // procInutCTe, then infCte.
            var invoiceNode = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "cteProc");
            invoiceNode = invoiceNode ?? doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "procEventoCTe")
                                ?? doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "procInutCTe")
                                ?? doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infCte");
            double version = 0;
            // Parses with the current culture and truncates to an int, so "3.00" read with a dot
            // decimal separator gives 3; a failure gives 0.
            if (double.TryParse(invoiceNode == null ? "0" : invoiceNode.Attribute("versao").Value, out version))
                return (int)version;
            return 0;
        }

        /// <summary>
        /// Builds the amount from the digits around the dot, keeping exactly two decimals without
        /// rounding. "12.5" becomes "1250"/100 = 12.5, "7" becomes "700"/100 = 7, and "3.456"
        /// becomes "345"/100 = 3.45. Text with more than one dot drops its decimals, so "1.2.3"
        /// gives 1. The final parse uses the current culture.
        /// </summary>
        private double getDoubleTwoDecimals(IEnumerable<System.Xml.Linq.XElement> elements, string name)
        {
            var value = getString(elements, name).Split('.');
            var integerValue = value[0];
            var decimalValue = value.Length == 2 ? value[1] + "00" : "00";
            decimalValue = decimalValue.Substring(0, 2);
            return double.Parse(integerValue + decimalValue) / 100;
        }

        private int getOrderItem(System.Xml.Linq.XElement det)
        {
            try
            {
                // An empty nItem attribute gives 0. A missing attribute or non-numeric text
                // throws, and the catch below then reads nItem as a child element instead.
                return det == null ? 0 : det.Attribute("nItem").Value != "" ? System.Convert.ToInt32(det.Attribute("nItem").Value) : 0;
            }
            catch
            {
                return det == null ? 0 : getInt(det.Elements(), "nItem");
            }
        }

        private DateTime? getDupDate(IEnumerable<System.Xml.Linq.XElement> elements, string name)
        {
            // Expects year, month and day separated by '-'. Fewer than three parts, non-numeric
            // parts such as a day followed by a time, or an impossible date all give null; parts
            // after the third are ignored.
            var value = getString(elements, name).Split('-');
            try
            {
                return new DateTime(int.Parse(value[0]), int.Parse(value[1]), int.Parse(value[2]));
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
