/*
 * Defines the item, option group and option shapes, plus Price and Scheduled. An Item may nest
 * OptionGroup entries, each of which lists Option entries. Item, OptionGroup and Option extend
 * BaseModel, so each carries an Error. Amounts on Item and Option are double, while Price holds
 * nullable decimals.
 */
using System;
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class Item : BaseModel
    {
        public int index { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public string imagePath { get; set; }
        public string externalCode { get; set; }
        public string ean { get; set; }
        /// <summary>
        /// quantity, unitPrice, addition, optionsPrice and totalPrice are double. Combining them
        /// with Price.value needs an explicit cast, because C# has no implicit conversion between
        /// double and decimal.
        /// </summary>
        public double quantity { get; set; }
        public string unit { get; set; }
        public double unitPrice { get; set; }
        public string status { get; set; }
        public double addition { get; set; }
        public double optionsPrice { get; set; }
        public double totalPrice { get; set; }
        public string observations { get; set; }
        /// <summary>
        /// A single Option kept beside the optionGroups list. The two are set independently, and
        /// nothing here keeps them consistent.
        /// </summary>
        public Option option { get; set; }
        public string description { get; set; }
        public Price price { get; set; }
        public List<OptionGroup> optionGroups { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Price
    {
        /// <summary>
        /// Nullable, so null means the value was never set, which differs from a price of 0m. Read
        /// it with value ?? 0m or check HasValue.
        /// </summary>
        public decimal? value { get; set; }
        public decimal? originalValue { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Scheduled
    {
        public System.DateTime deliveryDateTimeStart { get; set; }
        public System.DateTime deliveryDateTimeEnd { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class OptionGroup : BaseModel
    {
        public string id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        public int sequence { get; set; }
        /// <summary>
        /// min and max are non-nullable and read as 0 when unset.
        /// </summary>
        public int min { get; set; }
        public int max { get; set; }
        public string externalCode { get; set; }
        public int index { get; set; }
        public List<Option> options { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Option : BaseModel
    {
        public int index { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public string externalCode { get; set; }
        public string status { get; set; }
        public double quantity { get; set; }
        public string unit { get; set; }
        public double unitPrice { get; set; }
        public double addition { get; set; }
        public string imagePath { get; set; }
        public Price price { get; set; }
    }
}
