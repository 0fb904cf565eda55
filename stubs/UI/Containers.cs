// Stand-in for the product's tab, grid, search-layout and dynamic-GUI controls (Welririx.UI.Web.Controls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Data.Paging;
using Welririx.Util;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A set of tabs; a tab click raises the tab's ClickEvent with the tab id as argument and the
    /// pane as VContext.SourceID, and FillTab loads the tab's content.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class TabPane : WebControl
    {
        public string SelectedTab
        {
            get { return (string)ViewState["SelectedTab"]; }
            set { ViewState["SelectedTab"] = value; }
        }

        public IEnumerable<TabPage> Tabs
        {
            get { return Controls.OfType<TabPage>(); }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<div class=\"wx-tabpane\" id=\"" + ClientID + "\"><div class=\"wx-tabs\">");
            foreach (TabPage l_Tab in Tabs.Where(t => t.Visible))
            {
                p_Writer.Write("<button type=\"submit\" id=\"" + l_Tab.ClientID + "\" name=\"__AEVENT\" value=\"" + l_Tab.UniqueID + "\" class=\"wx-tab"
                    + (l_Tab.ID == SelectedTab ? " wx-selected" : "") + "\">" + HttpUtility.HtmlEncode(l_Tab.Title) + "</button> ");
            }
            p_Writer.Write("</div>");
            TabPage l_Selected = Tabs.FirstOrDefault(t => t.ID == SelectedTab && t.Visible);
            if (l_Selected != null)
            {
                l_Selected.RenderContent(p_Writer);
            }
            p_Writer.Write("</div>");
        }
    }

    /// <summary>One tab of a TabPane.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class TabPage : WebControl, IAppletEventSource
    {
        public string Title { get; set; }
        public string ClickEvent { get; set; }

        public bool ValidatesPageControls
        {
            get { return false; }
        }

        public string GetEventMethod(string p_sKind)
        {
            return ClickEvent;
        }

        public object[] GetEventArgs(string p_sKind)
        {
            return new object[] { ID };
        }

        internal void RenderContent(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<div class=\"wx-tabpage\" id=\"" + ClientID + "_content\">");
            RenderChildren(p_Writer);
            p_Writer.Write("</div>");
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
        }
    }

    /// <summary>A column of a Grid: ID, header text and the member (DataField) it shows.</summary>
    public class GridColumn : Control
    {
        public string HeaderText { get; set; }
        public string DataField { get; set; }

        public string Field
        {
            get { return string.IsNullOrEmpty(DataField) ? ID : DataField; }
        }
    }

    /// <summary>One cell of a grid row.</summary>
    public class GridCell
    {
        public string ColumnID { get; set; }
        public string DataField { get; set; }
        public object Value { get; set; }
    }

    /// <summary>The cells of a grid row, by column id or by member.</summary>
    public class GridCellCollection : List<GridCell>
    {
        public GridCell this[string p_sName]
        {
            get { return this.FirstOrDefault(c => c.DataField == p_sName) ?? GetByInternalColumnID(p_sName); }
        }

        public GridCell GetByInternalColumnID(string p_sColumnID)
        {
            return this.FirstOrDefault(c => c.ColumnID == p_sColumnID);
        }
    }

    /// <summary>One row of a grid.</summary>
    public class GridRow
    {
        public GridRow()
        {
            Cells = new GridCellCollection();
        }

        public object Key { get; set; }
        public GridCellCollection Cells { get; private set; }
    }

    /// <summary>What a grid shows and which of its rows is selected.</summary>
    public class GridState
    {
        public GridState()
        {
            Columns = new List<GridColumn>();
            Rows = new List<GridRow>();
            SelectedRows = new List<GridRow>();
        }

        public List<GridColumn> Columns { get; private set; }
        public List<GridRow> Rows { get; private set; }
        public List<GridRow> SelectedRows { get; private set; }

        public object SelectedKey
        {
            get { return SelectedRows.Count > 0 ? SelectedRows[0].Key : null; }
        }
    }

    /// <summary>
    /// A table of rows. AddData takes a DataTable, a collection or a FreeFormPager. With
    /// Selectable a row can be chosen; with AllowSort a header click sorts through the pager;
    /// with InfoViewerMoniker a row's key opens that applet as a child, InfoViewerCallback
    /// naming the applet method that runs on its return. Rows live in the applet's state.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class Grid : WebControl, IPostBackDataHandler, IAppletEventSource, INamingContainer
    {
        private GridState m_State;

        public string Title { get; set; }
        public string KeyField { get; set; }
        public bool Selectable { get; set; }
        public bool AllowSort { get; set; }
        public string InfoViewerMoniker { get; set; }
        public string InfoViewerCallback { get; set; }

        public bool ValidatesPageControls
        {
            get { return false; }
        }

        private Welririx.UI.Web.VisualApplet Applet
        {
            get { return ((Page)Page).Applet; }
        }

        private string StateKey
        {
            get { return "__grid:" + UniqueID; }
        }

        public IEnumerable<GridColumn> Columns
        {
            get { return Controls.OfType<GridColumn>().Where(c => c.Visible); }
        }

        /// <summary>The grid's rows, columns and selection.</summary>
        public GridState State
        {
            get
            {
                if (m_State == null)
                {
                    m_State = new GridState();
                    m_State.Columns.AddRange(Columns);
                    object[] l_Stored = Applet.GetStateValue(StateKey) as object[];
                    if (l_Stored != null)
                    {
                        m_State.Rows.AddRange((List<GridRow>)l_Stored[0]);
                    }
                    int l_iSelected = Converter.CastToInt(ViewState["Selected"]) - 1;
                    if (l_iSelected >= 0 && l_iSelected < m_State.Rows.Count)
                    {
                        m_State.SelectedRows.Add(m_State.Rows[l_iSelected]);
                    }
                }
                return m_State;
            }
        }

        private FreeFormPager Pager
        {
            get
            {
                object[] l_Stored = Applet.GetStateValue(StateKey) as object[];
                return l_Stored == null ? null : l_Stored[1] as FreeFormPager;
            }
        }

        /// <summary>
        /// Shows the data: a DataTable (columns by name), a FreeFormPager (its current page) or a
        /// collection of objects (columns by member path).
        /// </summary>
        public Result AddData(object p_Data)
        {
            FreeFormPager l_Pager = p_Data as FreeFormPager;
            if (l_Pager != null)
            {
                p_Data = l_Pager.GetPage();
            }
            List<GridRow> l_Rows = new List<GridRow>();
            DataTable l_Table = p_Data as DataTable;
            IEnumerable l_Items = l_Table != null ? (IEnumerable)l_Table.Rows : p_Data as IEnumerable;
            if (l_Items != null)
            {
                foreach (object l_Item in l_Items)
                {
                    l_Rows.Add(MakeRow(l_Item));
                }
            }
            Applet.SaveState(StateKey, new object[] { l_Rows, l_Pager });
            ViewState["Selected"] = null;
            m_State = null;
            return Result.Success;
        }

        private GridRow MakeRow(object p_Item)
        {
            DataRow l_DataRow = p_Item as DataRow;
            GridRow l_Row = new GridRow();
            foreach (GridColumn l_Column in Columns)
            {
                l_Row.Cells.Add(new GridCell { ColumnID = l_Column.ID, DataField = l_Column.Field, Value = ValueOf(p_Item, l_DataRow, l_Column.Field) });
            }
            if (!string.IsNullOrEmpty(KeyField))
            {
                l_Row.Key = ValueOf(p_Item, l_DataRow, KeyField);
            }
            return l_Row;
        }

        private static object ValueOf(object p_Item, DataRow p_DataRow, string p_sField)
        {
            if (p_DataRow != null)
            {
                return p_DataRow.Table.Columns.Contains(p_sField) && p_DataRow[p_sField] != DBNull.Value ? p_DataRow[p_sField] : null;
            }
            return MemberPath.GetFieldValue(p_Item, p_sField);
        }

        /// <summary>Sorts by the column through the pager that filled the grid.</summary>
        public void Sort(string p_sColumnID)
        {
            FreeFormPager l_Pager = Pager;
            if (l_Pager != null)
            {
                Welririx.Core.Data.OrderByDirection l_Direction = l_Pager.CurrentSort != null && l_Pager.CurrentSort.Length > 0
                    && l_Pager.CurrentSort[0].Field == p_sColumnID && l_Pager.CurrentSort[0].Direction == Welririx.Core.Data.OrderByDirection.Ascending
                    ? Welririx.Core.Data.OrderByDirection.Descending : Welririx.Core.Data.OrderByDirection.Ascending;
                l_Pager.CurrentSort = new[] { new SortField { Field = p_sColumnID, Direction = l_Direction } };
                AddData(l_Pager);
            }
        }

        public string GetEventMethod(string p_sKind)
        {
            return p_sKind.StartsWith("row:", StringComparison.Ordinal) ? InfoViewerCallback : null;
        }

        public object[] GetEventArgs(string p_sKind)
        {
            int l_iRow = Converter.CastToInt(p_sKind.Substring(p_sKind.IndexOf(':') + 1));
            return l_iRow < State.Rows.Count ? new[] { State.Rows[l_iRow].Key } : new object[0];
        }

        public bool LoadPostData(string p_sKey, NameValueCollection p_Posted)
        {
            if (p_Posted[UniqueID + "$sel"] != null)
            {
                ViewState["Selected"] = Converter.CastToInt(p_Posted[UniqueID + "$sel"]) + 1;
                m_State = null;
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null && Selectable)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            GridState l_State = State;
            p_Writer.Write("<table class=\"wx-grid\" id=\"" + ClientID + "\">");
            if (!string.IsNullOrEmpty(Title))
            {
                p_Writer.Write("<caption>" + HttpUtility.HtmlEncode(Title) + "</caption>");
            }
            p_Writer.Write("<tr>" + (Selectable ? "<th></th>" : ""));
            foreach (GridColumn l_Column in l_State.Columns)
            {
                string l_sHeader = HttpUtility.HtmlEncode(l_Column.HeaderText ?? l_Column.ID);
                p_Writer.Write("<th>" + (AllowSort ? "<button type=\"submit\" name=\"__AEVENT\" value=\"" + Html.Raise(this, "sort:" + l_Column.ID) + "\">" + l_sHeader + "</button>" : l_sHeader) + "</th>");
            }
            p_Writer.Write("</tr>");
            for (int l_iRow = 0; l_iRow < l_State.Rows.Count; l_iRow++)
            {
                GridRow l_Row = l_State.Rows[l_iRow];
                p_Writer.Write("<tr>");
                if (Selectable)
                {
                    p_Writer.Write("<td><input type=\"radio\" name=\"" + UniqueID + "$sel\" value=\"" + l_iRow + "\"" + (l_State.SelectedRows.Contains(l_Row) ? " checked=\"checked\"" : "") + " /></td>");
                }
                bool l_bFirst = true;
                foreach (GridCell l_Cell in l_Row.Cells)
                {
                    string l_sText = HttpUtility.HtmlEncode(Html.Format(l_Cell.Value));
                    if (l_bFirst && !string.IsNullOrEmpty(InfoViewerMoniker))
                    {
                        l_sText = "<button type=\"submit\" name=\"__AEVENT\" value=\"" + Html.Raise(this, "row:" + l_iRow) + "\">" + l_sText + "</button>";
                    }
                    p_Writer.Write("<td>" + l_sText + "</td>");
                    l_bFirst = false;
                }
                p_Writer.Write("</tr>");
            }
            p_Writer.Write("</table>");
        }
    }

    /// <summary>
    /// A search screen: the edit boxes and drop-downs that name a SearchField (a member path
    /// starting with the SearchObject's class name) become filters with ids SearchEdit_&lt;id&gt;;
    /// it adds the navigation bar SearchDefaultNavBar and holds the results grid.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class SearchGridLayout : WebControl
    {
        public const string SEARCHEDIT_Prefix = "SearchEdit_";

        public string SearchObject { get; set; }
        public string Title { get; set; }

        public NavigationBar NavigationBar { get; private set; }

        protected override void AddParsedSubObject(object p_Object)
        {
            Control l_Control = p_Object as Control;
            string l_sField = p_Object is EditBox ? ((EditBox)p_Object).SearchField : p_Object is ItemListControl ? ((ItemListControl)p_Object).SearchField : null;
            if (!string.IsNullOrEmpty(l_sField))
            {
                l_Control.ID = SEARCHEDIT_Prefix + l_Control.ID;
            }
            base.AddParsedSubObject(p_Object);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            NavigationBar = new NavigationBar { ID = "SearchDefaultNavBar" };
            NavigationBar.Controls.Add(new Button { ID = "SearchSearchButton", Text = "Search", AppletEvent = "PerformSearch" });
            NavigationBar.Controls.Add(new Button { ID = "SearchSelectButton", Text = "Select", AppletEvent = "SelectAndReturn" });
            NavigationBar.Controls.Add(new Button { ID = "SearchPrintButton", Text = "Print", OnClientClick = "window.print()" });
            NavigationBar.Controls.Add(new Button { ID = "SearchCloseButton", Text = "Close", AppletEvent = "CloseApplet" });
            Controls.Add(NavigationBar);
        }

        /// <summary>The filter controls and their search fields.</summary>
        public IEnumerable<KeyValuePair<string, object>> Filters
        {
            get
            {
                foreach (Control l_Control in Controls)
                {
                    EditBox l_EditBox = l_Control as EditBox;
                    ItemListControl l_List = l_Control as ItemListControl;
                    if (l_EditBox != null && !string.IsNullOrEmpty(l_EditBox.SearchField) && l_EditBox.Visible)
                    {
                        yield return new KeyValuePair<string, object>(l_EditBox.SearchField, l_EditBox.Text);
                    }
                    else if (l_List != null && !string.IsNullOrEmpty(l_List.SearchField) && l_List.Visible)
                    {
                        yield return new KeyValuePair<string, object>(l_List.SearchField, l_List.SelectedValue);
                    }
                }
            }
        }

        public Grid ResultGrid
        {
            get { return Welririx.UI.Web.Controls.Page.AllControls(this).OfType<Grid>().FirstOrDefault(); }
        }

        private static bool HoldsResults(Control p_Control)
        {
            return p_Control is Grid || Welririx.UI.Web.Controls.Page.AllControls(p_Control).OfType<Grid>().Any();
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<div class=\"wx-search\" id=\"" + ClientID + "\">");
            if (!string.IsNullOrEmpty(Title))
            {
                p_Writer.Write("<h2>" + HttpUtility.HtmlEncode(Title) + "</h2>");
            }
            p_Writer.Write("<div class=\"wx-filters\">");
            foreach (Control l_Control in Controls)
            {
                if (!HoldsResults(l_Control) && l_Control != NavigationBar)
                {
                    l_Control.RenderControl(p_Writer);
                }
            }
            p_Writer.Write("</div>");
            NavigationBar.RenderControl(p_Writer);
            foreach (Control l_Control in Controls)
            {
                if (HoldsResults(l_Control))
                {
                    l_Control.RenderControl(p_Writer);
                }
            }
            p_Writer.Write("</div>");
        }
    }

    /// <summary>
    /// Builds text templates and labels into a group area at run time.
    /// </summary>
    public class DynamicGUI
    {
        public enum ControlAlignment
        {
            Left,
            Center,
            Right
        }

        private readonly GroupArea m_Root;
        private Control m_Parent;

        public DynamicGUI(GroupArea p_Root)
        {
            m_Root = p_Root;
            m_Parent = p_Root;
            p_Root.m_bBuiltDynamically = true;
        }

        /// <summary>Later controls go into the control of that id within the area.</summary>
        public void SetParent(string p_sId)
        {
            Control l_Parent = p_sId == m_Root.ID ? m_Root : m_Root.FindControl(p_sId);
            if (l_Parent != null)
            {
                m_Parent = l_Parent;
            }
        }

        public Result AddTextTemplate(string p_sId, string p_sFormat, int p_iWidth, bool p_bBullet)
        {
            return AddTextTemplate(p_sId, p_sFormat, p_iWidth, p_bBullet, 0, 0);
        }

        public Result AddTextTemplate(string p_sId, string p_sFormat, int p_iWidth, bool p_bBullet, int p_iColumn, int p_iRow)
        {
            m_Parent.Controls.Add(new TextTemplate { ID = p_sId, Format = p_sFormat, Width = Unit.Pixel(p_iWidth), IsBullet = p_bBullet, Column = p_iColumn, Row = p_iRow });
            return Result.Success;
        }

        public Result AddLabel(string p_sId, string p_sText, string p_sCssClass, bool p_bVisible, ControlAlignment p_Alignment, bool p_bBold, int p_iWidth, string p_sToolTip)
        {
            // The texts the applets build carry their own markup (<b>), so the label keeps it.
            m_Parent.Controls.Add(new System.Web.UI.WebControls.Label { ID = p_sId, Text = p_sText, CssClass = p_sCssClass, Visible = p_bVisible, ToolTip = p_sToolTip });
            return Result.Success;
        }
    }
}
