/*
 * Object graph for one tracked delivery, with snake_case property names matching the payload keys.
 * NacionalResponse is the root and each nested object has its own class. The history and events
 * lists are created in the constructor. History and Event take parallel type families whose shapes
 * match but whose types differ. Properties typed object (pricing, landline2, updated_at, datetime)
 * take any value untyped. LoggiOrder is a separate flat record of strings that no other type here
 * references.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Carrier.Loggi
{
    [Common.IgnoreAngularGenerator]
    public class NacionalResponse
    {
        /// <summary>
        /// Both lists start empty, so a directly built response can be enumerated without null
        /// checks; the public setters can still assign null.
        /// </summary>
        public NacionalResponse()
        {

            this.history = new List<History>();
            this.events = new List<Event>();
        }
        /// <summary>
        /// The top-level status uses Status, which has only category and message; per-event
        /// statuses use the richer Status2.
        /// </summary>
        public Status status { get; set; }
        public int total_items { get; set; }
        public List<History> history { get; set; }
        public int weight { get; set; }
        public int item { get; set; }
        public Driver driver { get; set; }
        public Route route { get; set; }
        public Destination destination { get; set; }
        public Package_Batch package_batch { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        public int length { get; set; }
        public int slo { get; set; }
        /// <summary>
        /// Typed object, so whatever value arrives is kept untyped and its shape must be checked at
        /// runtime.
        /// </summary>
        public object pricing { get; set; }
        public Company company { get; set; }
        public string tracking_key { get; set; }
        public List<Event> events { get; set; }
        public int order { get; set; }
        public Recipient recipient { get; set; }
        public int id { get; set; }
        public string instructions { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Status
    {
        public string category { get; set; }
        public string message { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Driver
    {
        public string vehicle_model { get; set; }
        public string mobile_1 { get; set; }
        public string license_plate { get; set; }
        public string rg { get; set; }
        public string full_name { get; set; }
        public Photo_Urls photo_urls { get; set; }
        public int customer_rating { get; set; }
    }
    [Common.IgnoreAngularGenerator]
    public class Photo_Urls
    {
        /// <summary>
        /// The underscore keeps the name legal because default is a C# keyword; a key spelled
        /// plainly default does not match _default by name alone.
        /// </summary>
        public string _default { get; set; }
        public string profilehighres { get; set; }
        public string profileeditview { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Route
    {
        public int index { get; set; }
        public int id { get; set; }
        public string display_index { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Destination
    {
        public Pos pos { get; set; }
        public string address { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Pos
    {
        /// <summary>
        /// float keeps about 7 significant digits, so a coordinate such as -46.633308 may lose its
        /// last decimal.
        /// </summary>
        public float lat { get; set; }
        public float lng { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Package_Batch
    {
        public string transport_type { get; set; }
        public int id { get; set; }
        public string transport_type_display { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Company
    {
        public string landline { get; set; }
        public object landline2 { get; set; }
        public string name { get; set; }
        public int id { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Recipient
    {
        public string phone { get; set; }
        public string name { get; set; }
        public string email { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class History
    {
        public Ack ack { get; set; }
        public Status1 status { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Ack
    {
        public Signature_Image signature_image { get; set; }
        public Signed_By signed_by { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Signature_Image
    {
        public string url { get; set; }
        public string unavailable_url { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Signed_By
    {
        public string document { get; set; }
        public string name { get; set; }
    }
    /// <summary>
    /// Ack1, Signature_Image1 and Signed_By1 have the same members as Ack, Signature_Image and
    /// Signed_By, but they are distinct types, so one cannot be assigned to the other.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Event
    {
        public Ack1 ack { get; set; }
        public Status2 status { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Ack1
    {
        public Signature_Image1 signature_image { get; set; }
        public Signed_By1 signed_by { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Signature_Image1
    {
        public string url { get; set; }
        public string unavailable_url { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Signed_By1
    {
        public string document { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Adds code, eta and action to category and message; updated_at is object, so no date parsing
    /// happens when it is bound.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Status2
    {
        public string category { get; set; }
        public int code { get; set; }
        public Eta eta { get; set; }
        public string action { get; set; }
        public string message { get; set; }
        public object updated_at { get; set; }
    }

    /// <summary>
    /// datetime is object, not DateTime, so its text or value is stored as received.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Eta
    {
        public int waypoints_before { get; set; }
        public object datetime { get; set; }
    }
    /// <summary>
    /// Every field is a string, numeric measures included, with their units carried in the names.
    /// For example, Package_Weight_g "1500" is 1500 grams and must be parsed before any arithmetic.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class LoggiOrder
    {
        public string TrackingKey { get; set; }
        public string BarCode { get; set; }
        public string Recipient_Name { get; set; }
        public string Recipient_Email { get; set; }
        public string Recipient_Phone_Number { get; set; }
        public string Recipient_Cpf_Cnpj { get; set; }
        public string Recipient_Inscricao_Estadual { get; set; }
        public string Address_Street { get; set; }
        public string Address_Number { get; set; }
        public string Address_Complement { get; set; }
        public string Vicinity { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip_Code { get; set; }
        public string Nf_Key { get; set; }
        public string Nf_Series { get; set; }
        public string Nf_Number { get; set; }
        public string Nf_Volume_Number { get; set; }
        public string Nf_Total_Volumes { get; set; }
        public string Nf_Total_Value { get; set; }
        public string Package_Weight_g { get; set; }
        public string Package_Length_cm { get; set; }
        public string Package_Width_cm { get; set; }
        public string Package_Height_cm { get; set; }
    }
}
