// Stand-in for the product's database: an in-memory store seeded from the Store XML files of App_Data.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace Welririx.Core.Data
{
    /// <summary>
    /// The in-memory store. Every App_Data/*.xml file whose root is &lt;Store&gt; adds its tables
    /// (&lt;Table name&gt; with &lt;Column name type&gt;) and their rows (&lt;Row column="value"/&gt;).
    /// By convention a component class X lives in table X with key column XKey. Writers lock
    /// SyncRoot, since the batch worker and the requests share the store.
    /// </summary>
    public static class DataStore
    {
        public static readonly object SyncRoot = new object();
        private static DataSet m_Data;

        public static DataSet Data
        {
            get
            {
                lock (SyncRoot)
                {
                    if (m_Data == null)
                    {
                        Load(ServerApplication.DataPath);
                    }
                    return m_Data;
                }
            }
        }

        /// <summary>
        /// Replaces the store with the Store files of the folder.
        /// </summary>
        public static void Load(string p_sFolder)
        {
            DataSet l_Data = new DataSet("Store");
            l_Data.Locale = System.Globalization.CultureInfo.InvariantCulture;
            foreach (string l_sFile in Directory.GetFiles(p_sFolder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                XmlDocument l_Doc = new XmlDocument();
                l_Doc.Load(l_sFile);
                if (l_Doc.DocumentElement == null || l_Doc.DocumentElement.Name != "Store")
                {
                    continue;
                }
                foreach (XmlElement l_TableElement in l_Doc.DocumentElement.SelectNodes("Table"))
                {
                    string l_sName = l_TableElement.GetAttribute("name");
                    DataTable l_Table = l_Data.Tables.Contains(l_sName) ? l_Data.Tables[l_sName] : l_Data.Tables.Add(l_sName);
                    foreach (XmlElement l_Column in l_TableElement.SelectNodes("Column"))
                    {
                        if (!l_Table.Columns.Contains(l_Column.GetAttribute("name")))
                        {
                            l_Table.Columns.Add(l_Column.GetAttribute("name"), Type.GetType("System." + l_Column.GetAttribute("type"), true));
                        }
                    }
                    foreach (XmlElement l_RowElement in l_TableElement.SelectNodes("Row"))
                    {
                        DataRow l_Row = l_Table.NewRow();
                        foreach (XmlAttribute l_Attribute in l_RowElement.Attributes)
                        {
                            DataColumn l_Col = l_Table.Columns[l_Attribute.Name];
                            l_Row[l_Col] = l_Col.DataType == typeof(DateTime)
                                ? (object)DateTime.Parse(l_Attribute.Value, System.Globalization.CultureInfo.InvariantCulture)
                                : Convert.ChangeType(l_Attribute.Value, l_Col.DataType, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        l_Table.Rows.Add(l_Row);
                    }
                }
            }
            lock (SyncRoot)
            {
                m_Data = l_Data;
            }
        }

        public static DataTable Table(string p_sName)
        {
            return Data.Tables[p_sName];
        }

        /// <summary>
        /// The first row of the table whose column holds the value, or null.
        /// </summary>
        public static DataRow FindRow(string p_sTable, string p_sColumn, object p_Value)
        {
            lock (SyncRoot)
            {
                DataTable l_Table = Table(p_sTable);
                if (l_Table == null || p_Value == null)
                {
                    return null;
                }
                return l_Table.Rows.Cast<DataRow>().FirstOrDefault(r => r[p_sColumn] != DBNull.Value
                    && string.Equals(Convert.ToString(r[p_sColumn], System.Globalization.CultureInfo.InvariantCulture).Trim(),
                        Convert.ToString(p_Value, System.Globalization.CultureInfo.InvariantCulture).Trim(), StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// The next free key of the table; real rows have keys above 1, key 1 means none.
        /// </summary>
        public static int NextKey(string p_sTable, string p_sKeyColumn)
        {
            lock (SyncRoot)
            {
                int l_iMax = 1;
                foreach (DataRow l_Row in Table(p_sTable).Rows)
                {
                    l_iMax = Math.Max(l_iMax, Convert.ToInt32(l_Row[p_sKeyColumn]));
                }
                return l_iMax + 1;
            }
        }
    }
}
