/*
 * Drives the sample web applications over HTTP against one shared host process. xUnit creates
 * WebHost once for the classes in the "web" collection and disposes it after them; each test class
 * receives it through its constructor and makes Browser clients from it. A Browser keeps its own
 * cookies between requests and remembers the last page it got, which PostBack reads to resend that
 * page's hidden fields, so the order of Get and PostBack calls on one Browser matters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts webhost.sh as README does, on a free port, and stops it after the web tests.
    /// </summary>
    public class WebHost : IDisposable
    {
        readonly Process process;
        public readonly string Url;

        public WebHost()
        {
            // Binding to port 0 lets the operating system pick a free port; the listener is
            // stopped straight away so the host script can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            process = Process.Start(new ProcessStartInfo("bash", Path.Combine(Repo.Root, "webhost.sh") + " " + port) { UseShellExecute = false });
            // Polls once a second for up to 120 tries with a fresh Browser each time, so no
            // cookies carry over, and only status 200 counts as ready.
            for (int i = 0; i < 120; i++)
            {
                Thread.Sleep(1000);
                Browser browser = new Browser(this);
                browser.Get("/online/Default.aspx");
                if (browser.Status == HttpStatusCode.OK)
                    return;
            }
            // Reached only when every probe failed; a fixture that cannot be built fails the tests
            // that need it.
            throw new TimeoutException("the web host did not answer");
        }

        public void Dispose()
        {
            // Sends SIGTERM through the kill command, then waits up to 20 seconds for the script
            // to exit.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(20000);
        }
    }

    /// <summary>
    /// The name ties this fixture to every class marked Collection("web"); xUnit runs those classes
    /// one after another on the one host.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebHost> { }

    /// <summary>
    /// A client with its own cookies, that posts a page back with the page's hidden fields.
    /// </summary>
    public class Browser
    {
        readonly WebHost host;
        readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// Status and Page hold the outcome of the last request; Status is 0 when no response
        /// arrived.
        /// </summary>
        public HttpStatusCode Status;
        public string Page;

        public Browser(WebHost host)
        {
            this.host = host;
        }

        public string Get(string path)
        {
            return Send(path, null);
        }

        public string PostBack(string path, params string[] namesAndValues)
        {
            var fields = new List<string>();
            // Only hidden inputs written with type, name, id and value in that order are matched;
            // each value is HTML-decoded from the page and then URL-encoded for the form.
            foreach (Match hidden in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields.Add(hidden.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(hidden.Groups[2].Value)));
            // The extra arguments must come in name, value pairs; an odd count reads past the end
            // of the array.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                fields.Add(namesAndValues[i] + "=" + HttpUtility.UrlEncode(namesAndValues[i + 1]));
            // Extra fields follow the hidden ones, so a name present in both is sent twice.
            return Send(path, string.Join("&", fields));
        }

        string Send(string path, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(host.Url + path);
            request.CookieContainer = cookies;
            request.Timeout = 120000;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Values are already URL-encoded, so the ASCII body carries non-ASCII text as
                // escapes.
                byte[] body = Encoding.ASCII.GetBytes(form);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                // Error statuses still carry a page, so it is read like a success with its status
                // kept, which the 404 check relies on.
                response = (HttpWebResponse)e.Response;
            }
            catch (WebException)
            {
                // No response at all, such as a refused connection while the host is starting,
                // leaves status 0 and an empty page.
                Status = 0;
                return Page = "";
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                Status = response.StatusCode;
                return Page = reader.ReadToEnd();
            }
        }
    }

    [Collection("web")]
    public abstract class WebTest
    {
        protected readonly WebHost host;

        protected WebTest(WebHost host)
        {
            this.host = host;
        }
    }

    [Collection("web")]
    public class OnlineUserTests : WebTest
    {
        public OnlineUserTests(WebHost host) : base(host) { }

        Browser SignIn(string user)
        {
            Browser browser = new Browser(host);
            browser.Get("/online/Login.aspx?user=" + user);
            // Confirms the sign-in before the browser is handed to the test.
            Assert.Contains("You are " + user + ".", browser.Page);
            return browser;
        }

        static int Count(string page, string kind, string user)
        {
            // Counts list items of the given class whose text is exactly the user name; the name
            // goes into the pattern as it stands.
            return Regex.Matches(page, "<li class=\"" + kind + "\">" + user + "</li>").Count;
        }

        [Fact]
        public void AnonymousVisitorIsListed()
        {
            string page = new Browser(host).Get("/online/Default.aspx");
            // A new browser with no cookies must appear exactly once in the online list.
            Assert.Equal(1, Count(page, "online", "匿名"));
        }

        [Fact]
        public void SignedInUsersAreListedAndCheckedInOnce()
        {
            Browser carol = SignIn("carol");
            Browser dave = SignIn("dave");
            carol.Get("/online/Default.aspx");
            string page = dave.Get("/online/Default.aspx");
            Assert.Equal(1, Count(page, "online", "carol"));
            Assert.Equal(1, Count(page, "online", "dave"));
            // Each signed-in user's check-in entry is listed once even though both visited
            // Default.aspx after signing in.
            Assert.Equal(1, Count(page, "checkin", "carol"));
            Assert.Equal(1, Count(page, "checkin", "dave"));
        }

        [Fact]
        public void IdleUserDropsOutAndChecksInAgain()
        {
            Browser erin = SignIn("erin");
            // Six seconds pass with no request from this browser; a page fetched by another
            // browser must then omit the user, and the user's next visit lists them again with a
            // second check-in entry.
            Thread.Sleep(6000);
            Assert.Equal(0, Count(new Browser(host).Get("/online/Default.aspx"), "online", "erin"));
            string page = erin.Get("/online/Default.aspx");
            Assert.Equal(1, Count(page, "online", "erin"));
            Assert.Equal(2, Count(page, "checkin", "erin"));
        }
    }

    [Collection("web")]
    public class ControlPageTests : WebTest
    {
        public ControlPageTests(WebHost host) : base(host) { }

        [Fact]
        public void UploadButtonPostsBackItsClick()
        {
            Browser browser = new Browser(host);
            Assert.Contains("<input type=\"submit\" name=\"Upload\" value=\"Upload\"", browser.Get("/comdemo/Default.aspx"));
            // The post resends the page's hidden fields plus the button's name and value, the form
            // a browser sends for that click.
            Assert.Contains("Click arrived. Enabled: True, DueTime: 1000, Period: 500, Callback: showProgress",
                browser.PostBack("/comdemo/Default.aspx", "Upload", "Upload"));
        }

        static string Path(string page)
        {
            // Returns the text of the CurrentPath span, or an empty string when no span matches.
            return Regex.Match(page, "<span id=\"CurrentPath\">([^<]*)</span>").Groups[1].Value;
        }

        [Fact]
        public void NavigatorHistorySurvivesPostbacks()
        {
            Browser browser = new Browser(host);
            browser.Get("/demo/Default.aspx");
            // Entering a, b and c in turn builds a history of three folders, ending at c.
            foreach (string folder in new[] { "a", "b", "c" })
                browser.PostBack("/demo/Default.aspx", "Folder", folder, "EnterButton", "Enter");
            Assert.Equal("c", Path(browser.Page));
            Assert.Equal("b", Path(browser.PostBack("/demo/Default.aspx", "PrevButton", "Prev")));
            Assert.Equal("c", Path(browser.PostBack("/demo/Default.aspx", "NextButton", "Next")));
            browser.PostBack("/demo/Default.aspx", "PrevButton", "Prev");
            browser.PostBack("/demo/Default.aspx", "PrevButton", "Prev");
            // From c, the first two Prev presses reach b and then a; this third one has nothing
            // before a, so the path stays at a and the message is shown.
            string page = browser.PostBack("/demo/Default.aspx", "PrevButton", "Prev");
            Assert.Equal("a", Path(page));
            Assert.Contains("前面内容内容！", page);
        }
    }

    [Collection("web")]
    public class ZipProviderTests : WebTest
    {
        public ZipProviderTests(WebHost host) : base(host) { }

        [Fact]
        public void ArchiveServesCompiledPageAndStaticFileAndFallsThrough()
        {
            Browser browser = new Browser(host);
            Assert.Contains("Compiled as ASP.hello_aspx; 6 * 7 = 42.", browser.Get("/zip/Hello.aspx"));
            Assert.Equal("A static file inside the archive folder docs/.\n", browser.Get("/zip/docs/readme.txt"));
            // The same compiled page must also be served from the site root.
            Assert.Contains("Compiled as ASP.hello_aspx; 6 * 7 = 42.", browser.Get("/Hello.aspx"));
            browser.Get("/zip/missing.txt");
            // A name with no entry under the archive folder falls through and ends as 404.
            Assert.Equal(HttpStatusCode.NotFound, browser.Status);
        }
    }
}
