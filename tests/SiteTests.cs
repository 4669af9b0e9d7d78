/*
 * End-to-end tests launch the site through start.sh on a new temporary database, post AQGL.aspx
 * back with form data scraped from its HTML, and check both the returned page and the rows read
 * with the sqlite3 tool. Because IClassFixture shares one Site, every test in SiteTests sees rows
 * the others inserted, edited or deleted.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Starts the site with the README's start command on a fresh database; drives its pages as a browser does.
public class Site : IDisposable
{
	/// <summary>
	/// A new Guid path, so no file exists there yet when start.sh receives it through DB.
	/// </summary>
	public readonly string Db = Path.GetTempPath() + Guid.NewGuid() + ".db";
	readonly HttpClient http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
	readonly Process start;

	public Site()
	{
		ProcessStartInfo info = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = "../../../.." };
		info.Environment["DB"] = Db;
		start = Process.Start(info)!;
		// Any completed HTTP response ends the wait, even an error status, while a refused
		// connection keeps polling; after 120 half-second tries, about a minute, the sleep
		// argument throws TimeoutException.
		for(int i = 0; !http.GetAsync("AQGL.aspx").ContinueWith(t => t.IsCompletedSuccessfully).Result; i++)
			Thread.Sleep(i < 120 ? 500 : throw new TimeoutException());
	}

	/// <summary>
	/// Kill(true) ends the whole process tree under bash, not just the shell.
	/// </summary>
	public void Dispose() => start.Kill(true);

	public string Get() => http.GetStringAsync("AQGL.aspx").Result;

	// Posts the form back with its fields, the list's choice, the event target and the given fields.
	public string Post(string page, string target, params string[] fields)
	{
		Dictionary<string, string> form = new();
		// Submit and image inputs are skipped so that only a button named in fields is posted; the
		// pattern needs name to come before value in the tag.
		foreach(Match m in Regex.Matches(page, "<input (?![^>]*(submit|image))[^>]*?name=\"([^\"]+)\"[^>]*?value=\"([^\"]*)"))
			form[m.Groups[2].Value] = WebUtility.HtmlDecode(m.Groups[3].Value);
		// Only the first selected option on the page is taken.
		Match selected = Regex.Match(page, "selected=\"selected\" value=\"([^\"]*)");
		if(selected.Success)
			form["InList"] = WebUtility.HtmlDecode(selected.Groups[1].Value);
		form["__EVENTTARGET"] = target;
		// Fields come as name and value pairs that override scraped values, e.g. ("TextBox4",
		// "钱二改") sets form["TextBox4"]; an odd count throws.
		for(int i = 0; i < fields.Length; i += 2)
			form[fields[i]] = fields[i + 1];
		// EnsureSuccessStatusCode throws on an error status, so a failing postback fails the test.
		string action = Regex.Match(page, "action=\"([^\"]+)").Groups[1].Value;
		return http.PostAsync(action, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
	}

	/// <summary>
	/// The sqlite3 tool separates columns with "|", which the row check in NewVisitIsSavedAndListed
	/// relies on.
	/// </summary>
	public string Sql(string query) =>
		Process.Start(new ProcessStartInfo("sqlite3", new[] { Db, query }) { RedirectStandardOutput = true })!.StandardOutput.ReadToEnd().Trim();
}

public class SiteTests(Site site) : IClassFixture<Site>
{
	// The first control after the text whose name ends in id; the postback target of the link with the text.
	static string After(string page, string text, string id) =>
		WebUtility.HtmlDecode(Regex.Match(page, Regex.Escape(text) + ".*?(DataGrid1\\$[$\\w]*" + id + ")").Groups[1].Value);

	/// <summary>
	/// Captures the first quoted argument of a link whose whole text is text, with the quotes still
	/// HTML-encoded as &amp;#39;.
	/// </summary>
	static string Link(string page, string text) =>
		WebUtility.HtmlDecode(Regex.Match(page, "&#39;([^&]+)&#39;,&#39;&#39;\\)\">" + text + "<").Groups[1].Value);

	[Fact]
	public void ListShowsVisitsAndResidents()
	{
		string page = site.Get();
		Assert.Contains("<td>赵一</td><td>张三</td><td>09:00</td>", page);
		// Option texts are compared still HTML-encoded, hence O&#39;Neil.
		Assert.Equal(new[] { "---被访者---", "张三", "李四", "O&#39;Neil" }, Regex.Matches(page, "<option[^>]*>([^<]*)").Select(m => m.Groups[1].Value));
	}

	[Fact]
	public void FilterByQuotedNameThenClear()
	{
		// Target and field are both InList, so the postback carries O'Neil in place of the scraped
		// selection.
		string page = site.Post(site.Get(), "InList", "InList", "O'Neil");
		Assert.Contains("吴五", page);
		Assert.DoesNotContain("赵一", page);
		Assert.Contains("赵一", site.Post(page, "InList", "InList", "---被访者---"));
	}

	[Fact]
	public void SortAscendingThenDescending()
	{
		string page = site.Get();
		// The first click on the 日 header sorts ascending, with 赵一 on the first page; the second
		// click reverses it, bringing 冯八 there.
		page = site.Post(page, Link(page, "日"));
		Assert.Contains("赵一", page);
		Assert.DoesNotContain("冯八", page);
		page = site.Post(page, Link(page, "日"));
		Assert.Contains("冯八", page);
		Assert.DoesNotContain("赵一", page);
	}

	[Fact]
	public void SecondPageThenNarrowerFilterFallsBackToLastPage()
	{
		string page = site.Get();
		// The link with text 2 is the grid's second page.
		page = site.Post(page, Link(page, "2"));
		Assert.Contains("冯八", page);
		Assert.DoesNotContain("赵一", page);
		// The filter on 李四 leaves fewer rows, and 孙三 must still appear, so the grid has to land on
		// a page that exists.
		Assert.Contains("孙三", site.Post(page, "InList", "InList", "李四"));
	}

	[Theory]
	[InlineData("钱二", "btn_Update", "钱二改", 2)]
	[InlineData("孙三", "btn_Cancel", "孙三", 3)]
	public void EditThenUpdateOrCancel(string visitor, string button, string shown, int id)
	{
		string page = site.Get();
		// With an empty text, After returns the first matching control on the page, which after
		// this click is in the row being edited.
		page = site.Post(page, After(page, visitor, "btn_Edit"));
		// On cancel the typed 钱二改 is discarded, so the database keeps 孙三.
		page = site.Post(page, After(page, "", button), After(page, "", "TextBox4"), "钱二改");
		Assert.Contains("<td>" + shown + "</td>", page);
		Assert.DoesNotContain("TextBox", page);
		Assert.Equal(shown, site.Sql("select visitorname from visitor where id=" + id));
	}

	[Fact]
	public void DeleteAsksThenRemoves()
	{
		string page = site.Get(), button = After(page, "周四", "Imbtn_del");
		Assert.Contains("return confirm(&#39;你确定要删除这条记录吗?&#39;)", page);
		// An image button posts its click coordinates as .x and .y; confirm runs only in a
		// browser, so this post skips it.
		Assert.DoesNotContain("周四", site.Post(page, "", button + ".x", "1", button + ".y", "1"));
		Assert.Equal("0", site.Sql("select count(*) from visitor where visitorname='周四'"));
	}

	[Fact]
	public void NewVisitIsSavedAndListed()
	{
		// The button's caption is posted as its value, as a browser sends for the clicked submit
		// button.
		string page = site.Post(site.Get(), "", "btn_New", "新增");
		page = site.Post(page, "", "btn_Save", "保存", "TextBox1", "2026", "TextBox2", "12", "TextBox3", "05", "TextBox4", "新客", "TextBox5", "李四", "TextBox6", "08:00", "TextBox7", "08:30");
		Assert.Contains("<td>新客</td><td>李四</td><td>08:00</td>", site.Post(page, Link(page, "2")));
		// Expects the new row to receive id 9.
		Assert.Equal("2026|12|05|新客|李四|08:00|08:30", site.Sql("select year,month,day,visitorname,interviewee,come_time,leave_time from visitor where id=9"));
	}
}
