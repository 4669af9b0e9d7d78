using System.Data;
using System.Data.SqlClient;
using System.Web.Configuration;

namespace SmallHouse {
	// Runs the pages' SQL on the database that the setting ConnectionString in web.config names.
	public class CCUtility {
		private string connectionString = WebConfigurationManager.AppSettings["ConnectionString"];

		public CCUtility(System.Web.UI.Page page)
		{
		}

		public DataSet ExecuteSql4Ds(string sql)
		{
			DataSet ds = new DataSet();
			new SqlDataAdapter(sql, connectionString).Fill(ds);
			return ds;
		}

		public void Execute(string sql)
		{
			using(SqlConnection conn = new SqlConnection(connectionString))
			{
				conn.Open();
				new SqlCommand(sql, conn).ExecuteNonQuery();
			}
		}
	}
}
