// Stand-in for the product's page commands (Welririx.UI.Web.Controls / Welririx.UI.Web.Events):
// each is applied on the server to the page's controls before the page renders.
using System;
using System.Reflection;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.Util;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A change to make to the page before it renders.</summary>
    public abstract class PageCommand
    {
        internal abstract void Apply(Page p_Page);

        /// <summary>Sets a public property of the control, by name in any case.</summary>
        internal static void SetProperty(Control p_Control, string p_sProperty, object p_Value)
        {
            PropertyInfo l_Property = p_Control == null ? null
                : p_Control.GetType().GetProperty(p_sProperty, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            object l_Value;
            if (l_Property != null && l_Property.CanWrite && MemberPath.TryConvert(p_Value, l_Property.PropertyType, out l_Value))
            {
                l_Property.SetValue(p_Control, l_Value, null);
            }
        }
    }

    /// <summary>Shows a validation message beside a control.</summary>
    public class CmdSetValidationMsg : PageCommand
    {
        private readonly string m_sControl;
        private readonly string m_sMessage;

        public CmdSetValidationMsg(string p_sControl, string p_sMessage)
        {
            m_sControl = p_sControl;
            m_sMessage = p_sMessage;
        }

        internal override void Apply(Welririx.UI.Web.Controls.Page p_Page)
        {
            EditBox l_EditBox = p_Page.FindInView(m_sControl) as EditBox;
            if (l_EditBox != null)
            {
                l_EditBox.ValidationMessage = m_sMessage;
            }
            else
            {
                p_Page.Messages.Add(m_sMessage);
            }
        }
    }

    /// <summary>Enables or disables a button.</summary>
    public class CmdSetInternalButtonDisabled : PageCommand
    {
        private readonly string m_sButton;
        private readonly bool m_bDisabled;

        public CmdSetInternalButtonDisabled(string p_sButton, bool p_bDisabled)
        {
            m_sButton = p_sButton;
            m_bDisabled = p_bDisabled;
        }

        internal override void Apply(Welririx.UI.Web.Controls.Page p_Page)
        {
            Button l_Button = p_Page.FindInView(m_sButton) as Button;
            if (l_Button != null)
            {
                l_Button.Enabled = !m_bDisabled;
            }
        }
    }

    /// <summary>Shows or hides one tab of a tab pane.</summary>
    public class CmdShowTab : PageCommand
    {
        private readonly string m_sPane;
        private readonly string m_sTab;
        private readonly bool m_bShow;

        public CmdShowTab(string p_sPane, string p_sTab, bool p_bShow)
        {
            m_sPane = p_sPane;
            m_sTab = p_sTab;
            m_bShow = p_bShow;
        }

        internal override void Apply(Welririx.UI.Web.Controls.Page p_Page)
        {
            TabPane l_Pane = p_Page.FindInView(m_sPane) as TabPane;
            Control l_Tab = l_Pane == null ? null : l_Pane.FindControl(m_sTab);
            if (l_Tab != null)
            {
                l_Tab.Visible = m_bShow;
            }
        }
    }

    /// <summary>A notice, or a question answered Yes or No.</summary>
    public class CmdShowMessageBox : PageCommand
    {
        public enum MessageBoxType
        {
            OK,
            Notice,
            Warning,
            Error
        }

        public enum MessageBoxButton
        {
            OK,
            YesNo
        }

        private readonly string m_sText;
        private readonly MessageBoxButton m_Buttons;

        public CmdShowMessageBox(string p_sText, MessageBoxButton p_Buttons)
        {
            m_sText = p_sText;
            m_Buttons = p_Buttons;
        }

        internal override void Apply(Welririx.UI.Web.Controls.Page p_Page)
        {
            p_Page.MessageBoxes.Add(new Tuple<string, bool>(m_sText, m_Buttons == MessageBoxButton.YesNo));
        }
    }
}

namespace Welririx.UI.Web.Events
{
    /// <summary>
    /// Sets a property of a control by name ("enabled", "visible", "ShowPopupWhenDisabled"...).
    /// </summary>
    public class CmdSetControlAttribute : PageCommand
    {
        private readonly string m_sControl;
        private readonly string m_sAttribute;
        private readonly object m_Value;

        public CmdSetControlAttribute(string p_sControl, string p_sAttribute, object p_Value)
        {
            m_sControl = p_sControl;
            m_sAttribute = p_sAttribute;
            m_Value = p_Value;
        }

        internal override void Apply(Welririx.UI.Web.Controls.Page p_Page)
        {
            SetProperty(p_Page.FindInView(m_sControl), m_sAttribute, m_Value);
        }
    }

    /// <summary>Puts the focus on a control.</summary>
    public class CmdSetFocus : PageCommand
    {
        private readonly string m_sControl;

        public CmdSetFocus(string p_sControl)
        {
            m_sControl = p_sControl;
        }

        internal override void Apply(Welririx.UI.Web.Controls.Page p_Page)
        {
            Control l_Control = p_Page.FindInView(m_sControl);
            if (l_Control != null && l_Control.Visible)
            {
                p_Page.SetFocus(l_Control);
            }
        }
    }
}
