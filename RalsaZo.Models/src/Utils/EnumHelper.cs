using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace RalsaZo.Models.Utils
{
    public static class EnumHelper
    {
        /// <summary>
        /// Returns the DescriptionAttribute text of the member, or the member name when it has none.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// Every member of the enum T, in declaration order of their values.
        /// </summary>
        public static List<T> List<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }
    }
}
