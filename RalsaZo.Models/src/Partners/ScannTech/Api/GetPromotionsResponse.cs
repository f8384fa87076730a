/*
 * Turns a raw promotion listing into display-ready promotion objects. GetPromotionsResponseApi
 * carries GetPromotionsResult records, whose detalles hold condition and benefit groups, each
 * group with a quantity and its articles. The ScannTechPromotion constructor copies the id, type,
 * dates, limits and amounts from one result and flattens each group's articles into
 * ScannTechProduct lists. Only then does it assign Description, whose setter fills a type-specific
 * template with those values. Unparseable dates or type text leave default values, and absent
 * amounts stay null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels;
using RalsaZo.Models.Partners.FidelityProgram.Partners.ScannTech;

namespace RalsaZo.Models.Partners.ScannTech.Api
{
    public class GetPromotionsResponseApi : BaseResponse
    {
        public int total { get; set; }
        public List<GetPromotionsResult> results { get; set; }

        /// <summary>
        /// No code here derives this list from results; it stays null until a caller assigns it.
        /// </summary>
        public List<ScannTechPromotion> promotionList { get; set; }

    }

    public class ScannTechPromotion
    {
        /// <summary>
        /// ID
        /// </summary>
        public int PromotionID { get; set; }

        /// <summary>
        /// Descripcion
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// The getter returns the stored text, while the setter treats the incoming value as a
        /// template and stores the filled-in result, so reading it back may differ from what was
        /// assigned. The setter reads the amounts, DiscountValue, FixedPrice and both product
        /// lists, so those must be set first. Writing the lowercase description property skips
        /// substitution entirely.
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                var newDescription = value;
                var productText = "";
                // A null amount counts as not 1, so a missing condition amount picks the plural
                // word.
                if (ItemsConditionsAmount == 1)
                {
                    productText = "produto";
                }
                else
                {
                    productText = "produtos";
                }
                // ConditionProducts and BenefitProducts are null when the promotion has no
                // conditions or no benefits, and are then treated as empty.
                var conditionsText = ItemsConditionsAmount.ToString() + ' ' + productText + " (" + string.Join(", ", (this.ConditionProducts ?? new List<ScannTechProduct>()).Select(x => x.ProductName).ToArray()) + ")";
                var benefitsText = ItemsBenefitAmount.ToString() + ' ' + productText + " (" + string.Join(", ", (this.BenefitProducts ?? new List<ScannTechProduct>()).Select(x => x.ProductName).ToArray()) + ")";
                // Replace is ordinal and case-sensitive, so every lowercase x, y or z in the
                // template is replaced, including letters inside ordinary words. Inserted product
                // names are not scanned again for these letters. Example:
                // template "x por y" with 2 conditions and 1 to pay gives "2 produtos (A, B) por
                // 1".
                switch (PromotionType)
                { 

                    // Any type not listed keeps the template unchanged. The listed types need a
                    // non-null template, because Replace and Regex.Replace throw on null input.
                    case ScannTechPromotionTypeEnum.LLEVA_PAGA:
                        newDescription = newDescription.Replace("y", ItemsToPayAmount.ToString());
                        newDescription = newDescription.Replace("x", conditionsText);
                        break;
                    case ScannTechPromotionTypeEnum.DESCUENTO_VARIABLE:
                        // Doubles print in the current culture's format, so 2.5 may appear as 2,5,
                        // and a null value prints as nothing.
                        newDescription = newDescription.Replace("y", DiscountValue.ToString());
                        newDescription = newDescription.Replace("x", conditionsText);
                        break;
                    case ScannTechPromotionTypeEnum.PRECIO_FIJO:
                        newDescription = newDescription.Replace("y", FixedPrice.ToString());
                        newDescription = newDescription.Replace("x", conditionsText);
                        break;
                    case ScannTechPromotionTypeEnum.ADICIONAL_REGALO:
                        // One regex pass handles both letters, so text inserted for x is never
                        // rescanned for y. Example: template "x + y" with condition amount 1 (A)
                        // and benefit amount 1 (C) gives "1 produto (A) + 1 produto (C)".
                        newDescription = Regex.Replace(newDescription, "[xy]", m => m.Value == "x"
                            ? conditionsText
                            : benefitsText);
                        break;
                    case ScannTechPromotionTypeEnum.ADICIONAL_DESCUENTO:
                        // One pass maps x to the condition text, y to the discount and z to the
                        // benefit text. Example: template "x e z com y" with condition 1 (A),
                        // benefit 1 (B) and discount 10 gives "1 produto (A) e 1 produto (B) com
                        // 10".
                        newDescription = Regex.Replace(newDescription, "[xyz]", m => m.Value == "x"
                            ? conditionsText
                            : m.Value == "y"
                                ? DiscountValue.ToString()
                                : benefitsText);
                        break;
                    case ScannTechPromotionTypeEnum.DESCUENTO_FIJO:
                        newDescription = newDescription.Replace("y", DiscountValue.ToString());
                        newDescription = newDescription.Replace("x", conditionsText);
                        break;
                }

                this.description = newDescription;

            }
        }

        /// <summary>
        /// Tipo de promocion
        /// LLEVA_PAGA
        /// DESCUENTO_VARIABLE
        /// PRECIO_FIJO
        /// ADICIONAL_REGALO
        /// ADICIONAL_DESCUENTO
        /// DESCUENTO_FIJO
        /// </summary>
        public ScannTechPromotionTypeEnum PromotionType { get; set; }

        /// <summary>
        /// Inicio de la vigencia
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Fin de la vigencia
        /// </summary>
        public DateTime ExpireDate { get; set; }

        /// <summary>
        /// Veces que se puede utilizar la promocion por ticket
        /// </summary>
        public int? MaxPerCoupon { get; set; }

        /// <summary>
        /// Descuento en la promocion
        /// </summary>
        public double? DiscountValue { get; set; }

        /// <summary>
        /// Precio fijo
        /// </summary>
        public double? FixedPrice { get; set; }

        /// <summary>
        /// Cantidad de articulos a pagar
        /// </summary>
        public int? ItemsToPayAmount { get; set; }

        /// <summary>
        /// Cantidad de condiciones
        /// </summary>
        public int? ItemsConditionsAmount { get; set; }

        /// <summary>
        /// Cantidad de articulos beneficiados
        /// </summary>
        public int? ItemsBenefitAmount { get; set; }

        /// <summary>
        /// Articulos en condiciones
        /// </summary>
        public List<ScannTechProduct> ConditionProducts { get; set; }

        /// <summary>
        /// Articulos en beneficios
        /// </summary>
        public List<ScannTechProduct> BenefitProducts { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="responsePromotion"></param>
        public ScannTechPromotion(GetPromotionsResult responsePromotion)
        {
            // responsePromotion must not be null, since its members are read without checks.
            PromotionID = responsePromotion.id;

            // TryParse matches the text against enum member names, case-sensitively here, or a
            // numeric string. On failure the type is the enum's zero value, which also decides the
            // template case that runs later.
            var parseResult = ScannTechPromotionTypeEnum.TryParse(responsePromotion.tipo, out ScannTechPromotionTypeEnum promotionType);
            PromotionType = promotionType;

            // A null or unreadable date leaves DateTime.MinValue, and parsing follows the current
            // culture; the expiry date below works the same way.
            DateTime.TryParse(responsePromotion.vigenciaDesde,out var responseStartDate);
            StartDate = responseStartDate;

            DateTime.TryParse(responsePromotion.vigenciaHasta,out var responseExpireDate);
            ExpireDate = responseExpireDate;
            
            MaxPerCoupon = responsePromotion.limitePromocionesPorTicket;
            // detalles must be non-null here. The decimal values are converted to double, so very
            // long decimals may lose digits, and a missing value stays null.
            DiscountValue = responsePromotion.detalles.descuento != null ? (double?)responsePromotion.detalles.descuento : null;
            FixedPrice = responsePromotion.detalles.precio != null ? (double?)responsePromotion.detalles.precio : null;
            ItemsToPayAmount = responsePromotion.detalles.paga;
            // Sums cantidad across all groups, so groups of 2 and 1 give 3. The result is null
            // when condiciones is absent, but a present condiciones needs a non-null items list or
            // Sum throws.
            ItemsConditionsAmount = responsePromotion.detalles.condiciones?.items.Sum(x => x.cantidad);
            ItemsBenefitAmount = responsePromotion.detalles.beneficios?.items.Sum(x => x.cantidad);

            // Articles from all groups are flattened in order with duplicates kept, so groups [A,
            // B] and [C] give A, B, C. Each group's articulos must be non-null for AddRange.
            List<Articulo> products = new List<Articulo>();
            if (responsePromotion.detalles.condiciones != null) {
                products = new List<Articulo>();
                foreach (var item in responsePromotion.detalles.condiciones?.items)
                {
                    products.AddRange(item.articulos);
                }
                this.ConditionProducts = new List<ScannTechProduct>();

                foreach (var product in products)
                {
                    this.ConditionProducts.Add(new ScannTechProduct(product));
                }
            }
            

            // Benefits are built the same way after resetting products. When beneficios is absent
            // BenefitProducts stays null, which the Description setter treats as an empty list.
            if (responsePromotion.detalles.beneficios != null) { 
                products = new List<Articulo>();
                foreach (var item in responsePromotion.detalles.beneficios?.items)
                {
                    products.AddRange(item.articulos);
                }
                this.BenefitProducts = new List<ScannTechProduct>();

                foreach (var product in products)
                {
                    this.BenefitProducts.Add(new ScannTechProduct(product));
                }
            }

            

            // This assignment must come last, because the setter reads the amounts, prices and
            // product lists set above; moved earlier, the template would be filled from nulls.
            Description = PromotionType.GetDescription();
        }
    }

    public class ScannTechProduct
    {
        public string ProductName { get; set; }
        public string BarCode { get; set; }
        public int Amount { get; set; }

        /// <summary>
        /// Copies only the name and barcode from one Articulo, which must not be null.
        /// </summary>
        public ScannTechProduct(Articulo item)
        {
            ProductName = item.nombre;
            BarCode = item.codigoBarras;
        }
    }

    /// <summary>
    /// Raw shape of one promotion as received. The dates and type stay text here and are parsed by
    /// the ScannTechPromotion constructor, which does not read titulo, descripcion or autor.
    /// </summary>
    public class GetPromotionsResult
    {
        public int id { get; set; }
        public string titulo { get; set; }
        public string descripcion { get; set; }
        public string tipo { get; set; }
        public Autor autor { get; set; }
        public Detalles detalles { get; set; }
        public string vigenciaDesde { get; set; }
        public string vigenciaHasta { get; set; }
        public int limitePromocionesPorTicket { get; set; }
    }

    public class Autor
    {
        public string descripcion { get; set; }
    }

    public class Articulo
    {
        public string nombre { get; set; }
        public string codigoBarras { get; set; }
    }

    /// <summary>
    /// This is distinct from the Item type in the Marka namespace, and within this namespace Item
    /// resolves to this class. cantidad is summed into the promotion's amounts, and articulos is
    /// flattened into its product lists.
    /// </summary>
    public class Item
    {
        public int cantidad { get; set; }
        public List<Articulo> articulos { get; set; }
    }

    public class Condiciones
    {
        public List<Item> items { get; set; }
    }

    /// <summary>
    /// Has the same shape as Condiciones but is a separate type.
    /// </summary>
    public class Beneficios
    {
        public List<Item> items { get; set; }
    }

    /// <summary>
    /// precio and descuento become nullable doubles on the promotion, and paga is copied as
    /// ItemsToPayAmount; either group holder may be null.
    /// </summary>
    public class Detalles
    {
        public Condiciones condiciones { get; set; }
        public Beneficios beneficios { get; set; }
        public decimal? precio { get; set; }
        public decimal? descuento { get; set; }
        public int? paga { get; set; }
    }
}
