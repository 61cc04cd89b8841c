using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalnonor.Common;
using Zalnonor.Common.Objects;
using Zalnonor.Common.UI.Dialogs;

public class CommonTests
{
    internal static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void UserFolderIsWritableAndDiffersPerAssembly()
    {
        string testFolder = Utils.GetUserFolderForAssembly(Assembly.GetExecutingAssembly());
        string commonFolder = Utils.GetUserFolderForAssembly(typeof(Utils).Assembly);
        Assert.NotEqual(testFolder, commonFolder);
        foreach (string folder in new[] { testFolder, commonFolder })
        {
            string file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllText(file, "x");
            Assert.Equal("x", File.ReadAllText(file));
            File.Delete(file);
        }
    }

    [Fact]
    public void AppUpdaterReadsTheVersionAnswerOfTheUpdateUrl()
    {
        int port = FreePort();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string asked = null;
            Thread server = new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                asked = context.Request.Url.PathAndQuery;
                byte[] body = Encoding.UTF8.GetBytes("3.2.1\nhttp://127.0.0.1:" + port + "/notes\n");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            server.Start();
            AppUpdate update = AppUpdater.GetVersion(new Uri("http://127.0.0.1:" + port + "/update?product=spm"), "es");
            server.Join(5000);
            Assert.Equal("/update?product=spm&lang=es", asked);
            Assert.Equal(new Version(3, 2, 1), update.NewVersion);
            Assert.Equal("http://127.0.0.1:" + port + "/notes", update.InfoUrl);
        }
    }

    [Fact]
    public void WebRequestsGoThroughTheProxyWithItsCredentials()
    {
        TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        List<string> headers = new List<string>();
        Thread server = new Thread(() =>
        {
            using (TcpClient client = proxy.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                {
                    headers.Add(line);
                }
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 6\r\nConnection: close\r\n\r\n1.0.7\n");
                stream.Write(answer, 0, answer.Length);
            }
        });
        server.Start();
        try
        {
            WebRequestProxy.ProxyHost = "127.0.0.1";
            WebRequestProxy.ProxyPort = ((IPEndPoint)proxy.LocalEndpoint).Port;
            WebRequestProxy.ProxyUser = "user";
            WebRequestProxy.ProxyPassword = "secret";
            IWebProxy webProxy = WebRequestProxy.GetProxy();
            Assert.Equal("secret", webProxy.Credentials.GetCredential(new Uri("http://updates.invalid/"), "Basic").Password);
            AppUpdate update = AppUpdater.GetVersion(new Uri("http://updates.invalid/check"), "en");
            server.Join(5000);
            Assert.Equal("GET http://updates.invalid/check?lang=en HTTP/1.1", headers[0]);
            Assert.Equal(new Version(1, 0, 7), update.NewVersion);
            Assert.Null(update.InfoUrl);
        }
        finally
        {
            WebRequestProxy.ProxyHost = null;
            WebRequestProxy.ProxyPort = 0;
            WebRequestProxy.ProxyUser = null;
            WebRequestProxy.ProxyPassword = null;
            proxy.Stop();
        }
    }

    [Fact]
    public void ElementCollectionRaisesItsItemEvents()
    {
        ElementCollection<string> items = new ElementCollection<string>();
        List<string> events = new List<string>();
        items.ItemAdded += (s, e) => events.Add("added " + e.Index + " " + e.Item);
        items.ItemRemoved += (s, e) => events.Add("removed " + e.Index + " " + e.Item);
        items.ItemReplaced += (s, e) => events.Add("replaced " + e.Index + " " + e.OldItem + ">" + e.NewItem);
        items.ItemRenamed += (s, e) => events.Add("renamed " + e.Index + " " + e.OldName + ">" + e.NewName);
        items.ItemEdited += (s, e) => events.Add("edited " + s);
        items.Add("a");
        items.Add("b");
        items[0] = "c";
        items.OnItemRenamed(1, "b", "d");
        items.OnItemEdited("c");
        items.Remove("b");
        items.Add("e");
        items.Clear();
        Assert.Equal(new[]
        {
            "added 0 a", "added 1 b", "replaced 0 a>c", "renamed 1 b>d", "edited c",
            "removed 1 b", "added 1 e", "removed 1 e", "removed 0 c",
        }, events);
    }

    [Fact]
    public void MessageBoxAnswersYesForItsFirstButtonText()
    {
        List<string> texts = new List<string>();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += delegate
        {
            foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
            {
                Button first = null;
                foreach (Control c in form.Controls[0].Controls)
                {
                    foreach (Control b in c.Controls)
                    {
                        texts.Add(b.Text);
                        first = b.Text == "#stop" ? (Button)b : first;
                    }
                }
                if (first != null)
                {
                    timer.Stop();
                    first.PerformClick();
                }
            }
        };
        timer.Start();
        OcDialogResult result = OcMessageBox.Show(null, "#message", "#title", OcMessageBoxButtons.YesNo, OcMessageBoxIcon.Question, "#stop", "#resume");
        timer.Dispose();
        Assert.Equal(OcDialogResult.Yes, result);
        Assert.Contains("#resume", texts);
    }

    [Fact]
    public void ExceptionReportHoldsTheChainAndIsWrittenToAFile()
    {
        Exception error;
        try
        {
            throw new AppException("#source", new InvalidOperationException("#inner"));
        }
        catch (AppException e)
        {
            error = e;
        }
        string folder = Path.Combine(Utils.GetUserFolderForAssembly(Assembly.GetExecutingAssembly()), "ExceptionReports");
        List<string> before = new List<string>(Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0]);
        string report = Utils.CreateExceptionReport(Assembly.GetExecutingAssembly(), error);
        Assert.Contains(typeof(InvalidOperationException).FullName + ": #inner", report);
        Assert.Contains(nameof(ExceptionReportHoldsTheChainAndIsWrittenToAFile), report);
        List<string> written = new List<string>(Directory.GetFiles(folder));
        written.RemoveAll(before.Contains);
        Assert.Single(written);
        Assert.Equal(report, File.ReadAllText(written[0]));
        File.Delete(written[0]);
    }

    [Fact]
    public void RequestsFailAtOnceWhileTheTestUrlIsUnreachableUntilReset()
    {
        int port = FreePort();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            int asked = 0;
            Thread server = new Thread(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext context = listener.GetContext();
                    asked++;
                    context.Response.OutputStream.Write(new byte[] { 0x31 }, 0, 1);
                    context.Response.Close();
                }
            });
            server.Start();
            try
            {
                WebRequestProxy.TestUrl = "http://127.0.0.1:" + FreePort() + "/test";
                WebRequestProxy.ResetValidateConnection();
                Uri data = new Uri("http://127.0.0.1:" + port + "/data");
                Assert.Throws<WebException>(() => WebRequestProxy.DownloadString(data));
                Assert.Throws<WebException>(() => WebRequestProxy.DownloadString(data));
                Assert.Equal(0, asked);
                WebRequestProxy.TestUrl = "http://127.0.0.1:" + port + "/test";
                WebRequestProxy.ResetValidateConnection();
                Assert.Equal("1", WebRequestProxy.DownloadString(data));
                server.Join(5000);
                Assert.Equal(2, asked);
            }
            finally
            {
                WebRequestProxy.TestUrl = null;
                WebRequestProxy.ResetValidateConnection();
            }
        }
    }
}
