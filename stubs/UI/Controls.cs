// Stand-in for the product's applet web controls (Welririx.UI.Web.Controls): plain server controls
// that render HTML, raise applet methods named in markup, and bind to CompList components.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A control that raises an applet method named in its markup. p_sKind tells which of its
    /// events was raised ("" for a click, "change", "popup", "row:N", "sort:Column").
    /// </summary>
    public interface IAppletEventSource
    {
        string GetEventMethod(string p_sKind);
        object[] GetEventArgs(string p_sKind);
        bool ValidatesPageControls { get; }
    }

    /// <summary>
    /// A control whose value can be read, written and bound to "CompID.Member.Member".
    /// </summary>
    public interface IValueControl
    {
        object Value { get; set; }
        string Binding { get; }
    }

    internal static class Html
    {
        public static string Raise(Control p_Control, string p_sKind)
        {
            return p_Control.UniqueID + (string.IsNullOrEmpty(p_sKind) ? "" : "|" + p_sKind);
        }

        public static void Caption(HtmlTextWriter p_Writer, string p_sCaption, string p_sFor)
        {
            if (!string.IsNullOrEmpty(p_sCaption))
            {
                p_Writer.Write("<label class=\"wx-caption\" for=\"" + p_sFor + "\">" + HttpUtility.HtmlEncode(p_sCaption) + "</label> ");
            }
        }

        public static string Format(object p_Value)
        {
            if (p_Value is DateTime && (DateTime)p_Value == NullDefault.DateTimeDefault)
            {
                return NullDefault.StringDefault;
            }
            return Converter.CastToString(p_Value);
        }
    }

    /// <summary>A text label.</summary>
    public class Label : System.Web.UI.WebControls.Label, IValueControl
    {
        public string Binding { get; set; }

        public object Value
        {
            get { return Text; }
            set { Text = Html.Format(value); }
        }
    }

    /// <summary>
    /// A text box with a caption. DataType Date or Integer makes its Value a DateTime or an int
    /// (NullDefault when empty; the raw text when it is not of its type, which
    /// ValidatePageControls reports). ChangeEvent and PopupEvent name applet methods.
    /// </summary>
    public class EditBox : TextBox, IValueControl, IAppletEventSource
    {
        public EditBox()
        {
            ShowPopupWhenDisabled = true;
        }

        public string Binding { get; set; }
        public string Caption { get; set; }
        public string DataType { get; set; }
        public string ChangeEvent { get; set; }
        public string PopupEvent { get; set; }
        public string SearchField { get; set; }

        public bool ShowPopupWhenDisabled
        {
            get { return (bool)(ViewState["ShowPopupWhenDisabled"] ?? true); }
            set { ViewState["ShowPopupWhenDisabled"] = value; }
        }

        /// <summary>Message shown beside the box in this response only.</summary>
        public string ValidationMessage { get; set; }

        public bool ValidatesPageControls
        {
            get { return false; }
        }

        public object Value
        {
            get
            {
                string l_sText = Text.Trim();
                if (string.Equals(DataType, "Date", StringComparison.OrdinalIgnoreCase))
                {
                    DateTime l_Date;
                    if (l_sText.Length == 0)
                    {
                        return NullDefault.DateTimeDefault;
                    }
                    return DateTime.TryParse(l_sText, CultureInfo.CurrentCulture, DateTimeStyles.None, out l_Date) ? (object)l_Date : Text;
                }
                if (string.Equals(DataType, "Integer", StringComparison.OrdinalIgnoreCase))
                {
                    int l_iValue;
                    if (l_sText.Length == 0)
                    {
                        return NullDefault.IntDefault;
                    }
                    return int.TryParse(l_sText, NumberStyles.Integer, CultureInfo.CurrentCulture, out l_iValue) ? (object)l_iValue : Text;
                }
                return Text;
            }
            set { Text = Html.Format(value); }
        }

        /// <summary>
        /// Checks the text against DataType and sets the box's message; true when it is valid.
        /// </summary>
        public bool ValidateValue()
        {
            object l_Value = Value;
            if (Text.Trim().Length > 0 && l_Value is string && !string.IsNullOrEmpty(DataType) && !string.Equals(DataType, "String", StringComparison.OrdinalIgnoreCase))
            {
                ValidationMessage = string.Equals(DataType, "Date", StringComparison.OrdinalIgnoreCase)
                    ? "Please enter a valid date." : "Please enter a whole number.";
                return false;
            }
            return true;
        }

        public string GetEventMethod(string p_sKind)
        {
            return p_sKind == "popup" ? PopupEvent : p_sKind == "change" ? ChangeEvent : null;
        }

        public object[] GetEventArgs(string p_sKind)
        {
            return new object[0];
        }

        protected override void AddAttributesToRender(HtmlTextWriter p_Writer)
        {
            if (!string.IsNullOrEmpty(ChangeEvent))
            {
                p_Writer.AddAttribute("onchange", "wxRaise('" + Html.Raise(this, "change") + "')");
            }
            base.AddAttributesToRender(p_Writer);
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<span class=\"wx-editbox\">");
            Html.Caption(p_Writer, Caption, ClientID);
            base.Render(p_Writer);
            if (!string.IsNullOrEmpty(PopupEvent) && (Enabled || ShowPopupWhenDisabled))
            {
                p_Writer.Write("<button type=\"submit\" class=\"wx-popup\" id=\"" + ClientID + "_popup\" name=\"__AEVENT\" value=\"" + Html.Raise(this, "popup") + "\">...</button>");
            }
            if (!string.IsNullOrEmpty(ValidationMessage))
            {
                p_Writer.Write("<span class=\"wx-validation\" id=\"" + ClientID + "_msg\">" + HttpUtility.HtmlEncode(ValidationMessage) + "</span>");
            }
            p_Writer.Write("</span>");
        }
    }

    /// <summary>An item of a drop-down box or a radio list.</summary>
    [Serializable]
    public class DropDownItem
    {
        public DropDownItem()
        {
        }

        public DropDownItem(string p_sText, string p_sValue, string p_sToolTip)
        {
            Text = p_sText;
            Value = p_sValue;
            ToolTip = p_sToolTip;
        }

        public string Text { get; set; }
        public string Value { get; set; }
        public string ToolTip { get; set; }
    }

    /// <summary>
    /// Base of the controls that hold DropDownItems and post one selected value.
    /// </summary>
    [ParseChildren(true, "Items")]
    public abstract class ItemListControl : WebControl, IPostBackDataHandler, IValueControl, IAppletEventSource
    {
        private List<DropDownItem> m_Items = new List<DropDownItem>();

        public string Binding { get; set; }
        public string Caption { get; set; }
        public string SearchField { get; set; }

        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        public List<DropDownItem> Items
        {
            get { return m_Items; }
        }

        public string SelectedValue
        {
            get
            {
                string l_sValue = (string)ViewState["SelectedValue"];
                if (l_sValue == null && m_Items.Count > 0)
                {
                    l_sValue = m_Items[0].Value;
                }
                return l_sValue ?? NullDefault.StringDefault;
            }
            set { ViewState["SelectedValue"] = value; }
        }

        /// <summary>The selected item's value (the applets select by name).</summary>
        public string SelectedItem
        {
            get { return SelectedValue; }
            set { SelectedValue = value; }
        }

        public object Value
        {
            get { return SelectedValue; }
            set { SelectedValue = Html.Format(value); }
        }

        public abstract bool ValidatesPageControls { get; }

        public abstract string GetEventMethod(string p_sKind);

        public object[] GetEventArgs(string p_sKind)
        {
            return new object[] { SelectedValue };
        }

        public bool LoadPostData(string p_sKey, NameValueCollection p_Posted)
        {
            string l_sValue = p_Posted[UniqueID];
            if (l_sValue != null && l_sValue != SelectedValue)
            {
                SelectedValue = l_sValue;
                return true;
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void LoadViewState(object p_State)
        {
            Pair l_State = (Pair)p_State;
            base.LoadViewState(l_State.First);
            m_Items = new List<DropDownItem>();
            foreach (string[] l_Item in (string[][])l_State.Second)
            {
                m_Items.Add(new DropDownItem(l_Item[0], l_Item[1], l_Item[2]));
            }
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), m_Items.Select(i => new[] { i.Text ?? "", i.Value ?? "", i.ToolTip ?? "" }).ToArray());
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }
    }

    /// <summary>A drop-down list; SelectEvent names the applet method raised on a change.</summary>
    public class DropDownBox : ItemListControl
    {
        public string SelectEvent { get; set; }

        public override bool ValidatesPageControls
        {
            get { return false; }
        }

        public override string GetEventMethod(string p_sKind)
        {
            return SelectEvent;
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<span class=\"wx-dropdown\">");
            Html.Caption(p_Writer, Caption, ClientID);
            p_Writer.Write("<select id=\"" + ClientID + "\" name=\"" + UniqueID + "\"" + (Enabled ? "" : " disabled=\"disabled\"")
                + (string.IsNullOrEmpty(SelectEvent) ? "" : " onchange=\"wxRaise('" + Html.Raise(this, "") + "')\"") + ">");
            string l_sSelected = SelectedValue;
            foreach (DropDownItem l_Item in Items)
            {
                p_Writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(l_Item.Value) + "\"" + (l_Item.Value == l_sSelected ? " selected=\"selected\"" : "") + ">"
                    + HttpUtility.HtmlEncode(l_Item.Text) + "</option>");
            }
            p_Writer.Write("</select></span>");
        }
    }

    /// <summary>A list of radio buttons; ChangeEvent names the applet method raised on a change.</summary>
    public class RadioList : ItemListControl
    {
        public string ChangeEvent { get; set; }

        public override bool ValidatesPageControls
        {
            get { return false; }
        }

        public override string GetEventMethod(string p_sKind)
        {
            return ChangeEvent;
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<span class=\"wx-radiolist\" id=\"" + ClientID + "\">");
            Html.Caption(p_Writer, Caption, ClientID);
            string l_sSelected = SelectedValue;
            int l_iIndex = 0;
            foreach (DropDownItem l_Item in Items)
            {
                string l_sId = ClientID + "_" + l_iIndex++;
                p_Writer.Write("<input type=\"radio\" id=\"" + l_sId + "\" name=\"" + UniqueID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(l_Item.Value) + "\""
                    + (l_Item.Value == l_sSelected ? " checked=\"checked\"" : "") + (Enabled ? "" : " disabled=\"disabled\"")
                    + (string.IsNullOrEmpty(ChangeEvent) ? "" : " onclick=\"wxRaise('" + Html.Raise(this, "") + "')\"") + " />");
                p_Writer.Write("<label for=\"" + l_sId + "\">" + HttpUtility.HtmlEncode(l_Item.Text) + "</label> ");
            }
            p_Writer.Write("</span>");
        }
    }

    /// <summary>A check box.</summary>
    public class CheckBox : WebControl, IPostBackDataHandler, IValueControl
    {
        public string Binding { get; set; }
        public string Text { get; set; }

        public bool Checked
        {
            get { return (bool)(ViewState["Checked"] ?? false); }
            set { ViewState["Checked"] = value; }
        }

        public object Value
        {
            get { return Checked; }
            set { Checked = Converter.StringToBoolean(Converter.CastToString(value)); }
        }

        public bool LoadPostData(string p_sKey, NameValueCollection p_Posted)
        {
            Checked = p_Posted[UniqueID] != null;
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null && IsEnabled)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<span class=\"wx-checkbox\"><input type=\"checkbox\" id=\"" + ClientID + "\" name=\"" + UniqueID + "\""
                + (Checked ? " checked=\"checked\"" : "") + (IsEnabled ? "" : " disabled=\"disabled\"") + " />");
            p_Writer.Write("<label for=\"" + ClientID + "\">" + HttpUtility.HtmlEncode(Text) + "</label></span>");
        }
    }

    /// <summary>
    /// A button; AppletEvent names the applet method it raises. With ValidatesPageControls the
    /// page's edit boxes are checked first and the method is skipped when one fails.
    /// </summary>
    public class Button : WebControl, IAppletEventSource
    {
        public string Text { get; set; }
        public string AppletEvent { get; set; }
        public string OnClientClick { get; set; }

        public bool ValidatesPageControls
        {
            get { return (bool)(ViewState["ValidatesPageControls"] ?? false); }
            set { ViewState["ValidatesPageControls"] = value; }
        }

        public string GetEventMethod(string p_sKind)
        {
            return AppletEvent;
        }

        public object[] GetEventArgs(string p_sKind)
        {
            return new object[0];
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (string.IsNullOrEmpty(AppletEvent) && string.IsNullOrEmpty(OnClientClick))
            {
                p_Writer.Write("<span class=\"wx-spacer\" id=\"" + ClientID + "\">" + HttpUtility.HtmlEncode(Text) + "</span>");
                return;
            }
            p_Writer.Write("<button id=\"" + ClientID + "\" " + (string.IsNullOrEmpty(AppletEvent)
                ? "type=\"button\" onclick=\"" + HttpUtility.HtmlAttributeEncode(OnClientClick) + "\""
                : "type=\"submit\" name=\"__AEVENT\" value=\"" + Html.Raise(this, "") + "\"")
                + (IsEnabled ? "" : " disabled=\"disabled\"") + ">" + HttpUtility.HtmlEncode(Text) + "</button> ");
        }
    }

    /// <summary>A bar of buttons; its Controls hold only Buttons.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class NavigationBar : WebControl
    {
        protected override void AddParsedSubObject(object p_Object)
        {
            if (p_Object is Button)
            {
                base.AddParsedSubObject(p_Object);
            }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<div class=\"wx-navbar\" id=\"" + ClientID + "\">");
            RenderChildren(p_Writer);
            p_Writer.Write("</div>");
        }
    }

    /// <summary>
    /// A titled area holding other controls. Content that DynamicGUI builds is kept, as HTML,
    /// across later postbacks of the same view.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class GroupArea : WebControl
    {
        internal bool m_bBuiltDynamically;

        public string Title { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (m_bBuiltDynamically)
            {
                System.IO.StringWriter l_Text = new System.IO.StringWriter();
                base.RenderChildren(new HtmlTextWriter(l_Text));
                ViewState["DynamicHtml"] = l_Text.ToString();
            }
        }

        protected override void RenderChildren(HtmlTextWriter p_Writer)
        {
            if (!m_bBuiltDynamically && ViewState["DynamicHtml"] != null)
            {
                p_Writer.Write((string)ViewState["DynamicHtml"]);
            }
            else
            {
                base.RenderChildren(p_Writer);
            }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<fieldset class=\"wx-group\" id=\"" + ClientID + "\">");
            if (!string.IsNullOrEmpty(Title))
            {
                p_Writer.Write("<legend>" + HttpUtility.HtmlEncode(Title) + "</legend>");
            }
            RenderChildren(p_Writer);
            p_Writer.Write("</fieldset>");
        }
    }

    /// <summary>
    /// A line of text: Format with {0} filled from Text (or the bound value), then its children.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class TextTemplate : WebControl, IValueControl
    {
        public string Binding { get; set; }
        public string Text { get; set; }
        public string Format { get; set; }
        public bool IsBullet { get; set; }
        public int Column { get; set; }
        public int Row { get; set; }

        public object Value
        {
            get { return Text; }
            set { Text = Html.Format(value); }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<div class=\"wx-text\" id=\"" + ClientID + "\">" + (IsBullet ? "&bull; " : ""));
            if (!string.IsNullOrEmpty(Text) || !string.IsNullOrEmpty(Format) && Format != "{0}")
            {
                p_Writer.Write(HttpUtility.HtmlEncode(string.Format(string.IsNullOrEmpty(Format) ? "{0}" : Format, Text)));
            }
            RenderChildren(p_Writer);
            p_Writer.Write("</div>");
        }
    }

    /// <summary>Where a user control is loaded by SwapView.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class UserControlContainer : WebControl
    {
        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<div class=\"wx-ucc\" id=\"" + ClientID + "\">");
            RenderChildren(p_Writer);
            p_Writer.Write("</div>");
        }
    }
}
