/*
 * Adds one visitor record. A click on the save button inserts the seven trimmed text box values
 * into the visitor table as parameters, then sends the browser to AQGL.aspx.
 */
using System;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Web.UI.WebControls;

namespace SmallHouse {
	public class log_add : System.Web.UI.Page {
		protected TextBox TextBox1;
		protected TextBox TextBox2;
		protected TextBox TextBox3;
		protected TextBox TextBox4;
		protected TextBox TextBox5;
		protected TextBox TextBox6;
		protected TextBox TextBox7;
		protected Button btn_Save;

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
		}

		private void btn_Save_Click(object sender, System.EventArgs e)
		{
			string sql="insert into visitor(year,month,day,visitorname,interviewee,come_time,leave_time) values(@year,@month,@day,@visitorname,@interviewee,@come_time,@leave_time)";
			string[] names={"@year","@month","@day","@visitorname","@interviewee","@come_time","@leave_time"};
			// The order must match names, because the i-th box fills the i-th parameter, so
			// TextBox1 gives the year and TextBox7 the leave time.
			TextBox[] boxes={TextBox1,TextBox2,TextBox3,TextBox4,TextBox5,TextBox6,TextBox7};
			using(SqlConnection myConnection=new SqlConnection(WebConfigurationManager.AppSettings["ConnectionString"]))
			{
				myConnection.Open();
				SqlCommand insertCommand=new SqlCommand(sql,myConnection);
				for(int i=0;i<names.Length;i++)
					insertCommand.Parameters.AddWithValue(names[i],boxes[i].Text.Trim());
				insertCommand.ExecuteNonQuery();
			}
			// This is reached only after the insert returns; an SQL error throws out of the
			// handler before the redirect.
			Response.Redirect("AQGL.aspx");
		}
	}
}
