// Stand-in for the product's localized string service (Welririx.Core.Localization).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Welririx.Core.Localization
{
    /// <summary>
    /// The string table: ids and texts read from an XML file of String elements.
    /// </summary>
    public class StringTable
    {
        private readonly Dictionary<string, string> m_Strings = new Dictionary<string, string>(StringComparer.Ordinal);

        public static StringTable Load(string p_sFile)
        {
            StringTable l_Table = new StringTable();
            if (File.Exists(p_sFile))
            {
                XmlDocument l_Doc = new XmlDocument();
                l_Doc.Load(p_sFile);
                foreach (XmlElement l_Element in l_Doc.SelectNodes("//String"))
                {
                    l_Table.m_Strings[l_Element.GetAttribute("id")] = l_Element.InnerText;
                }
            }
            return l_Table;
        }

        /// <summary>
        /// Puts the text of the id into p_sText; an unknown id gives an error Result.
        /// </summary>
        public Result LoadLocalString(ref string p_sText, object p_Caller, string p_sId)
        {
            string l_sText;
            if (p_sId != null && m_Strings.TryGetValue(p_sId, out l_sText))
            {
                p_sText = l_sText;
                return Result.Success;
            }
            return new Result(p_Caller, 1, ResultSeverity.Error, "String " + p_sId + " is not in the string table.");
        }

        /// <summary>
        /// The text of the id, or the id itself when the table does not hold it.
        /// </summary>
        public string LoadLocalString(string p_sId, object p_Caller)
        {
            string l_sText = p_sId;
            LoadLocalString(ref l_sText, p_Caller, p_sId);
            return l_sText;
        }
    }
}
