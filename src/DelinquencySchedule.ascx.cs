using System;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
  /// <summary>
  /// Delinquency Run Lookup Screen Schedule Applet Event Handler Class
  /// </summary>
  public partial class DelinquencySchedule : System.Web.UI.UserControl
  {
    #region Event Handling
    /// <summary>
    /// Page Load event
    /// </summary>
    /// <param name="sender">The Sender</param>
    /// <param name="e">Event Arguments</param>
    protected void Page_Load(object sender, EventArgs e)
    {
    }
    #endregion
  }
}
