/*
 * Holds an account's two dates and its activation code, and adds a GetDescription extension that
 * works on any enum value.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace RalsaZo.Models.Partners.FidelityProgram.Partners.ScannTech
{
    public class ScanntechAccount
    {
        public DateTime DateAccept { get; set; }
        public DateTime DateRequest { get; set; }
        public int ActivationCode { get; set; }
    }

    public static class ScannTechPromotionTypeEnumExtensions
    {
        /// <summary>
        /// Finds the enum field named by value.ToString() and returns its DescriptionAttribute
        /// text, or the member name when there is no attribute. For example, a member Red marked
        /// [Description("Light red")] gives "Light red", and without the attribute it gives "Red".
        /// The value must be a single defined member, or GetField finds no field.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var attribute = (DescriptionAttribute)value.GetType().GetField(value.ToString()).GetCustomAttribute(typeof(DescriptionAttribute)); ;
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
