using System;
using System.ComponentModel;
using System.Reflection;

namespace RalsaZo.Library.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's Description attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// The member of T whose description (see GetDescription) equals the text, or default(T).
        /// </summary>
        public static T GetEnumByDescription<T>(this string description) where T : struct, Enum
        {
            foreach (T value in Enum.GetValues(typeof(T)))
                if (((Enum)(object)value).GetDescription() == description)
                    return value;
            return default(T);
        }
    }
}
