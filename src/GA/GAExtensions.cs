using System;
using System.Linq;

namespace GA
{
    /// <summary>
    /// Enum extension methods.
    /// </summary>
    public static class GAExtensions
    {
        /// <summary>
        /// Get the attribute.
        /// </summary>
        private static T GetAttribute<T, TEnum>(this TEnum value)
    where T : Attribute
        {
            // Assumes the enum value is a named member. An undefined numeric value has no member,
            // so indexing [0] throws.
            return (T)value
           .GetType()
           .GetMember(value.ToString())[0]
           .GetCustomAttributes(typeof(T), false).FirstOrDefault();
        }


        /// <summary>
        /// Gets the description for GAParameter.
        /// </summary>
        public static string GetDescription(this GAParameter value)
        {
            // Falls back to the enum name when the parameter has no GAParameterInfo attribute.
            GAParameterInfo attribute = value.GetAttribute<GAParameterInfo, GAParameter>();
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>
        /// Determines whether [is required] [the specified value].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if [is required] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsRequired(this GAParameter value)
        {
            GAParameterInfo attribute = value.GetAttribute<GAParameterInfo, GAParameter>();
            // A parameter without the attribute counts as optional.
            return attribute != null && attribute.IsRequired;
        }

    }
}
