/*
 * Converts between enum members and text labels by reflection: GetDescription returns a member's
 * DescriptionAttribute text or its name, and GetValueFromDescription scans the enum's fields for
 * the first whose description, or name when it has none, equals the given text.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class EnumTools
    {
        /// <summary>
        /// Convert description for Enum with [DescriptionAttribute] to default .ToString()
        /// </summary>
        public static string GetDescription<T>(this T source)
        {
            // Looks up the field named by ToString(), so a combined flags value or an undefined
            // number finds no field and yields an empty string.
            var value = source.GetType().GetField(source.ToString());
            if (value == null)
            {
                return string.Empty;
            }

            // Only the first DescriptionAttribute is used.
            var descriptions = (DescriptionAttribute[])value.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (descriptions != null && descriptions.Length > 0)
            {
                return descriptions[0].Description;
            }
            else
            {
                return source.ToString();
            }
        }

        /// <summary>
        /// Get value from Description of Enum
        /// </summary>
        public static T GetValueFromDescription<T>(this string description)
        {
            var type = typeof(T);

            if (!type.IsEnum)
                throw new InvalidOperationException();

            FieldInfo[] fields = type.GetFields();
            foreach (var field in fields)
            {
                try
                {
                    DescriptionAttribute attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;

                    // A described field matches only by its description, never by its name;
                    // comparison is exact and case-sensitive.
                    if (attribute != null)
                    {
                        if (attribute.Description == description)
                        {
                            return (T)field.GetValue(null);
                        }
                    }
                    else
                    {
                        if (field.Name == description)
                        {
                            return (T)field.GetValue(null);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Reflection failures are rethrown with the searched text, keeping the
                    // original as inner exception.
                    throw new InvalidOperationException($"Erro no método GetValueFromDescription -- Description: {description} -- Error: {e.Message}", e);
                }
            }

            // Reached when nothing matches, including for a null description.
            throw new ArgumentException("Not found.", nameof(description));
        }
    }
}
