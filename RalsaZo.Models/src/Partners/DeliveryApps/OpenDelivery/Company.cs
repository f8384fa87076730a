/*
 * Describes an OpenDelivery merchant catalogue as nested data classes with no behaviour: Company
 * is the root, holding basic info, services, menus, items, categories, item offers, option groups
 * and availabilities. Each Service nests a ServiceArea made of polygons and radius rings, each
 * with its own delivery price, and ServiceHours made of weekly and holiday time windows. Money is
 * carried as decimal with a separate currency string, while coordinates are float. Offers and
 * services point at other entries by string ids, which nothing here checks.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    [IgnoreAngularGenerator]
    public class Company
    {
        /// <summary>
        /// lastUpdate is non-nullable, so a payload that omits it leaves DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime lastUpdate { get; set; }
        public int TTL { get; set; }
        public string id { get; set; }
        public string status { get; set; }
        public BasicInfo basicInfo { get; set; }
        public List<Service> services { get; set; }
        public List<Menu> menus { get; set; }
        public List<Item> items { get; set; }
        public List<Category> categories { get; set; }
        public List<Itemoffer> itemOffers { get; set; }
        public List<OptionGroup> optionGroups { get; set; }
        public List<Availability> availabilities { get; set; }
    }

    [IgnoreAngularGenerator]
    public class BasicInfo
    {
        public string name { get; set; }
        public string document { get; set; }
        public string corporateName { get; set; }
        public string description { get; set; }
        /// <summary>
        /// averageTicket is nullable and so can tell a missing value from zero;
        /// averagePreparationTime, a plain int, cannot and reads 0 when absent.
        /// </summary>
        public int? averageTicket { get; set; }
        public int averagePreparationTime { get; set; }
        public MinorderValue minOrderValue { get; set; }
        public string merchantType { get; set; }
        public List<string> merchantCategories { get; set; }
        public Address address { get; set; }
        public List<string> contactEmails { get; set; }
        public ContactPhones contactPhones { get; set; }
        public LogoImage logoImage { get; set; }
        public BannerImage bannerImage { get; set; }
        public DateTime? createdAt { get; set; }
    }

    [IgnoreAngularGenerator]
    public class MinorderValue
    {
        /// <summary>
        /// decimal keeps amounts such as 12.90 exact; the currency code travels beside it as free
        /// text and is not validated.
        /// </summary>
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ContactPhones
    {
        public string commercialNumber { get; set; }
        public string whatsappNumber { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LogoImage
    {
        /// <summary>
        /// LogoImage, BannerImage and Image share the URL and CRC32 shape but are distinct types,
        /// so one cannot be assigned to another without copying the fields.
        /// </summary>
        public string URL { get; set; }
        public string CRC32 { get; set; }
    }

    [IgnoreAngularGenerator]
    public class BannerImage
    {
        public string URL { get; set; }
        public string CRC32 { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Service
    {
        public string id { get; set; }
        public string status { get; set; }
        public string serviceType { get; set; }
        /// <summary>
        /// menuId is a plain string id; nothing here ties it to an entry in Company.menus.
        /// </summary>
        public string menuId { get; set; }
        public ServiceArea serviceArea { get; set; }
        public ServiceHours serviceHours { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ServiceArea
    {
        public string id { get; set; }
        /// <summary>
        /// An area may list polygons, a radius set, or both; these classes do not require either to
        /// be present.
        /// </summary>
        public List<Polygon> polygon { get; set; }
        public GeoRadius geoRadius { get; set; }
    }

    [IgnoreAngularGenerator]
    public class GeoRadius
    {
        /// <summary>
        /// float holds about seven significant digits, so near 23 degrees of latitude the stored
        /// values move in steps of roughly 0.000002 degrees.
        /// </summary>
        public float geoMidpointLatitude { get; set; }
        public float geoMidpointLongitude { get; set; }
        public List<Radius> radius { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Radius
    {
        public int size { get; set; }
        public RadiusPrice price { get; set; }
        /// <summary>
        /// estimateDeliveryTime is nullable here but a plain int in Polygon, so an omitted value
        /// reads as null for a radius ring and as 0 for a polygon.
        /// </summary>
        public int? estimateDeliveryTime { get; set; }
    }

    [IgnoreAngularGenerator]
    public class RadiusPrice
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Polygon
    {
        /// <summary>
        /// The polygon is the list of its vertices in order; no minimum count or closing point is
        /// enforced.
        /// </summary>
        public List<GeocoorDinate> geoCoordinates { get; set; }
        public Price1 price { get; set; }
        public int estimateDeliveryTime { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Price1
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class GeocoorDinate
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ServiceHours
    {
        public string id { get; set; }
        public List<WeekHour> weekHours { get; set; }
        public List<HoliDayHour> holidayHours { get; set; }
    }

    [IgnoreAngularGenerator]
    public class WeekHour
    {
        /// <summary>
        /// timePeriods is a single window, so one WeekHour applies the same hours to every day it
        /// names; days with different hours need separate entries.
        /// </summary>
        public List<string> dayOfWeek { get; set; }
        public Timeperiods timePeriods { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Timeperiods
    {
        /// <summary>
        /// Times are kept as strings, so any range check needs parsing first; comparing them as
        /// text only orders correctly when every value uses the same fixed-width format.
        /// </summary>
        public string startTime { get; set; }
        public string endTime { get; set; }
    }

    [IgnoreAngularGenerator]
    public class HoliDayHour
    {
        /// <summary>
        /// date is a string too, not a DateTime, so no format is enforced on it.
        /// </summary>
        public string date { get; set; }
        public Timeperiods timePeriods { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Image
    {
        public string URL { get; set; }
        public string CRC32 { get; set; }
    }

    [IgnoreAngularGenerator]
    public class NutritionalInfo
    {
        public string description { get; set; }
        public string calories { get; set; }
        /// <summary>
        /// These lists hold untyped object elements, so a reader must check each element's runtime
        /// type before using it.
        /// </summary>
        public List<object> allergen { get; set; }
        public List<object> additives { get; set; }
        public List<object> suitableDiet { get; set; }
        public bool isAlcoholic { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Itemoffer
    {
        public string id { get; set; }
        /// <summary>
        /// itemId, availabilityId and optionGroupsId are string ids; nothing here checks that they
        /// match entries in the Company lists.
        /// </summary>
        public string itemId { get; set; }
        public int index { get; set; }
        public Price price { get; set; }
        public List<string> availabilityId { get; set; }
        public List<string> optionGroupsId { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Price
    {
        public decimal value { get; set; }
        /// <summary>
        /// originalValue is non-nullable, so an offer sent without it carries 0, not null.
        /// </summary>
        public decimal originalValue { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Option
    {
        public string id { get; set; }
        public string itemId { get; set; }
        public int index { get; set; }
        public Price price { get; set; }
        public int maxPermitted { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Availability
    {
        public string id { get; set; }
        /// <summary>
        /// startDate and endDate are strings whose format is whatever the payload supplied.
        /// </summary>
        public string startDate { get; set; }
        public string endDate { get; set; }
        /// <summary>
        /// Each Hour pairs a day list with one time window, the same shape as WeekHour.
        /// </summary>
        public List<Hour> hours { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Hour
    {
        public List<string> dayOfWeek { get; set; }
        public Timeperiods timePeriods { get; set; }
    }
}
