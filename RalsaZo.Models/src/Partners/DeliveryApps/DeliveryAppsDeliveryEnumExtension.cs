/*
 * Turns a partner's order-type text into a DeliveryAppsDeliveryEnum value. From picks a mapper by
 * PartnersEnum, and each mapper lowercases the text and matches it against that partner's fixed
 * strings. Null or empty text becomes DeliveryRestaurant, and so does any text a mapper does not
 * recognise, so callers get a value rather than an error for unexpected input.
 */
using System;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public static class DeliveryAppsDeliveryEnumExtension
    {
        /// <summary>
        /// The receiver value is not read; the result depends only on partner and str. Example:
        /// From(x, PartnersEnum.UberEats, "PICK_UP") lowercases the text to "pick_up" and returns
        /// TakeOut.
        /// </summary>
        public static DeliveryAppsDeliveryEnum From(this DeliveryAppsDeliveryEnum type, PartnersEnum partner, string str)
        {
            // This check runs before the switch, so no mapper calls ToLower on null, and missing
            // text counts as restaurant delivery.
            if (string.IsNullOrEmpty(str))
                return DeliveryAppsDeliveryEnum.DeliveryRestaurant;

            switch (partner)
            {
                case PartnersEnum.IFood: return FromIFood(str);
                case PartnersEnum.UberEats: return FromUberEats(str);
                case PartnersEnum.Rappi: return FromRappi(str);
                case PartnersEnum.JamesDelivery: return FromJamesDelivery(str);
                case PartnersEnum.AnotaAI: return FromAnotaAI(str);
                // PedePronto, OpenDelivery, DeliveryLab and AppJusto all share the OpenDelivery
                // vocabulary.
                case PartnersEnum.PedePronto: return FromOpenDelivery(str);
                case PartnersEnum.OpenDelivery: return FromOpenDelivery(str);
                case PartnersEnum.DeliveryLab: return FromOpenDelivery(str);
                case PartnersEnum.AppJusto: return FromOpenDelivery(str);
            }

            // Partners without a case above fall back to the iFood strings, so they get
            // DeliveryRestaurant unless their text matches one of the iFood values.
            return FromIFood(str);
        }

        /// <summary>
        /// The text is lowercased before matching, so "TAKEOUT" and "takeout" map to the same
        /// value.
        /// </summary>
        static DeliveryAppsDeliveryEnum FromIFood(string str)
        {
            switch (str.ToLower())
            {
                case "delivery_merchant": return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
                case "delivery_ifood": return DeliveryAppsDeliveryEnum.DeliveryPartner;
                // The bare spelling, the underscore-suffixed spelling and the "_null"-suffixed
                // spelling are all accepted for both takeout and indoor.
                case "takeout":
                case "takeout_": 
                case "takeout_null": return DeliveryAppsDeliveryEnum.TakeOut;
                case "indoor_":
                case "indoor":
                case "indoor_null": return DeliveryAppsDeliveryEnum.InDoor;
                default: return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
            }
        }
        /// <summary>
        /// Maps "delivery", "takeaway" and "onsite"; any other text gives DeliveryRestaurant.
        /// </summary>
        static DeliveryAppsDeliveryEnum FromGoomer(string str)
        {
            switch (str.ToLower())
            {
                case "delivery": return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
                case "takeaway": return DeliveryAppsDeliveryEnum.TakeOut;
                case "onsite": return DeliveryAppsDeliveryEnum.InDoor;
                default: return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
            }
        }
        /// <summary>
        /// Only delivery run by Uber becomes DeliveryPartner; restaurant-run delivery and
        /// unrecognised text both give DeliveryRestaurant.
        /// </summary>
        static DeliveryAppsDeliveryEnum FromUberEats(string str)
        {
            switch (str.ToLower())
            {
                case "delivery_by_restaurant": return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
                case "delivery_by_uber": return DeliveryAppsDeliveryEnum.DeliveryPartner;
                case "pick_up": return DeliveryAppsDeliveryEnum.TakeOut;
                case "dine_in": return DeliveryAppsDeliveryEnum.InDoor;
                default: return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
            }
        }
        /// <summary>
        /// There is no dine-in string here, so InDoor is never produced for Rappi.
        /// </summary>
        static DeliveryAppsDeliveryEnum FromRappi(string str)
        {
            switch (str.ToLower())
            {
                case "marketplace": return DeliveryAppsDeliveryEnum.DeliveryRestaurant; //Vai ser DeliveryRestaurant mesmo, como é selecionado DeliveryPartner na rappi, e ela avisa/notifica que é delivery rappi, a gente vai simular que o delivery está no restaurante.
                case "delivery": return DeliveryAppsDeliveryEnum.DeliveryPartner;
                case "pickup": return DeliveryAppsDeliveryEnum.TakeOut;
                default: return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
            }
        }

        static DeliveryAppsDeliveryEnum FromJamesDelivery(string str)
        {
            switch (str.ToLower())
            {
                //O James trata o retorno como orchestrator.source: https://developer.jamesdelivery.com.br/reference/como-identificamos-se-e-delivery-tradicional-retirada-ou-mesa
                //Conforme foi passado o delivery é inTranist no Restaurant. Todo pedido de delivery Tradicional do JD vem inTransit minha equipe e a jd nos confirmou e que poderia ser uma solução.
                //Conforme passado, vamos tratar todo pedido do JD como delivery restaurant.
                default: return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
            }
        }


        /// <summary>
        /// AnotaAI uses "take" for takeout and "local" for dine-in.
        /// </summary>
        static DeliveryAppsDeliveryEnum FromAnotaAI(string str)
        {
            switch (str.ToLower())
            {
                case "take": return DeliveryAppsDeliveryEnum.TakeOut;
                case "delivery": return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
                case "local": return DeliveryAppsDeliveryEnum.InDoor;
                default: return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
            }
        }

        /// <summary>
        /// Unlike in the Rappi mapping, "marketplace" here means DeliveryPartner.
        /// </summary>
        static DeliveryAppsDeliveryEnum FromOpenDelivery(string str)
        {

            switch (str.ToLower())
            {
                case "marketplace": return DeliveryAppsDeliveryEnum.DeliveryPartner;
                case "merchant": return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
                case "delivery": return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
                // The literal text "default" is a takeout code and is separate from the switch's
                // default arm. For example, "Default" lowercases to "default" and gives TakeOut,
                // while "unknown" reaches the default arm and gives DeliveryRestaurant.
                case "default": return DeliveryAppsDeliveryEnum.TakeOut;
                case "pickup_area": return DeliveryAppsDeliveryEnum.TakeOut;
                case "takeout": return DeliveryAppsDeliveryEnum.TakeOut;
                default: return DeliveryAppsDeliveryEnum.DeliveryRestaurant;
            }
        }
    }
}
