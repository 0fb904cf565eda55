using System;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
  /// <summary>
  /// Delinquency Run Progress Information
  /// </summary>
  public partial class DelinquencyRunProgress : System.Web.UI.UserControl
  {
    /// <summary>
    /// Page Load event
    /// </summary>
    /// <param name="sender">The Sender</param>
    /// <param name="e">Event Arguments</param>
    protected void Page_Load(object sender, EventArgs e)
    {

    }
  }
}
