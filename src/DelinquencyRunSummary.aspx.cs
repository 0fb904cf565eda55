using System;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.UI.Web.Events;



namespace Welririx.Billing
{
  /// <summary>
  /// Delinquency Run Summary
  /// </summary>
  public partial class DelinquencyRunSummary : Page
  {
    #region "Page Handling"

    /// <summary>
    /// Page load Event
    /// </summary>
    /// <param name="sender">Event Object Sender</param>
    /// <param name="e">Event Arguments</param>
    protected void Page_Load(object sender, System.EventArgs e)
    {

    }
    #endregion
  }
}
