/*
 * Shows the visitor table in a pageable, sortable and editable grid, with a drop-down of distinct
 * client names that filters rows by interviewee. Filter, sort and page are kept in ViewState, and
 * every grid event and the drop-down change re-run DataGridBinding, which reloads the data and
 * applies them. A connection is opened in Page_Load and closed in Page_Unload, so each request's
 * update command runs on the connection opened earlier in that same request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Printing;
using System.Drawing.Imaging;

namespace SmallHouse {
	public class AQGL : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.DropDownList InList;
		protected System.Web.UI.WebControls.Button btn_New;
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.HtmlControls.HtmlForm theForm;
		private CCUtility Utility;
		private System.Data.SqlClient.SqlDataAdapter dataAdapter;
		private System.Data.SqlClient.SqlConnection myConnection;
		private System.Data.SqlClient.SqlCommand myCommand;
		private System.Data.DataSet myDataSet;
		private System.Data.SqlClient.SqlDataAdapter dataAdapter1;
		private System.Data.SqlClient.SqlCommand myCommand1;
		private System.Data.DataSet myDataSet1;
		
		/// <summary>
		/// Typed access to the request's profile, cast from the base Context object.
		/// </summary>
		new protected DefaultProfile Profile
		{ get { return ((DefaultProfile)(this.Context.Profile)); } }
		new protected ASP.global_asax ApplicationInstance
		{ get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); } }

		protected void Page_Load(object sender, System.EventArgs e) 
		{
			Utility = new CCUtility(this);
			string myConnectionString=System.Web.Configuration.WebConfigurationManager.AppSettings["ConnectionString"];
			myConnection=new System.Data.SqlClient.SqlConnection(myConnectionString);
			// Opened on every request, postbacks included, because the update handler executes its
			// command on this connection and Page_Unload closes it.
			myConnection.Open();
			myDataSet=new System.Data.DataSet();
			myDataSet.CaseSensitive=true;
			myCommand=new System.Data.SqlClient.SqlCommand();
			myCommand.Connection=myConnection;
			myCommand.CommandText="select id,year,month,day,visitorname,interviewee,come_time,leave_time from visitor";
			dataAdapter=new System.Data.SqlClient.SqlDataAdapter();
			dataAdapter.SelectCommand=myCommand;
			dataAdapter.TableMappings.Add("Table","temp");
			dataAdapter.Fill(myDataSet);

			// The grid and the drop-down are filled only on the first request. On postbacks, the
			// items come back from view state, so refilling here would add the names a second
			// time.
			if(!IsPostBack)
			{
				DataGridBinding();
				myDataSet1=new System.Data.DataSet();
				myDataSet1.CaseSensitive=true;
				myCommand1=new System.Data.SqlClient.SqlCommand();
				myCommand1.Connection=myConnection;
				myCommand1.CommandText="select distinct CLIENT_NAME from House";
				dataAdapter1=new System.Data.SqlClient.SqlDataAdapter();
				dataAdapter1.SelectCommand=myCommand1;
				dataAdapter1.TableMappings.Add("Table","House");
				dataAdapter1.Fill(myDataSet1);
				System.Data.DataTable dt=myDataSet1.Tables[0];
				// Placeholder at index 0, which InList_SelectedIndexChanged reads as "no filter".
				InList.Items.Add("---被访者---");
				foreach(System.Data.DataRow dr in dt.Rows)
				{
					InList.Items.Add(dr["CLIENT_NAME"].ToString());
				}
			}
		}

		protected void Page_Unload(object sender, System.EventArgs e)
		{
			myConnection.Close();
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.DataGrid1.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid1_ItemCreated);
			this.DataGrid1.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid1_PageIndexChanged);
			this.DataGrid1.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_CancelCommand);
			this.DataGrid1.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_EditCommand);
			this.DataGrid1.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.DataGrid1_SortCommand);
			this.DataGrid1.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_UpdateCommand);
			this.DataGrid1.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_DeleteCommand);
		}

		/// <summary>
		/// Reloads the rows on each call, then applies the stored filter, sort and page in that
		/// order, so paging counts only the rows that pass the filter.
		/// </summary>
		private void DataGridBinding()
		{
			string sql="select id,year,month,day,visitorname,interviewee,come_time,leave_time from visitor";

			DataView dv=Utility.ExecuteSql4Ds(sql).Tables[0].DefaultView;
			if(!Object.Equals(this.ViewState["Filter"],null))
			{
				// Single quotes are doubled for the DataView filter syntax, so a name like O'Neil
				// becomes interviewee = 'O''Neil'.
				dv.RowFilter = "interviewee = '"+this.ViewState["Filter"].ToString().Trim().Replace("'","''")+"'"; 
			}
			if(!Object.Equals(this.ViewState["Sort"],null))
			{
				// Holds a column name, optionally followed by " desc", as set by
				// DataGrid1_SortCommand.
				dv.Sort = this.ViewState["Sort"].ToString();
			}

			DataGrid1.DataSource = dv;
			if(!Object.Equals(this.ViewState["Page"],null))
			{
				// The page index is stored as a string by DataGrid1_PageIndexChanged and parsed
				// back here.
				DataGrid1.CurrentPageIndex = int.Parse(this.ViewState["Page"].ToString());
			}
			try
			{
				DataGrid1.DataBind();
				if(DataGrid1.CurrentPageIndex>=DataGrid1.PageCount)
					throw new ArgumentOutOfRangeException("CurrentPageIndex");
			}
			catch
			{
				// The stored page index is past the last page after a delete or a narrower filter
				// leaves fewer rows (.NET's DataBind throws then, Mono's shows no rows). Falling
				// back to the last page keeps the grid showing data.
				DataGrid1.CurrentPageIndex = DataGrid1.PageCount-1;
				DataGrid1.DataBind();
			}
		}

		protected void InList_SelectedIndexChanged(object sender, System.EventArgs e) 
		{
			// Index 0 is the placeholder, so choosing it clears the filter and shows all rows.
			if(InList.SelectedIndex==0)
				this.ViewState["Filter"] = null;
			else
				this.ViewState["Filter"] = InList.SelectedItem.Text.Trim();
			DataGridBinding();
		}

		protected void btn_New_Click(object sender, System.EventArgs e) 
		{
			Server.Transfer("log_add.aspx");
		}

		#region Datagrid method

		private void DataGrid1_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Marking the row only sets the index, so the grid must be bound again to render that
			// row's edit template.
			this.DataGrid1.EditItemIndex = e.Item.ItemIndex;
			DataGridBinding();
		}

		private void DataGrid1_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The key of the edited row identifies the record. The interviewee column is not among
			// the updated fields.
			string ID = this.DataGrid1.DataKeys[e.Item.ItemIndex].ToString().Trim();
			string year = ((TextBox)e.Item.FindControl("TextBox1")).Text.Trim(); 
			string month = ((TextBox)e.Item.FindControl("TextBox2")).Text.Trim();
			string day = ((TextBox)e.Item.FindControl("TextBox3")).Text.Trim();
			string visitorname = ((TextBox)e.Item.FindControl("TextBox4")).Text.Trim();
			string come_time = ((TextBox)e.Item.FindControl("TextBox6")).Text.Trim();
			string leave_time = ((TextBox)e.Item.FindControl("TextBox7")).Text.Trim();

			string sql = "update visitor set year=@year,month=@month,day=@day,visitorname=@visitorname,come_time=@come_time,leave_time=@leave_time where id=@id";

			System.Data.SqlClient.SqlCommand updateCommand=new System.Data.SqlClient.SqlCommand(sql,myConnection);
			updateCommand.Parameters.AddWithValue("@year",year);
			updateCommand.Parameters.AddWithValue("@month",month);
			updateCommand.Parameters.AddWithValue("@day",day);
			updateCommand.Parameters.AddWithValue("@visitorname",visitorname);
			updateCommand.Parameters.AddWithValue("@come_time",come_time);
			updateCommand.Parameters.AddWithValue("@leave_time",leave_time);
			updateCommand.Parameters.AddWithValue("@id",ID);
			updateCommand.ExecuteNonQuery();
			// Leaving edit mode before rebinding makes the row render read-only again.
			this.DataGrid1.EditItemIndex = -1;
			DataGridBinding();
		}

		private void DataGrid1_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			this.DataGrid1.EditItemIndex = -1;
			DataGridBinding();
		}

		private void DataGrid1_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Edit mode is cleared first so that, after the row is removed, no other row is left
			// in edit mode at the old index.
			this.DataGrid1.EditItemIndex = -1;
			string ID = this.DataGrid1.DataKeys[e.Item.ItemIndex].ToString().Trim();
			string sql="delete from visitor where id="+ID;
			Utility.Execute(sql);
			DataGridBinding();
		}

		private void DataGrid1_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			ViewState["Page"] = e.NewPageIndex.ToString();
			DataGridBinding();
		}

		private void DataGrid1_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// Clicking the same column twice flips to descending. After "year", a second click
			// stores "year desc". A third click compares "year desc" with "year", finds no match,
			// and stores "year" again.
			if(Convert.ToString(this.ViewState["Sort"]) == e.SortExpression)
			{
				ViewState["Sort"] = e.SortExpression+" desc";
			}
			else
			{
				ViewState["Sort"] = e.SortExpression;
			}
			DataGridBinding();
		}

		private void DataGrid1_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item )
			{
				ImageButton imb1 = (ImageButton )e.Item.FindControl ("Imbtn_del");
				// Returning the result of the browser's confirm() cancels the button's click when
				// the user declines, so no delete postback is sent.
				imb1.Attributes["onclick"] = "javascript:return confirm('你确定要删除这条记录吗?')";
			}
		}

		#endregion

	}
}
