/*
 * Converts CT-e transport documents, in their XML form, into the application's Invoice model. Four
 * parsers turn XML text into serializer classes: a bare CT-e, an authorized CT-e with its
 * protocol, a number-voidance record and an event record. Each parsed form has its own ToInvoice
 * extension. The CT-e version pulls together private helpers that build the carrier, the
 * recipient, the single cargo item with its ICMS rows, and the referenced documents. The class
 * holds no fields, so no state is shared between calls, and the methods can run in any order once
 * the XML is parsed.
 */
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Enums.Fiscal;
using RalsaZo.Models.Enums.Tax;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Models.Fiscal
{
    [IgnoreAngularGenerator]
    public static class InvoiceCte
    {
        #region Parse Methods

        /// <summary>
        /// Accepts a bare CT-e with no authorization envelope and wraps it as a proc with protCTe
        /// left null. ToInvoice then produces no control entry and an empty protocol.
        /// </summary>
        public static InvoiceCteXml.cteProc ParseCTe(string xml)
        {
            var serializerCte = new XmlSerializer(typeof(InvoiceCteXml.CTe));
            using var reader = new StringReader(xml);
            var cte = (InvoiceCteXml.CTe)serializerCte.Deserialize(reader);

            // Only infCte is carried into the new envelope. Nothing else from the parsed object is
            // kept.
            return new InvoiceCteXml.cteProc
            {
                CTe = new InvoiceCteXml.cteProcCTe
                {
                    infCte = cte.infCte
                }
            };
        }

        /// <summary>
        /// These parsers build a new XmlSerializer on each call. Malformed XML surfaces as the
        /// InvalidOperationException thrown by Deserialize.
        /// </summary>
        public static InvoiceCteXml.cteProc ParseProc(string xml)
        {
            var serializerProc = new XmlSerializer(typeof(InvoiceCteXml.cteProc));
            using var reader = new StringReader(xml);
            return (InvoiceCteXml.cteProc)serializerProc.Deserialize(reader);
        }

        /// <summary>
        /// Parses a number-voidance record holding both the request and the authority's reply.
        /// ToInvoice for this type reads both parts, so each must be present in the XML.
        /// </summary>
        public static InvoiceCteXml.procInutCTe ParseInut(string xml)
        {
            var serializer = new XmlSerializer(typeof(InvoiceCteXml.procInutCTe));
            using var reader = new StringReader(xml);
            return (InvoiceCteXml.procInutCTe)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Parses an event record with the event as sent and its reply. As with the voidance
        /// record, ToInvoice reads both halves.
        /// </summary>
        public static InvoiceCteXml.procEventoCTe ParseEvento(string xml)
        {
            var serializer = new XmlSerializer(typeof(InvoiceCteXml.procEventoCTe));
            using var reader = new StringReader(xml);
            return (InvoiceCteXml.procEventoCTe)serializer.Deserialize(reader);
        }

        #endregion

        #region ToInvoice Extensions

        /// <summary>
        /// Maps an authorized or bare CT-e onto an Invoice. Identification comes from ide, status
        /// comes from protCTe when it is present, and the carrier, recipient, items, taxes and
        /// references come from the helpers below. The rem, dest, infCTeNorm, vPrest and autXML
        /// nodes are read without null checks, so they must be present. protCTe and compl may be
        /// absent.
        /// </summary>
        public static Invoice ToInvoice(this InvoiceCteXml.cteProc item)
        {
            var ide = item.CTe.infCte.ide;
            // The company block and its billing address come from the sender (rem), not from emit.
            // The issuer's emit data instead feeds the carrier and the CRT.
            var emit = item.CTe.infCte.rem;
            // The sender address feeds CompanyFatAddress, where CountryBacenCode and CountryID
            // both receive the same cPais value.
            var emitAddress = item.CTe.infCte.rem.enderReme;
            var dest = item.CTe.infCte.dest;
            // prot is null for documents parsed with ParseCTe, and each read of it below is
            // guarded for that reason.
            var prot = item.protCTe;

            // The referenced-document type is picked by precedence: an NF-e key gives 2, otherwise
            // a paper NF number gives 1, otherwise 3. GetRefInvoiceInformation returns an empty
            // list for 3, so the order of these checks decides which reference is kept when both
            // are present.
            int refType = item.CTe.infCte.infCTeNorm.infDoc?.infNFe?.chave != null
                ? 2
                : item.CTe.infCte.infCTeNorm.infDoc?.infNF?.nDoc != null
                    ? 1
                    : 3;

            // Protocol holds the number text only when nProt is above zero. A missing protocol
            // compares false and gives an empty string. Danfe drops the first three characters of
            // the infCte Id. DeliveryCnpjCpf uses the recipient's CNPJ and falls back to the CPF
            // only when the CNPJ is null. Each autXML entry becomes one download permission whose
            // text is the CNPJ followed by the CPF. A null part interpolates as empty, so an entry
            // with only a CPF gives just that CPF.
            var invoice = new Invoice
            {
                StateCode = ide.cUF,
                OriginKey = ide.cCT,
                DefaultCfopID = ide.CFOP,
                InvoiceModel = (int)InvoiceModel.CTe,
                TransactionNature = new TransactionNature
                {
                    Name = ide.natOp
                },
                Protocol = prot?.infProt?.nProt > 0 ? prot.infProt.nProt.ToString() : string.Empty,
                InvoiceSerie = ide.serie,
                InvoiceNumber = ide.nCT,
                IssueDate = ide.dhEmi,
                Danfe = item.CTe.infCte.Id?.Substring(3),
                PrintOrientationID = ide.tpImp,
                EmissionCode = ide.tpEmis,
                Environment = ide.tpAmb,
                OperationTypeCode = (int)ide.tpCTe,
                OperationTypeID = (int)OperationType.Saidas,
                InvoiceCarrier = GetInvoiceCarrier(item.CTe.infCte),
                ServiceDescription = (int)ide.tpServ,
                IcmsContributorTypeID = ide.indIEToma,
                OriginID = (int)OriginType.Impostd,
                AdditionalInformation = item.CTe.infCte?.compl?.xObs,
                CompanyCrt = item.CTe.infCte.emit.CRT,
                RefInvoiceTypeID = refType,
                RefInvoiceInformationList = GetRefInvoiceInformation(item.CTe.infCte.infCTeNorm.infDoc, refType),
                Company = new CompanyConfiguration
                {
                    Cnpj = emit.CNPJ,
                    Ie = emit.IE,
                    OfficialName = emit.xNome,
                    AlternativeName = emit.xFant,
                    Phone = emit.fone
                },
                CompanyFatAddress = new CompanyAddress
                {
                    StreetName = emitAddress.xLgr,
                    StreetNumber = emitAddress.nro,
                    AddressComplement = emitAddress.xCpl,
                    Quarter = emitAddress.xBairro,
                    CityIbgeCode = emitAddress.cMun,
                    City = emitAddress.xMun,
                    ZipCode = emitAddress.CEP,
                    StateUF = emitAddress.UF,
                    CountryBacenCode = emitAddress.cPais,
                    CountryID = emitAddress.cPais
                },
                PersonInvoice = GetPerson(item.CTe.infCte),
                BillingAddress = new PersonInvoiceAddress
                {
                    Address = dest.enderDest.xLgr,
                    Number = dest.enderDest.nro,
                    District = dest.enderDest.xBairro,
                    CityIbgeCode = dest.enderDest.cMun,
                    City = dest.enderDest.xMun,
                    Zipcode = dest.enderDest.CEP,
                    State = dest.enderDest.UF,
                    CountryBacenCode = dest.enderDest.cPais
                },
                Shipping = item.CTe.infCte.vPrest.vTPrest,
                Items = GetItems(item.CTe.infCte),
                ReturnAccessKey = item.CTe.infCte.infCTeNorm?.infDoc.infNFe?.chave,
                InvoiceDownloadAllowedList = item.CTe.infCte.autXML.Select(x => new FiscalInvoiceDownloadAllowed
                {
                    DocumentAllowed = $"{x.CNPJ}{x.CPF}"
                }).ToList(),
                DeliveryCnpjCpf = dest.CNPJ ?? dest.CPF
            };

            // Delivery shares the same address instance as billing. A later change to one is seen
            // through the other.
            invoice.DeliveryAddress = invoice.BillingAddress;

            // A document without a protocol gets no control entry at all, rather than an entry
            // marked rejected.
            if (prot?.infProt != null)
            {
                // The single control entry records the authority's reply. Only cStat 100 maps to
                // authorized use; any other code, for example 101, is stored as rejected, and the
                // code and reason text are kept as they arrived.
                invoice.InvoiceControl = new List<InvoiceControl>
                {
                    new InvoiceControl
                    {
                        // Receipt below is taken from nProt without the zero check used for
                        // Protocol, so a zero nProt is stored as "0" here while Protocol stays
                        // empty.
                        IssueDate = prot.infProt.dhRecbto,
                        SendStatusID = prot.infProt.cStat == 100 ? (int)SendStatus.AutorizadaUso : (int)SendStatus.Rejeitado,
                        Receipt = prot.infProt.nProt.ToString(),
                        LastResponse = prot.infProt.xMotivo,
                        LastResponseCode = prot.infProt.cStat,
                        ApplicationID = (int)FiscalResponseSource.Sefaz
                    }
                };
            }

            return invoice;
        }

        /// <summary>
        /// Converts a number-voidance record. It keeps only identification and the authority's
        /// reply, and fills the address and carrier with empty values so callers that expect them
        /// do not get nulls.
        /// </summary>
        public static Invoice ToInvoice(this InvoiceCteXml.procInutCTe item)
        {
            // inut is the request as sent and retInut is the authority's reply. Environment,
            // state, key, year, CNPJ, model and series come from the request, and the control
            // entry comes from the reply.
            var inut = item.inutCTe.infInut;
            var retInut = item.retInutCTe.infInut;

            // IssueDate is rebuilt from the two-digit year as 1 January of that year; for example,
            // ano 23 gives 2000 + 23 = 2023, so the date is 1 January 2023. Danfe again drops the
            // first three characters of the Id. DeliveryCnpjCpf holds the CNPJ from the request,
            // and InvoiceModel takes the request's mod value rather than the fixed CT-e model.
            return new Invoice
            {
                Environment = inut.tpAmb,
                StateCode = inut.cUF,
                Danfe = inut.Id.Substring(3),
                IssueDate = new DateTime(2000 + inut.ano, 1, 1),
                DeliveryCnpjCpf = inut.CNPJ,
                InvoiceModel = inut.mod,
                InvoiceSerie = inut.serie,
                InvoiceControl = new List<InvoiceControl>
                {
                    new InvoiceControl
                    {
                        // Unlike the entry built for a CT-e, this control entry sets no
                        // ApplicationID. Only cStat 100 counts as authorized.
                        IssueDate = retInut.dhRecbto,
                        SendStatusID = retInut.cStat == 100 ? (int)SendStatus.AutorizadaUso : (int)SendStatus.Rejeitado,
                        Receipt = retInut.nProt.ToString(),
                        LastResponse = retInut.xMotivo,
                        LastResponseCode = retInut.cStat
                    }
                },
                Items = new List<InvoiceItem>(),
                InvoiceCarrier = new InvoiceCarrier(),
                CompanyFatAddress = new CompanyAddress
                {
                    StreetName = string.Empty,
                    StreetNumber = string.Empty,
                    AddressComplement = string.Empty,
                    City = string.Empty,
                    Country = string.Empty,
                    ZipCode = string.Empty,
                    Quarter = string.Empty,
                    StateUF = string.Empty
                },
                OriginID = (int)OriginType.Impostd
            };
        }

        /// <summary>
        /// Converts an event record. The event description is stored in Protocol, and Danfe holds
        /// the whole event Id rather than a stripped key.
        /// </summary>
        public static Invoice ToInvoice(this InvoiceCteXml.procEventoCTe item)
        {
            // evento is the event as sent and retEvento is the reply. Only the reply supplies
            // status, receipt and reason.
            var evento = item.eventoCTe.infEvento;
            var retEvento = item.retEventoCTe.infEvento;

            // StateCode comes from cOrgao, and CorrectionSequence comes from the event sequence
            // number. Protocol reads detEvento.evCCeCTe.descEvento directly, so that group must be
            // present. The event's CNPJ goes into an otherwise empty carrier.
            return new Invoice
            {
                InvoiceModel = (int)InvoiceModel.CTe,
                Environment = evento.tpAmb,
                StateCode = evento.cOrgao,
                Danfe = evento.Id,
                CorrectionSequence = evento.nSeqEvento,
                Protocol = evento.detEvento.evCCeCTe.descEvento,
                IssueDate = evento.dhEvento,
                InvoiceControl = new List<InvoiceControl>
                {
                    new InvoiceControl
                    {
                        // The entry carries no IssueDate or ApplicationID, so those keep their
                        // default values.
                        SendStatusID = retEvento.cStat == 100 ? (int)SendStatus.AutorizadaUso : (int)SendStatus.Rejeitado,
                        Receipt = retEvento.nProt.ToString(),
                        LastResponse = retEvento.xMotivo,
                        LastResponseCode = retEvento.cStat
                    }
                },
                Items = new List<InvoiceItem>(),
                InvoiceCarrier = new InvoiceCarrier { CnpjCpf = evento.CNPJ },
                CompanyFatAddress = new CompanyAddress
                {
                    StreetName = string.Empty,
                    StreetNumber = string.Empty,
                    AddressComplement = string.Empty,
                    City = string.Empty,
                    Country = string.Empty,
                    ZipCode = string.Empty,
                    Quarter = string.Empty,
                    StateUF = string.Empty
                },
                OriginID = (int)OriginType.Impostd
            };
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// A CT-e produces at most one item, which represents the whole cargo at its declared
        /// value. A document without cargo data yields an empty list instead of null.
        /// </summary>
        private static List<InvoiceItem> GetItems(InvoiceCteXml.cteProcCTeInfCte CTe)
        {
            // infCTeNorm may be absent, so the cargo lookup is guarded. imp.ICMS, however, is read
            // directly further down.
            var carga = CTe.infCTeNorm?.infCarga;

            if (carga == null)
                return Enumerable.Empty<InvoiceItem>().ToList();

            return new List<InvoiceItem>
            {
                new InvoiceItem
                {
                    // Total is the declared cargo value, not the service amount in vPrest, and the
                    // name falls back to empty text. CstDigit is set only when the ICMSSN group is
                    // present and is null otherwise, while every present ICMS group still gets its
                    // own tax row.
                    Total = carga.vCarga,
                    Name = carga.proPred ?? string.Empty,
                    Item = new Item
                    {
                        BarCode = string.Empty
                    },
                    CstDigit = CTe.imp.ICMS.ICMSSN?.CST,
                    InvoiceItemTaxList = GetInvoiceItemTaxes(CTe.imp.ICMS)
                }
            };
        }

        /// <summary>
        /// The recipient becomes the invoice person with a single address. The country is stored
        /// both as the numeric code and as its text form.
        /// </summary>
        private static PersonInvoice GetPerson(InvoiceCteXml.cteProcCTeInfCte infCTe)
        {
            // dest and enderDest are read without null checks, so the recipient and its address
            // must exist in the document.
            var dest = infCTe.dest;
            var destAddress = dest.enderDest;

            return new PersonInvoice
            {
                Cnpj = dest.CNPJ,
                Cpf = dest.CPF,
                Ie = dest.IE,
                OfficialName = dest.xNome,
                Phone = dest.fone,
                PersonInvoiceAddressList = new List<PersonInvoiceAddress>
                {
                    new PersonInvoiceAddress
                    {
                        // This address carries the complement and a text country. The separate
                        // BillingAddress that ToInvoice builds from the same node leaves both out.
                        Address = destAddress.xLgr,
                        Number = destAddress.nro,
                        Complement = destAddress.xCpl,
                        District = destAddress.xBairro,
                        CityIbgeCode = destAddress.cMun,
                        City = destAddress.xMun,
                        Zipcode = destAddress.CEP,
                        CountryBacenCode = destAddress.cPais,
                        State = destAddress.UF,
                        Country = destAddress.cPais.ToString()
                    }
                }
            };
        }

        /// <summary>
        /// Builds the carrier from the issuer (emit), not from the sender used for the company
        /// block. A basic carrier is built first. When normal-CT-e data exists, a fuller one is
        /// returned instead; it reuses the basic address and fills the road, air, waterway, rail
        /// and multimodal fields from whichever modal groups are present. Absent groups leave their
        /// fields null.
        /// </summary>
        private static InvoiceCarrier GetInvoiceCarrier(InvoiceCteXml.cteProcCTeInfCte CTe)
        {
            var emit = CTe.emit;
            // CityIbgeCode takes cMunEnv with no fallback, so it can be null while City and State
            // fall back to the issuer's address.
            var emitAddress = emit.enderEmit;

            // This carrier takes its state and city from the shipment origin fields when they are
            // present and falls back to the issuer's own address. The same fallback is applied
            // again to the full carrier below so the two agree.
            var carrier = new InvoiceCarrier
            {
                CnpjCpf = emit.CNPJ,
                Ie = emit.IE,
                Name = emit.xNome,
                Crt = emit.CRT,
                NetWeight = null,
                GrossWeight = null,
                ShippingTypeID = (int)TaxShippingType.Propria,
                State = CTe.ide.UFEnv ?? emitAddress.UF,
                CarrierAddress = new RalsaZo.Models.Person.CompanyAddress
                {
                    Address = emitAddress.xLgr,
                    Number = emitAddress.nro,
                    District = emitAddress.xBairro,
                    CityIbgeCode = CTe.ide.cMunEnv,
                    City = CTe.ide.xMunEnv ?? emitAddress.xMun,
                    State = CTe.ide.UFEnv ?? emitAddress.UF,
                    Zipcode = emitAddress.CEP
                }
            };

            // A document without normal-CT-e data keeps only the basic carrier built above. The
            // full carrier below reuses that address and adds the modal-specific fields.
            if (CTe.infCTeNorm == null)
                return carrier;

            int? direction = null;
            // Only the first character of the waterway direction is read, upper-cased, so "north"
            // and "N" both give 1. 'M' and any unlisted letter leave the direction null.
            var aquavDirec = CTe.infCTeNorm?.infModal.aquav?.direc?.ToUpper()[0];
            // aquavDirec is a nullable char. It is null when infModal has no waterway group or
            // when direc is missing, and then the switch is skipped.
            if (aquavDirec != null)
            {
                switch (aquavDirec)
                {
                    case 'M': break;
                    case 'N': direction = 1; break;
                    case 'S': direction = 2; break;
                    case 'L': direction = 3; break;
                    case 'O': direction = 4; break;
                }
            }

            // infQ is read as a single quantity group. When cargo data or infQ is missing, the
            // measure type, volume type and volume amount all stay null.
            var infQ = CTe.infCTeNorm.infCarga?.infQ;

            // CnpjCpf uses the issuer's CNPJ and falls back to the CPF, while the basic carrier
            // takes only the CNPJ. MeasureTypeID shifts the unit code up by one, so cUnid 0 gives
            // 1 and 3 gives 4. VolumeAmount truncates the quantity to a whole number before
            // storing it as a double, so 12.75 becomes 12. FerryList is null rather than empty
            // without a waterway group, because the ?. chain also skips Select and ToList. Crt,
            // ShippingTypeID and the weights are not copied from the basic carrier.
            var invoiceCarrier = new InvoiceCarrier
            {
                CnpjCpf = emit.CNPJ ?? emit.CPF,
                Ie = emit.IE,
                Name = emit.xNome,
                CarrierAddress = carrier.CarrierAddress,
                MeasureTypeID = infQ != null ? infQ.cUnid + 1 : null,
                VolumeType = infQ?.tpMed.FormatMaxLength(20),
                VolumeAmount = infQ?.qCarga != null ? (double?)(int)infQ.qCarga : null,
                AnttCode = CTe.infCTeNorm?.infModal.rodo?.RNTRC,
                CollectionOrderList = GetColletionOrderList(CTe.infCTeNorm?.infModal.rodo?.occ).ToList(),
                DraftNumber = CTe.infCTeNorm?.infModal.aereo?.nMinu.Value,
                OperationNumber = CTe.infCTeNorm?.infModal.aereo?.nOCA?.Value,
                ExpectedDeliveryDate = CTe.infCTeNorm?.infModal.aereo?.dPrevAereo,
                HandlingInformation = GetHandlingInformation(CTe.infCTeNorm?.infModal.aereo?.natCarga?.cInfManu).ToList(),
                FareClassID = CTe.infCTeNorm?.infModal.aereo?.tarifa?.CL,
                FareCode = CTe.infCTeNorm?.infModal.aereo?.tarifa?.cTar.Value,
                FareValue = CTe.infCTeNorm?.infModal.aereo?.tarifa?.vTar,
                InvoiceDangerousItem = GetDangerousItems(CTe.infCTeNorm?.infModal.aereo?.peri).ToList(),
                InstallmentAFRMM = CTe.infCTeNorm?.infModal.aquav?.vPrest,
                AdditionalShipping = CTe.infCTeNorm?.infModal.aquav?.vAFRMM,
                ShipIdentification = CTe.infCTeNorm?.infModal.aquav?.xNavio,
                FerryList = CTe.infCTeNorm?.infModal.aquav?.balsa.Select(x => new InvoiceFerry
                {
                    FerryIdentification = x.xBalsa
                }).ToList(),
                TripNumber = CTe.infCTeNorm?.infModal.aquav?.nViag,
                TripDirectionID = direction,
                ShipIrin = CTe.infCTeNorm?.infModal.aquav?.irin,
                ContainerDetails = GetContainerDetails(CTe.infCTeNorm?.infModal.aquav?.detCont).ToList(),
                TrafficTypeID = CTe.infCTeNorm?.infModal.ferrov?.tpTraf,
                BillingResponsibleID = CTe.infCTeNorm?.infModal.ferrov?.trafMut.respFat,
                IssuerRailway = CTe.infCTeNorm?.infModal.ferrov?.trafMut.ferrEmi,
                MutualTrafficFreightValue = CTe.infCTeNorm?.infModal.ferrov?.trafMut.vFrete,
                DanfeCTeOrigin = CTe.infCTeNorm?.infModal.ferrov?.trafMut.chCTeFerroOrigem.Value,
                RailwayInvolvedList = GetRailwayDetails(CTe.infCTeNorm?.infModal.ferrov?.trafMut.ferroEnv).ToList(),
                RailwayFlow = CTe.infCTeNorm?.infModal.ferrov?.fluxo,
                OperatorCertificateNumber = CTe.infCTeNorm?.infModal.multimodal?.COTM,
                TradableIndicatorID = CTe.infCTeNorm?.infModal.multimodal?.indNegociavel,
                InsurerCNPJ = CTe.infCTeNorm?.infModal.multimodal?.seg.infSeg.CNPJ,
                InsurerName = CTe.infCTeNorm?.infModal.multimodal?.seg.infSeg.xSeg,
                PolicyNumber = CTe.infCTeNorm?.infModal.multimodal?.seg.nApol,
                RegistrationNumber = CTe.infCTeNorm?.infModal.multimodal?.seg.nAver,
                MultimodalAccessKey = CTe.infCTeNorm?.infServVinc?.infCTeMultimodal.chCTeMultimodal,
                State = CTe.ide.UFEnv ?? emitAddress.UF
            };

            // Only the address object of the basic carrier lives on, shared by reference with the
            // returned carrier. The rest of the basic carrier is discarded.
            return invoiceCarrier;
        }

        /// <summary>
        /// Each of the list helpers below yields nothing for a null list, so absent XML groups
        /// become empty collections instead of null.
        /// </summary>
        [IgnoreAngularGenerator]
        private static IEnumerable<RailwayInvolved> GetRailwayDetails(List<InvoiceCteXml.cteProcCTeInfCteInfCTeNormInfModalFerrovTrafMutFerroEnv> ferroEnv)
        {
            if (ferroEnv == null)
                yield break;

            foreach (var item in ferroEnv)
            {
                // Each railway entry copies its address from enderFerro, which is read without a
                // null check. Only the city's IBGE code is taken, not the city name.
                yield return new RailwayInvolved
                {
                    CNPJ = item.CNPJ,
                    InternalCode = item.cInt,
                    IE = item.IE,
                    OfficialName = item.xNome,
                    Street = item.enderFerro.xLgr,
                    Number = item.enderFerro.nro,
                    Complement = item.enderFerro.xCpl,
                    Quarter = item.enderFerro.xBairro,
                    CityIbgeCode = item.enderFerro.cMun,
                    Zipcode = item.enderFerro.CEP,
                    UF = item.enderFerro.UF
                };
            }
        }

        /// <summary>
        /// Yields one detail per container, lazily, and the caller's ToList runs it once. Seals,
        /// paper NF references and NF-e references become three lists. Paper references keep series
        /// and number, NF-e references keep only the key, and both keep the prorated unit. lacre
        /// and both infDoc lists are read without null checks, so each container needs all three.
        /// </summary>
        [IgnoreAngularGenerator]
        private static IEnumerable<InvoiceContainerDetail> GetContainerDetails(List<InvoiceCteXml.cteProcCTeInfCteInfCTeNormInfModalAquavDetCont> detCont)
        {
            if (detCont == null)
                yield break;

            foreach (var item in detCont)
            {
                yield return new InvoiceContainerDetail
                {
                    ContainerIdentification = item.nCont,
                    Seals = item.lacre.Select(x => new InvoiceSeal
                    {
                        SealNumber = x.nLacre
                    }).ToList(),
                    NFInformationList = item.infDoc.infNF.Select(x => new InvoiceInformation
                    {
                        Serie = x.serie,
                        Number = x.nDoc,
                        ProratedUnitMeasure = x.unidRat
                    }).ToList(),
                    NFEInformationList = item.infDoc.infNFe.Select(x => new InvoiceInformation
                    {
                        Danfe = x.chave,
                        ProratedUnitMeasure = x.unidRat
                    }).ToList()
                };
            }
        }

        /// <summary>
        /// Each dangerous-goods entry maps nONU, the package count and the totals from infTotAP.
        /// infTotAP is read directly, so it must be present for every entry.
        /// </summary>
        [IgnoreAngularGenerator]
        private static IEnumerable<InvoiceDangerousItem> GetDangerousItems(List<InvoiceCteXml.cteProcCTeInfCteInfCTeNormInfModalAereoPeri> peri)
        {
            if (peri == null)
                yield break;

            foreach (var item in peri)
            {
                yield return new InvoiceDangerousItem
                {
                    ONUNumber = item.nONU,
                    DangerousArticlesVolNumber = item.qTotEmb,
                    DangerousArticlesQuantity = item.infTotAP.qTotProd,
                    MeasurementUnitID = item.infTotAP.uniAP
                };
            }
        }

        /// <summary>
        /// Each handling code becomes one entry in input order. Duplicate codes are kept as
        /// separate entries.
        /// </summary>
        [IgnoreAngularGenerator]
        private static IEnumerable<InvoiceHandlingInformation> GetHandlingInformation(List<int> manu)
        {
            if (manu == null)
                yield break;

            foreach (var cod in manu)
            {
                yield return new InvoiceHandlingInformation
                {
                    Code = cod
                };
            }
        }

        /// <summary>
        /// Each road collection order copies its series, number and date, plus the issuer data from
        /// emiOcc, which is read without a null check.
        /// </summary>
        [IgnoreAngularGenerator]
        private static IEnumerable<CollectionOrder> GetColletionOrderList(List<InvoiceCteXml.cteProcCTeInfCteInfCTeNormInfModalRodoOcc> occ)
        {
            if (occ == null)
                yield break;

            foreach (var item in occ)
            {
                yield return new CollectionOrder
                {
                    Serial = item.serie,
                    OccNumber = item.nOcc,
                    EmissionDate = item.dEmi,
                    CNPJ = item.emiOcc.CNPJ,
                    InternalCode = item.emiOcc.cInt,
                    IE = item.emiOcc.IE,
                    UF = item.emiOcc.UF,
                    Phone = item.emiOcc.fone
                };
            }
        }

        /// <summary>
        /// Each ICMS group that is present adds its own entry, so more than one populated group
        /// produces more than one tax row. A null ICMS node gives an empty list.
        /// </summary>
        private static List<InvoiceItemTax> GetInvoiceItemTaxes(InvoiceCteXml.cteProcCTeInfCteImpSxRunICMS icms)
        {
            // This list is returned only when icms is not null. The null case returns a separate
            // empty list.
            var invoiceItemTaxList = new List<InvoiceItemTax>();

            if (icms == null)
                return Enumerable.Empty<InvoiceItemTax>().ToList();

            // All groups except the other-state one share this tax name.
            var taxName = "ICMS";

            // Each group is checked independently in a fixed order, so rows appear as 00, 20, 45,
            // 60, 90, SN, then OutraUF. For example, a node carrying ICMS00 and ICMSOutraUF yields
            // two rows, the ICMS row first.
            if (icms.ICMS00 != null)
            {
                var icms00 = icms.ICMS00;
                invoiceItemTaxList.Add(new InvoiceItemTax
                {
                    Name = taxName,
                    Cst = icms00.CST,
                    Bc = icms00.vBC,
                    Aliq = icms00.pICMS,
                    Tax = icms00.vICMS
                });
            }

            if (icms.ICMS20 != null)
            {
                var icms20 = icms.ICMS20;
                invoiceItemTaxList.Add(new InvoiceItemTax
                {
                    Name = taxName,
                    Cst = icms20.CST,
                    Bc = icms20.vBC,
                    Aliq = icms20.pICMS,
                    Tax = icms20.vICMS,
                    ReductionPercentual = icms20.pRedBCST
                });
            }

            // Group 45 contributes only its CST, and its base, rate and value stay unset.
            if (icms.ICMS45 != null)
            {
                var icms45 = icms.ICMS45;
                invoiceItemTaxList.Add(new InvoiceItemTax
                {
                    Name = taxName,
                    Cst = icms45.CST
                });
            }

            // Group 60 fills the retained base and the credit instead of Bc, so Bc stays unset for
            // this row.
            if (icms.ICMS60 != null)
            {
                var icms60 = icms.ICMS60;
                invoiceItemTaxList.Add(new InvoiceItemTax
                {
                    Name = taxName,
                    Cst = icms60.CST,
                    BcRetained = icms60.vBCSTRet,
                    Aliq = icms60.pICMSSTRet,
                    Tax = icms60.vICMSSTRet,
                    IcmsCred = icms60.vCred
                });
            }

            if (icms.ICMS90 != null)
            {
                var icms90 = icms.ICMS90;
                invoiceItemTaxList.Add(new InvoiceItemTax
                {
                    Name = taxName,
                    Cst = icms90.CST,
                    BcRetained = icms90.pRedBCST,
                    Bc = icms90.vBC,
                    Aliq = icms90.pICMS,
                    Tax = icms90.vICMS,
                    IcmsCred = icms90.vCred
                });
            }

            // ICMSSN contributes only its CST, cast to int.
            if (icms.ICMSSN != null)
            {
                var icmsSN = icms.ICMSSN;
                invoiceItemTaxList.Add(new InvoiceItemTax
                {
                    Name = taxName,
                    Cst = (int)icmsSN.CST
                });
            }

            if (icms.ICMSOutraUF != null)
            {
                var icmsOutraUF = icms.ICMSOutraUF;
                // The other-state group is stored under its own tax name so it can be told apart
                // from regular ICMS rows.
                invoiceItemTaxList.Add(new InvoiceItemTax
                {
                    Name = "ICMSOutraUF",
                    Cst = icmsOutraUF.CST,
                    ReductionPercentual = icmsOutraUF.pRedBCOutraUF,
                    Bc = icmsOutraUF.vBCOutraUF,
                    Aliq = icmsOutraUF.pICMSOutraUF,
                    Tax = icmsOutraUF.vICMSOutraUF
                });
            }

            return invoiceItemTaxList;
        }

        /// <summary>
        /// Builds at most one reference. Type 1 reads the paper NF fields and type 2 reads the NF-e
        /// key; any other type returns an empty list.
        /// </summary>
        private static List<RefInvoiceInformation> GetRefInvoiceInformation(InvoiceCteXml.cteProcCTeInfCteInfCTeNormInfDoc infDoc, int refTypeID)
        {
            // The object is created up front and simply discarded when the type is neither 1 nor
            // 2.
            var refInvoice = new RefInvoiceInformation();

            switch (refTypeID)
            {
                // infDoc.infNF is read directly here. ToInvoice picks type 1 only when that
                // group's nDoc is set, so the group is known to exist on this path.
                case 1:
                    refInvoice.RefDocNumber = infDoc.infNF.nDoc;
                    refInvoice.RefInvoiceSerie = infDoc.infNF.serie;
                    // Convert.ToDateTime parses using the current culture, so how the date text is
                    // read depends on the host's settings.
                    refInvoice.RefInvoiceDate = Convert.ToDateTime(infDoc.infNF.dEmi);
                    refInvoice.RefInvoiceTypeID = refTypeID;
                    break;

                // In the same way, ToInvoice picks type 2 only when infNFe.chave is set, so infNFe
                // exists here.
                case 2:
                    refInvoice.RefAccessKey = infDoc.infNFe.chave;
                    refInvoice.RefInvoiceTypeID = refTypeID;
                    break;

                default:
                    return new List<RefInvoiceInformation>();
            }

            // The result always holds exactly one entry on this path, tagged with the same type
            // the caller passed in.
            return new List<RefInvoiceInformation> { refInvoice };
        }

        #endregion
    }
}
