// Stand-in for the applet framework's component list (Welririx.Core).
using System.Collections.Generic;

namespace Welririx.Core
{
    /// <summary>
    /// Handler of a child applet's return or of a message box answer.
    /// </summary>
    public delegate Result EventDelegate(params object[] p_Args);

    /// <summary>
    /// The business components an applet holds, each under the id that its code and its markup
    /// bindings use.
    /// </summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();

        public void Add(object p_Component, string p_sId)
        {
            m_Components[p_sId] = p_Component;
        }

        /// <summary>Creates the component by moniker and adds it.</summary>
        public void Add(string p_sMoniker, string p_sId)
        {
            Add(ServerApplication.NewComponent(p_sMoniker), p_sId);
        }

        public object GetByID(string p_sId)
        {
            object l_Component;
            return p_sId != null && m_Components.TryGetValue(p_sId, out l_Component) ? l_Component : null;
        }
    }
}
