/*
 * Catalog shapes for the store partner. Product and Variant describe listed goods, with Inventory,
 * Properties and Property nested under variants. ProductPrice, Installment and VariantPrice give
 * the pricing view. The request types VariantRequest, ProductRequest, StockBatchRequest and
 * TagRequest carry only what a write needs, and TagBase holds the fields that Tag and TagRequest
 * share. Money types differ between classes: float on Product and ShippingMethod, decimal on
 * Variant and ShippingCountry, and int on ProductPrice, VariantPrice and Inventory, so values
 * moving between them need explicit conversion.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace RalsaZo.Models.Partners.Vnda
{
    /// <summary>
    /// https://docs.vnda.com.br/reference/put_api-v2-produtos-produto-id-1
    /// </summary>
    public class Product
    {
        public bool active { get; set; }
        public bool available { get; set; }
        /// <summary>
        /// Typed as Tag, so each entry also exposes the computed _type.
        /// </summary>
        public List<Tag> category_tags { get; set; }
        public string description { get; set; }
        public int discount_id { get; set; }
        public string html_description { get; set; }
        public int id { get; set; }
        public string image_url { get; set; }
        public List<decimal> installments { get; set; }
        public int min_quantity { get; set; }
        public string name { get; set; }
        public bool on_sale { get; set; }
        public string plain_description { get; set; }
        public float price { get; set; }
        public string product_type { get; set; }
        public Rating rating { get; set; }
        public string reference { get; set; }
        public float sale_price { get; set; }
        public string slug { get; set; }
        public List<string> tag_names { get; set; }
        public DateTime updated_at { get; set; }
        public string url { get; set; }
        /// <summary>
        /// Held as plain objects rather than Variant, so reading variant fields needs a conversion.
        /// </summary>
        public List<Object> variants { get; set; }
        public object discount_rule { get; set; }
    }

    public class Rating
    {
        public string votes { get; set; }
        public string rating { get; set; }
    }
    public class Variant
    {
        /// <summary>
        /// Explicitly sets the nullable members and the reference members to null; id, quantity and
        /// the other value types start at 0 or false.
        /// </summary>
        public Variant()
        {
            this.image_url = null;
            this.installments = null;
            this.inventories = null;
            this.product_id = null;
            this.properties = null;
            this.quantity_sold = null;
            this.sale_price = null;
            this.slug = null;
            this.stock = null;
            this.updated_at = null;
        }
        public int id { get; set; }
        public bool main { get; set; }
        public bool available { get; set; }
        public string sku { get; set; }
        public string name { get; set; }
        public string slug { get; set; }
        public int min_quantity { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// quantity_sold, stock, updated_at and sale_price are nullable, so null means not
        /// provided, unlike quantity and price, which read 0 when unset.
        /// </summary>
        public int? quantity_sold { get; set; }
        public int? stock { get; set; }
        public object custom_attributes { get; set; }
        /// <summary>
        /// properties groups up to three Property entries; VariantRequest also adds property1 to
        /// property3 directly.
        /// </summary>
        public Properties properties { get; set; }
        public DateTime? updated_at { get; set; }
        public decimal price { get; set; }
        public List<decimal> installments { get; set; }
        public int available_quantity { get; set; }
        public float weight { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public float length { get; set; }
        public int handling_days { get; set; }
        /// <summary>
        /// Each Inventory entry carries a place_id and a variant_id, which link a stock count to a
        /// place for this variant.
        /// </summary>
        public List<Inventory> inventories { get; set; }
        public decimal? sale_price { get; set; }
        public string image_url { get; set; }

        public int? product_id { get; set; }
        public int norder { get; set; }
    }

    public class Inventory
    {
        public DateTime created_at { get; set; }
        public int id { get; set; }
        public object name { get; set; }
        public int place_id { get; set; }
        public int price { get; set; }
        public int quantity { get; set; }
        public int quantity_sold { get; set; }
        public int sale_price { get; set; }
        public string slug { get; set; }
        public DateTime updated_at { get; set; }
        public int variant_id { get; set; }
        public string place_name { get; set; }
    }

    public class Properties
    {
        public Property property1 { get; set; }
        public Property property2 { get; set; }
        public Property property3 { get; set; }
    }

    public class Property
    {
        public bool defining { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Inherits every Variant member, including properties, and adds the same three Property slots
    /// at top level plus barcode. An instance can therefore carry property data in both places, and
    /// nothing keeps the two equal.
    /// </summary>
    public class VariantRequest : Variant
    {
        public Property property1 { get; set; }
        public Property property2 { get; set; }
        public Property property3 { get; set; }
        public string barcode { get; set; }
    }
    /// <summary>
    /// https://docs.vnda.com.br/reference/put_api-v2-produtos-produto-id-1
    /// </summary>
    public class ProductRequest
    {
        public string name { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public string reference { get; set; }
        /// <summary>
        /// tag_list is one string, unlike tag_names on Product, which is a list.
        /// </summary>
        public string tag_list { get; set; }
    }

    /// <summary>
    /// https://docs.vnda.com.br/reference/get_api-v2-produtos-produto-id-price-1
    /// </summary>
    public class ProductPrice
    {
        public bool available { get; set; }
        public bool on_sale { get; set; }
        /// <summary>
        /// All amounts here are int, so they cannot hold fractional values, unlike Product.price
        /// and Product.sale_price, which are float.
        /// </summary>
        public int price { get; set; }
        public int sale_price { get; set; }
        public int intl_price { get; set; }
        public object discount_rule { get; set; }
        public List<Installment> installments { get; set; }
        public DateTime updated_at { get; set; }
        public List<VariantPrice> variants { get; set; }
    }

    public class Installment
    {
        /// <summary>
        /// Every field except interest is int, so the rate and amounts hold whole numbers only.
        /// </summary>
        public int number { get; set; }
        public int price { get; set; }
        public bool interest { get; set; }
        public int interest_rate { get; set; }
        public int total { get; set; }
    }

    public class VariantPrice
    {
        public bool available { get; set; }
        public bool on_sale { get; set; }
        public bool main { get; set; }
        public string sku { get; set; }
        public int price { get; set; }
        public int sale_price { get; set; }
        public int intl_price { get; set; }
        public Properties properties { get; set; }
        public int stock { get; set; }
        public List<Installment> installments { get; set; }
    }

    public class ProductImage
    {
        public ProductImage()
        {
            // Leaves id and updated_at null, so a new image has no identifier or timestamp until
            // they are assigned; variant_ids also starts null, not empty.
            this.id = null;
            this.updated_at = null;
        }
        public int? id { get; set; }
        public string url { get; set; }
        public DateTime? updated_at { get; set; }
        public List<int> variant_ids { get; set; }
    }

    public class VariantImage
    {
        public string url { get; set; }
        public DateTime? updated_at { get; set; }
    }
    public class ShippingMethod
    {
        public string name { get; set; }
        public string value { get; set; }
        /// <summary>
        /// price is float, while each ShippingCountry price is decimal.
        /// </summary>
        public float price { get; set; }
        public string description { get; set; }
        public int delivery_days { get; set; }
        public float value_needed_to_discount { get; set; }
        public int shipping_method_id { get; set; }
        public string notice { get; set; }
        public List<ShippingCountry> countries { get; set; }
    }

    public class ShippingCountry
    {
        public string country { get; set; }
        public decimal price { get; set; }
    }

    /// <summary>
    /// Holds a quantity and a zip code kept as a string, so leading zeros are not lost.
    /// </summary>
    public class ShippingMethodsRequest
    {
        public int quantity { get; set; }
        public string zip { get; set; }
    }

    /// <summary>
    /// https://docs.vnda.com.br/reference/post_api-v2-variant-batch-update
    /// </summary>
    public class StockBatchRequest
    {
        /// <summary>
        /// Each stock entry identifies the variant by sku and the place by place_id, the same
        /// place_id that Inventory carries.
        /// </summary>
        public string sku { get; set; }
        public int quantity { get; set; }
        public int place_id { get; set; }
    }

    /// <summary>
    /// https://docs.vnda.com.br/reference/get_api-v2-tags-tag-name-1
    /// </summary>
    public class TagBase
    {
        /// <summary>
        /// Shared by Tag and TagRequest, so a field added here appears in both.
        /// </summary>
        public string name { get; set; }
        public string title { get; set; }
        public string description { get; set; }
    }

    public class Tag : TagBase
    {
        public string subtitle { get; set; }
        public string type { get; set; }
        public string tag_type { get; set; }
        public int products_count { get; set; }
        public string image_url { get; set; }
        public DateTime updated_at { get; set; }
        /// <summary>
        /// Prefers tag_type and falls back to type only when tag_type is null or empty. With
        /// tag_type "" and type "menu" the result is "menu"; with tag_type "x" it is "x"; with both
        /// null it is null.
        /// </summary>
        public string _type { get { return String.IsNullOrEmpty(this.tag_type) ? this.type : this.tag_type; } }
    }

    public class TagRequest : TagBase
    {
        public string blurb { get; set; }
        /// <summary>
        /// show_in_carts is a plain bool, so it is false if never set.
        /// </summary>
        public bool show_in_carts { get; set; }
    }
}
