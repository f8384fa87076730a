/*
 * Gathers an invoice's transport data in one flat class: volumes and weights, shipping type, the
 * carrier's identity and address, road, rail and waterway sections, containers, insurance and
 * multimodal links. Every list property starts null, and nullable numbers let an unset value stay
 * apart from zero.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceCarrier
    {
        /// <summary>
        /// The volume amounts, values and weights are nullable doubles, so they carry binary
        /// rounding and use null for an absent value.
        /// </summary>
        public string VehiclePlate { get; set; }
        public string VolumeType { get; set; }
        public string VolumeNumber { get; set; }
        public string VolumeMark { get; set; }
        public double? VolumeAmount { get; set; }
        public int? MeasureTypeID { get; set; }
        public double? VolumeValue { get; set; }
        public double? NetWeight { get; set; }
        public double? GrossWeight { get; set; }
        /// <summary>
        /// ShippingTypeID is a plain int that is 0 when unset. ShippingTypeCode sits beside it and
        /// is not derived from it.
        /// </summary>
        public int ShippingTypeID { get; set; }
        public string ShippingTypeCode { get; set; }

        public string CnpjCpf { get; set; }
        public string Name { get; set; }
        public int? Crt { get; set; }
        public string Ie { get; set; }
        public string IeST { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode { get; set; }
        public string VehicleState { get; set; }

        /// <summary>
        /// This structured address sits beside the flat Address, City, State and Zipcode strings,
        /// and nothing here keeps the two in step.
        /// </summary>
        public RalsaZo.Models.Person.CompanyAddress CarrierAddress { get; set; }

        public string AnttCode { get; set; }

        public List<CollectionOrder> CollectionOrderList { get; set; }

        public DateTime? ExpectedDeliveryDate { get; set; }

        public int? FareClassID { get; set; }
        public double? FareValue { get; set; }

        public string DraftNumber { get; set; }
        public string OperationNumber { get; set; }

        public List<InvoiceHandlingInformation> HandlingInformation { get; set; }


        public string FareCode { get; set; }

        //RODO
        public List<InvoiceDangerousItem> InvoiceDangerousItem { get; set; }
        

        //Modal Ferroviário
        public int? TrafficTypeID { get; set; }
        /// <summary>
        /// The rail fields are nullable and the rail list starts null, so they stay empty when
        /// unset.
        /// </summary>
        public int? BillingResponsibleID { get; set; }
        public int? IssuerRailway { get; set; } //camp 3.8.17
        public double? MutualTrafficFreightValue { get; set; } //frete unitario
        public string DanfeCTeOrigin { get; set; } //camp 3.8.24
        public string RailwayFlow { get; set; }
        public List<RailwayInvolved> RailwayInvolvedList { get; set; }

        //Modal Aquaviario
        
        public double? InstallmentAFRMM { get; set; }
        public double? AdditionalShipping { get; set; }
        public string ShipIdentification { get; set; }        
        public List<InvoiceFerry> FerryList { get; set; }        
        public int? TripNumber { get; set; }
        public int? TripDirectionID { get; set; }

        public string ShipIrin { get; set; }


        public List<InvoiceContainerDetail> ContainerDetails { get; set; }

        public string OperatorCertificateNumber { get; set; }

        public int? TradableIndicatorID { get; set; }

        public string InsurerName { get; set; }

        public string InsurerCNPJ { get; set; }

        public string PolicyNumber { get; set; }

        public string RegistrationNumber { get; set; }
        public string MultimodalAccessKey { get; set; }
        /// <summary>
        /// A nullable bool: null means not stated and is kept apart from false.
        /// </summary>
        public bool? isMultimodalCte { get; set; }




    }
}
