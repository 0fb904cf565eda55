// Stand-in for the product framework's member-path helper (Welririx.Util): reads and writes dotted
// member paths such as "DelinquencyRun.BillType.BillType" by reflection.
using System;
using System.Globalization;
using System.Reflection;
using Welririx.Core;

namespace Welririx.Util
{
    /// <summary>
    /// Reads and writes a dotted path of public properties or fields.
    /// </summary>
    public static class MemberPath
    {
        private const BindingFlags m_FLAGS = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        /// <summary>The value at the path below p_Root, or null when a step is missing.</summary>
        public static object GetValue(object p_Root, string p_sPath)
        {
            object l_Current = p_Root;
            foreach (string l_sStep in p_sPath.Split('.'))
            {
                if (l_Current == null)
                {
                    return null;
                }
                Type l_Type;
                MemberInfo l_Member = FindMember(l_Current, l_sStep, out l_Type);
                if (l_Member == null)
                {
                    return null;
                }
                l_Current = l_Member is PropertyInfo ? ((PropertyInfo)l_Member).GetValue(l_Current, null) : ((FieldInfo)l_Member).GetValue(l_Current);
            }
            return l_Current;
        }

        /// <summary>
        /// The value at a path that may start with the item's own class name, as search fields
        /// and grid columns do ("DelinquencyRun.Description").
        /// </summary>
        public static object GetFieldValue(object p_Item, string p_sPath)
        {
            string l_sPrefix = p_Item.GetType().Name + ".";
            return GetValue(p_Item, p_sPath.StartsWith(l_sPrefix, StringComparison.Ordinal) ? p_sPath.Substring(l_sPrefix.Length) : p_sPath);
        }

        /// <summary>The declared type at the end of the path, or null.</summary>
        public static Type GetMemberType(object p_Root, string p_sPath)
        {
            int l_iDot = p_sPath.LastIndexOf('.');
            object l_Owner = l_iDot < 0 ? p_Root : GetValue(p_Root, p_sPath.Substring(0, l_iDot));
            Type l_Type = null;
            if (l_Owner != null)
            {
                FindMember(l_Owner, p_sPath.Substring(l_iDot + 1), out l_Type);
            }
            return l_Type;
        }

        /// <summary>
        /// Writes the value at the path, converted to the member's type. A value that does not
        /// convert is skipped and false is returned.
        /// </summary>
        public static bool SetValue(object p_Root, string p_sPath, object p_Value)
        {
            int l_iDot = p_sPath.LastIndexOf('.');
            object l_Owner = l_iDot < 0 ? p_Root : GetValue(p_Root, p_sPath.Substring(0, l_iDot));
            if (l_Owner == null)
            {
                return false;
            }
            Type l_Type;
            MemberInfo l_Member = FindMember(l_Owner, p_sPath.Substring(l_iDot + 1), out l_Type);
            object l_Value;
            if (l_Member == null || !TryConvert(p_Value, l_Type, out l_Value))
            {
                return false;
            }
            PropertyInfo l_Property = l_Member as PropertyInfo;
            if (l_Property != null)
            {
                if (!l_Property.CanWrite)
                {
                    return false;
                }
                l_Property.SetValue(l_Owner, l_Value, null);
            }
            else
            {
                ((FieldInfo)l_Member).SetValue(l_Owner, l_Value);
            }
            return true;
        }

        /// <summary>
        /// Converts text or a value to the type: enums by name, dates and numbers by the current
        /// culture. Empty text gives the type's NullDefault.
        /// </summary>
        public static bool TryConvert(object p_Value, Type p_Type, out object p_Converted)
        {
            p_Converted = null;
            if (p_Value != null && p_Type.IsInstanceOfType(p_Value))
            {
                p_Converted = p_Value;
                return true;
            }
            string l_sText = Converter.CastToString(p_Value).Trim();
            try
            {
                if (p_Type == typeof(string))
                {
                    p_Converted = Converter.CastToString(p_Value);
                }
                else if (p_Type.IsEnum)
                {
                    p_Converted = Enum.Parse(p_Type, l_sText, true);
                }
                else if (p_Type == typeof(bool))
                {
                    p_Converted = Converter.StringToBoolean(l_sText);
                }
                else if (p_Type == typeof(DateTime))
                {
                    p_Converted = l_sText.Length == 0 ? NullDefault.DateTimeDefault : DateTime.Parse(l_sText, CultureInfo.CurrentCulture);
                }
                else if (l_sText.Length == 0 && p_Type.IsValueType)
                {
                    p_Converted = Activator.CreateInstance(p_Type);
                }
                else
                {
                    p_Converted = Convert.ChangeType(l_sText, p_Type, CultureInfo.CurrentCulture);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static MemberInfo FindMember(object p_Owner, string p_sName, out Type p_Type)
        {
            Type l_OwnerType = p_Owner.GetType();
            PropertyInfo l_Property = null;
            foreach (PropertyInfo l_Candidate in l_OwnerType.GetProperties(m_FLAGS))
            {
                if (string.Equals(l_Candidate.Name, p_sName, StringComparison.OrdinalIgnoreCase) && l_Candidate.GetIndexParameters().Length == 0)
                {
                    l_Property = l_Candidate;
                    break;
                }
            }
            if (l_Property != null)
            {
                p_Type = l_Property.PropertyType;
                return l_Property;
            }
            FieldInfo l_Field = l_OwnerType.GetField(p_sName, m_FLAGS);
            p_Type = l_Field == null ? null : l_Field.FieldType;
            return l_Field;
        }
    }
}
