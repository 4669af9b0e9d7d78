namespace ASP {
	// The application class of Global.asax; the pages type ApplicationInstance with it.
	public class global_asax : System.Web.HttpApplication {
	}
}
