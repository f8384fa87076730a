/*
 * Shapes for order requests and for the responses to login, order creation, status lookup and shop
 * listing. Each response wraps its payload in a data object, then in a property named for the
 * operation. Lists of shops and tracking links arrive as edges, each holding one node. The
 * Address_Components alias reuses the component type from the location models inside AddressData.
 * Property casing varies between types, camelCase in some and PascalCase in others.
 */
using Address_Components = RalsaZo.Models.Location.ZipCodePartner.Address_Components;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Carrier.Loggi
{
    /// <summary>
    /// The path is data.login.user, and user is Object, so its fields are not bound to any class.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class AuthenticationResponse
    {
        public LoginData data { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class LoginData
    {
        public Login login { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Login
    {
        public Object user { get; set; }
    }


    /// <summary>
    /// Coordinates here are Double, while Location below uses float.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class AddressObject
    {
        public Double Lat { get; set; }
        public Double Lng { get; set; }
        public String Address { get; set; }
        public String Complement { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Package
    {
        public Int32 PickupIndex { get; set; }
        public RecipientObject Recipient { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class RecipientObject
    {
        public String Name { get; set; }
        public String Phone { get; set; }
    }
    /// <summary>
    /// Value and Changes are text, and Method is an integer code.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Charge
    {
        public String Value { get; set; }
        public Int32 Method { get; set; }
        public String Changes { get; set; }
    }
    /// <summary>
    /// Int32 sizes hold whole numbers only.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Dimensions
    {
        public Int32 Width { get; set; }
        public Int32 Height { get; set; }
        public Int32 Lenght { get; set; }
    }


    [Common.IgnoreAngularGenerator]
    public class OrderResponse
    {
        public OrderResponseData data { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class OrderResponseData
    {
        public Createorder createOrder { get; set; }
    }
    /// <summary>
    /// success, orders and errors arrive side by side; errors entries are object, so any error
    /// shape is accepted.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Createorder
    {
        public Boolean success { get; set; }
        public Shop shop { get; set; }
        public List<Order> orders { get; set; }
        public List<object> errors { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Shop
    {
        public int pk { get; set; }
        public string name { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Order
    {
        public int pk { get; set; }
        public string trackingKey { get; set; }
        public List<OrderPackage> packages { get; set; }
    }
    /// <summary>
    /// pickupWaypoint and waypoint have the same members but are separate types.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class OrderPackage
    {
        public int pk { get; set; }
        public string status { get; set; }
        public Pickupwaypoint pickupWaypoint { get; set; }
        public Waypoint waypoint { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Pickupwaypoint
    {
        public int index { get; set; }
        public string indexDisplay { get; set; }
        public int eta { get; set; }
        public int legDistance { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Waypoint
    {
        public int index { get; set; }
        public string indexDisplay { get; set; }
        public int eta { get; set; }
        public int legDistance { get; set; }
    }


    [Common.IgnoreAngularGenerator]
    public class StatusResponse
    {
        public StatusResponseData data { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class StatusResponseData
    {
        public List<Retrieveorderswithtrackingkey> retrieveOrdersWithTrackingKey { get; set; }
    }
    /// <summary>
    /// Entries sit in a list under data, so one lookup can return several orders; totalTime and
    /// currentDriverPosition stay untyped.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Retrieveorderswithtrackingkey
    {
        public string status { get; set; }
        public string statusDisplay { get; set; }
        public int originalEta { get; set; }
        public Object totalTime { get; set; }
        public Pricing pricing { get; set; }
        public List<OrderStatusPackage> packages { get; set; }
        public Object currentDriverPosition { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Pricing
    {
        public string totalCm { get; set; }
    }
    /// <summary>
    /// A tracking link is reached as
    /// data.retrieveOrdersWithTrackingKey[0].packages[0].shareds.edges[0].node.trackingUrl, and any
    /// missing list along that path yields null.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class OrderStatusPackage
    {
        public int pk { get; set; }
        public Shareds shareds { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Shareds
    {
        public List<StatusEdge> edges { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class StatusEdge
    {
        public StatusNode node { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class StatusNode
    {
        public string trackingUrl { get; set; }
    }

    /// <summary>
    /// Unlike most response types here, these properties use PascalCase names.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class ShopsResponse
    {
        public ShopsData Data { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class ShopsData
    {
        public Allshops AllShops { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Allshops
    {
        public List<Edge> Edges { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Edge
    {
        public Node Node { get; set; }
    }
    /// <summary>
    /// Each edge's Node holds one shop, with its address and a list of charge option labels.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Node
    {
        public string Name { get; set; }
        public string PickupInstructions { get; set; }
        public int Pk { get; set; }
        public Pricingareadiscount PricingAreaDiscount { get; set; }
        public Address Address { get; set; }
        public List<Chargeoption> ChargeOptions { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Pricingareadiscount
    {
        public string Value { get; set; }
        public string Percentage { get; set; }
    }
    /// <summary>
    /// AddressData here is a string, not the AddressData class below, so any structured content
    /// arrives as text.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Address
    {
        public string Pos { get; set; }
        public string AddressSt { get; set; }
        public string AddressData { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Chargeoption
    {
        public string Label { get; set; }
    }
    /// <summary>
    /// Location data sits under geometry.location as floats, and address_components reuses the
    /// aliased type.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class AddressData
    {
        public Geometry geometry { get; set; }
        public Address_Components[] address_components { get; set; }
        public bool partial_match { get; set; }
        public string formatted_address { get; set; }
        public string[] types { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Geometry
    {
        public Location location { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Location
    {
        public float lat { get; set; }
        public float lng { get; set; }
    }
}
