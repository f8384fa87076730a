/*
 * Data shapes for the marketplace: an order's buyer with its billing address, and a product with
 * its list of images. The classes hold no logic and link only by containment. ClientOrder holds
 * one AddressRequestOrder, and Product holds a list of Image.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Marketplace
{
    /// <summary>
    /// A buyer company of the marketplace, as an order brings it.
    /// </summary>
    public class ClientOrder
    {
        /// <summary>
        /// Nullable, so a buyer can arrive without an ID, and readers must check HasValue before
        /// using it.
        /// </summary>
        public int? clientID { get; set; }
        public string cnpj { get; set; }
        public string companyName { get; set; }
        public string contactCpf { get; set; }
        public string email { get; set; }
        public string ie { get; set; }
        public string phone { get; set; }
        /// <summary>
        /// Nothing here creates the address, so it is null unless it is assigned.
        /// </summary>
        public AddressRequestOrder billingAddress { get; set; }
    }

    /// <summary>
    /// An address of a marketplace order (billing or delivery).
    /// </summary>
    public class AddressRequestOrder
    {
        public string street { get; set; }
        public string number { get; set; }
        public string complement { get; set; }
        public string quarter { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string zipcode { get; set; }
    }

    /// <summary>
    /// The public shape of a marketplace item.
    /// </summary>
    public class Product
    {
        public int ProductID { get; set; }
        public string Barcode { get; set; }
        public string Ncm { get; set; }
        public string Brand { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool isActive { get; set; }
        public string ItemCategory { get; set; }
        public string ItemGroup { get; set; }
        public string ItemSubcategory { get; set; }
        /// <summary>
        /// StockQuantity, ItemsInPackage and PackagesInBox are decimal while the two sale
        /// quantities below are int. Fractional stock and package counts can be represented, but
        /// fractional minimum and multiple quantities cannot.
        /// </summary>
        public decimal StockQuantity { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// Kept apart from HasBox, and nothing here clears it when HasBox is false.
        /// </summary>
        public decimal BoxValue { get; set; }
        public bool HasBox { get; set; }
        public decimal ItemsInPackage { get; set; }
        public decimal PackagesInBox { get; set; }
        public int MinimumSaleQuantity { get; set; }
        public int MultipleQuantity { get; set; }
        public string SellerCode { get; set; }
        /// <summary>
        /// Means the Image class below, not System.Drawing.Image, because only
        /// System.Collections.Generic is imported here.
        /// </summary>
        public List<Image> Images { get; set; }
    }

    /// <summary>
    /// A product image by its URL.
    /// </summary>
    public class Image
    {
        /// <summary>
        /// As the only constructor, it makes every Image start with a URL, although the public
        /// setter still lets it change or become null later.
        /// </summary>
        public Image(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
    }
}
