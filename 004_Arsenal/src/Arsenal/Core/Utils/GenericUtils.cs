using System;
using System.ComponentModel;
using System.Reflection;

namespace Arsenal.Core.Utils
{
    /// <summary>
    /// Tolerant double comparisons (default tolerance Constants.FUZZ) and enum descriptions.
    /// </summary>
    public static partial class GenericUtils
    {
        public static bool Equal(double val1, double val2)
        {
            return Equal(val1, val2, Constants.FUZZ);
        }
        public static bool Equal(double val1, double val2, double fuzz)
        {
            return Math.Abs(val1 - val2) <= fuzz;
        }

        /// <summary>
        /// True when val1 is greater than val2 by more than the tolerance.
        /// </summary>
        public static bool MajorPlusFuzz(double val1, double val2)
        {
            return MajorPlusFuzz(val1, val2, Constants.FUZZ);
        }
        public static bool MajorPlusFuzz(double val1, double val2, double fuzz)
        {
            return val1 > val2 + fuzz;
        }

        /// <summary>
        /// True when val1 is smaller than val2 by more than the tolerance.
        /// </summary>
        public static bool MinorMinusFuzz(double val1, double val2)
        {
            return MinorMinusFuzz(val1, val2, Constants.FUZZ);
        }
        public static bool MinorMinusFuzz(double val1, double val2, double fuzz)
        {
            return val1 < val2 - fuzz;
        }

        /// <summary>
        /// The text of the member's [Description], or its name when it has none.
        /// </summary>
        public static string GetDescription(this System.Enum value)
        {
            var att = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
            return att?.Description ?? value.ToString();
        }
    }
}
