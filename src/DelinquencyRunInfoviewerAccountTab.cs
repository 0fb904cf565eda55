
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web.Controls;


namespace Welririx.Billing
{
	public class DelinquencyRunInfoviewerAccountTab : System.Web.UI.UserControl 
	{
		
	

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so that Page_Load is wired to Load
			// before the base initialization runs, and so before the Load event fires.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn2;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn3;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn4;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn5;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn6;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn7;
		/// <summary>
		/// The fields below are filled by ASP.NET from the markup by matching server control IDs,
		/// so a renamed field stops being bound and is left null.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid grdAccounts;
		protected Welririx.UI.Web.Controls.GridColumn gcBillKey;
		protected Welririx.UI.Web.Controls.GridColumn gcAccountKey;
		protected Welririx.UI.Web.Controls.GroupArea GroupArea1;

		/// <summary>
		/// Left empty; the tab has no load-time logic.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			
		}		
		
	}
}
