// Stand-in for the product framework's defaults and converters (Welririx.Core).
using System;
using System.Globalization;

namespace Welririx.Core
{
    /// <summary>
    /// The values that stand for "nothing entered".
    /// </summary>
    public static class NullDefault
    {
        public const string StringDefault = "";
        public const int IntDefault = 0;
        public const double DoubleDefault = 0.0;
        public const bool BoolDefault = false;
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }

    /// <summary>
    /// Lenient conversions: a value that cannot be converted gives the type's NullDefault.
    /// </summary>
    public static class Converter
    {
        public static string CastToString(object p_Value)
        {
            if (p_Value == null || p_Value is DBNull)
            {
                return NullDefault.StringDefault;
            }
            return Convert.ToString(p_Value, CultureInfo.CurrentCulture);
        }

        public static int CastToInt(object p_Value)
        {
            if (p_Value == null || p_Value is DBNull)
            {
                return NullDefault.IntDefault;
            }
            if (p_Value is Enum || p_Value is IConvertible && !(p_Value is string))
            {
                try
                {
                    return Convert.ToInt32(p_Value, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    return NullDefault.IntDefault;
                }
            }
            int l_iValue;
            return int.TryParse(Convert.ToString(p_Value).Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out l_iValue) ? l_iValue : NullDefault.IntDefault;
        }

        public static double CastToDouble(object p_Value)
        {
            if (p_Value == null || p_Value is DBNull)
            {
                return NullDefault.DoubleDefault;
            }
            double l_dValue;
            if (p_Value is IConvertible && !(p_Value is string))
            {
                return Convert.ToDouble(p_Value, CultureInfo.CurrentCulture);
            }
            return double.TryParse(Convert.ToString(p_Value).Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out l_dValue) ? l_dValue : NullDefault.DoubleDefault;
        }

        public static bool StringToBoolean(string p_sValue)
        {
            string l_sValue = (p_sValue ?? NullDefault.StringDefault).Trim().ToLowerInvariant();
            return l_sValue == "true" || l_sValue == "on" || l_sValue == "1" || l_sValue == "yes" || l_sValue == "checked";
        }
    }
}
