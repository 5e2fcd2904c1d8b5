/*
 * Exercises the helper libraries one call at a time: zipping files and folders, resizing images,
 * the JSON HTTP client against a local listener, the log writer, Office conversion of an unknown
 * extension, the short-path helpers, file-lock checks, Unix time conversion and text decoding.
 * Each test makes its own input under a fresh temporary folder through TestFiles and checks the
 * written output by reading it back. The HTTP test does the most work. It starts an HttpListener
 * on a free port and writes a settings file naming that port. It then runs SiteClient in a second
 * application domain that loads those settings, and compares the requests the listener recorded.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using A;
using Kiss.Utils;
using Resources;
using Xunit;

/// <summary>
/// Calls JsonHttpClient in an application domain whose settings file the test has built.
/// </summary>
public class SiteClient : MarshalByRefObject
{
    /// <summary>
    /// Reads the "value" member of the JSON reply; the test calls this through a proxy, so it runs
    /// in the domain that created the object.
    /// </summary>
    public string Fetch(string url)
    {
        return (string)JsonHttpClient.FetchJson<Hashtable>(url)["value"];
    }

    public string Post(string url, string data)
    {
        var reply = JsonHttpClient.PostJson<Hashtable>(url, data, 5000);
        // A failed post comes back as null (the listener answers 500 for a path ending in fail),
        // and that null is passed on instead of being indexed.
        return reply == null ? null : (string)reply["value"];
    }
}

/// <summary>
/// The libraries' own calls: zip, thumbnails, HTTP client, log, Office routing, short paths.
/// </summary>
public class LibraryTests
{
    [Fact]
    public void ZipPathPacksAFileOrAFolderWithItsFolderTree()
    {
        string dir = TestFiles.TempDir();
        File.WriteAllText(dir + "/a.txt", "a");
        Directory.CreateDirectory(dir + "/sub/deep");
        File.WriteAllText(dir + "/sub/b.txt", "b");
        File.WriteAllText(dir + "/sub/deep/b.txt", "c");

        var file = new MemoryStream();
        // A single file is packed as one entry named by its file name alone, with no folder part.
        Assert.True(ZipHelper.ZipPath(dir + "/a.txt", file));
        var folder = new MemoryStream();
        // A folder is packed with paths relative to itself, so the two files named b.txt stay
        // apart as sub/b.txt and sub/deep/b.txt.
        Assert.True(ZipHelper.ZipPath(dir, folder));
        // A path that does not exist makes ZipPath return false.
        Assert.False(ZipHelper.ZipPath(dir + "/none", new MemoryStream()));

        // The archives are written to disk because ZipEntries opens a file by path.
        File.WriteAllBytes(dir + "/file.zip", file.ToArray());
        File.WriteAllBytes(dir + "/folder.zip", folder.ToArray());
        Assert.Equal(new[] { "a.txt" }, TestFiles.ZipEntries(dir + "/file.zip").Keys);
        var entries = TestFiles.ZipEntries(dir + "/folder.zip");
        // Sorted before comparing, since the order of entries inside the archive is not asserted.
        Assert.Equal(new[] { "a.txt", "sub/b.txt", "sub/deep/b.txt" }, entries.Keys.OrderBy(k => k));
        Assert.Equal("b", Encoding.ASCII.GetString(entries["sub/b.txt"]));
        Assert.Equal("c", Encoding.ASCII.GetString(entries["sub/deep/b.txt"]));
    }

    [Fact]
    public void SaveThumbnailStretchesFollowsWidthOrHeightOrCrops()
    {
        string source = TestFiles.Image("png", ImageFormat.Png, 800, 600);
        string dir = TestFiles.TempDir();
        // Each call writes a new uniquely named JPEG from the same 800×600 source and reports the
        // size of what was written.
        Func<string, int, int, Size> thumbnail = (mode, width, height) =>
        {
            string output = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".jpg");
            ThumbnailMaker.SaveThumbnail(source, output, width, height, mode);
            using (Image image = Image.FromFile(output))
                return image.Size;
        };

        // The first mode gives exactly the requested 200×100, ignoring the source's 4:3 shape.
        Assert.Equal(new Size(200, 100), thumbnail(TextTable.Text00(), 200, 100));
        // Here the width is kept and the height follows the source ratio: 600 × 200 / 800 = 150,
        // so the requested height 100 is not used.
        Assert.Equal(new Size(200, 150), thumbnail(TextTable.Text01(), 200, 100));
        // Here the height is kept and the width follows: 800 × 150 / 600 = 200, so the requested
        // width 100 is not used.
        Assert.Equal(new Size(200, 150), thumbnail(TextTable.Text02(), 100, 150));
        // The last mode gives the requested 100×100 square from the 4:3 source.
        Assert.Equal(new Size(100, 100), thumbnail(TextTable.Text03(), 100, 100));
    }

    [Fact]
    public void JsonHttpClientFetchesAndPostsToTheConfiguredSite()
    {
        // Binding to port 0 lets the system pick a free port; the probe is stopped at once so
        // HttpListener can take the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var requests = new ConcurrentQueue<string>();
        // The loop records each request as method, path and body, then answers with a JSON object
        // whose value is ok; GetContext throws once the listener is stopped, which ends the
        // thread.
        TestFiles.Background(() =>
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                    requests.Enqueue(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + reader.ReadToEnd());
                // Paths ending in fail get status 500 but the same body, so the client's handling
                // of the status is what is tested.
                bool fail = context.Request.Url.AbsolutePath.EndsWith("fail");
                context.Response.StatusCode = fail ? 500 : 200;
                byte[] body = Encoding.UTF8.GetBytes("{\"value\":\"ok\"}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });

        // The settings file: the test's own, with the site's node added from the accessors.
        var doc = new XmlDocument();
        // Starting from the test's own settings file keeps everything else it contains; the kiss
        // element must already exist there, or the indexer yields null.
        doc.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
        XmlElement site = doc.CreateElement(TextTable.Text14());
        // The element names the listener's base address and a path prefix; the recorded requests
        // show that prefix as /api/ before the caller's relative path.
        site.SetAttribute(TextTable.Text15(), "http://127.0.0.1:" + port + "/");
        site.SetAttribute(TextTable.Text16(), "api/");
        doc.DocumentElement["kiss"].AppendChild(site);
        string config = Path.Combine(TestFiles.TempDir(), "site.config");
        doc.Save(config);
        // A domain takes its settings file from its setup, so a new domain is made with the same
        // base folder, to find the assemblies, and the written settings file.
        AppDomain domain = AppDomain.CreateDomain("site", null, new AppDomainSetup
        {
            ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
            ConfigurationFile = config,
        });
        try
        {
            // SiteClient derives from MarshalByRefObject, so this returns a proxy and each call
            // runs inside the new domain.
            var client = (SiteClient)domain.CreateInstanceAndUnwrap(typeof(SiteClient).Assembly.FullName, typeof(SiteClient).FullName);
            Assert.Equal("ok", client.Fetch("items"));
            Assert.Equal("ok", client.Post("items", "a=1"));
            Assert.Null(client.Post("fail", "a=1"));
        }
        finally
        {
            // The domain is unloaded and the listener stopped even if an assertion fails; stopping
            // makes GetContext throw and ends the background loop.
            AppDomain.Unload(domain);
            listener.Stop();
        }

        string[] seen = requests.ToArray();
        // The GET carries no body, hence the trailing space after the path.
        Assert.True(seen[0] == "GET /api/items ");
        // The posted body starts with the caller's data and goes on with fields the client adds: a
        // time, a separator from Text12, and a hash.
        string prefix = "POST /api/items a=1" + TextTable.Text09() + TextTable.Text11();
        Assert.True(seen[1].StartsWith(prefix));
        string rest = seen[1].Substring(prefix.Length);
        int separator = rest.IndexOf(TextTable.Text12(), StringComparison.Ordinal);
        string time = rest.Substring(0, separator);
        // The hash is recomputed as MD5 of the received time joined with the fixed string from
        // Text13, so it must have been computed from the very time sent in the same body.
        Assert.True(SecurityUtil.MD5_Hash(time + TextTable.Text13()) == rest.Substring(separator + TextTable.Text12().Length));
        // The failing post still reached the listener with its data, even though the client
        // returned null.
        Assert.True(seen[2].StartsWith("POST /api/fail a=1"));
    }

    [Fact]
    public void LogWriteAppendsTimestampedLinesAndCreatesTheFolder()
    {
        // The logs folder does not exist yet; the first Write has to create it.
        string path = Path.Combine(TestFiles.TempDir(), "logs", "run.log");

        Common.Log.Write(path, "first");
        Common.Log.Write(path, "second");

        // Two calls give two lines, so Write appends rather than overwrites.
        string[] lines = File.ReadAllLines(path);
        Assert.Equal(2, lines.Length);
        Assert.True(lines[0].EndsWith(TextTable.Text25() + "first") && lines[1].EndsWith(TextTable.Text25() + "second"));
        // Everything before the separator and message must parse as a date and time.
        Assert.True(DateTime.TryParse(lines[1].Substring(0, lines[1].Length - (TextTable.Text25() + "second").Length), out DateTime _));

        // Without a path nothing is written; a bare file name is written in the working folder.
        Common.Log.Write(null, "none");
        Common.Log.Write("none");
        string working = Environment.CurrentDirectory;
        // A bare file name resolves against the current directory, so that is pointed at a fresh
        // folder and restored in finally for the tests that follow.
        Environment.CurrentDirectory = TestFiles.TempDir();
        try
        {
            Common.Log.Write("bare.log", "bare");
            // One line shows the new file held only this write.
            Assert.Single(File.ReadAllLines("bare.log"));
        }
        finally
        {
            Environment.CurrentDirectory = working;
        }
    }

    [Fact]
    public void OfficeConvertLeavesAnUnrecognisedExtensionAlone()
    {
        string dir = TestFiles.TempDir();
        File.WriteAllText(dir + "/a.txt", "a");

        // The .txt extension is not one Convert handles, so it returns a result object instead of
        // producing a file.
        Common.Log result = Common.Office.Convert(dir + "/a.txt", dir + "/a.pdf");

        Assert.Equal(-1, result.Code);
        Assert.True(result.Msg == TextTable.Text26());
        Assert.False(File.Exists(dir + "/a.pdf"));
    }

    [Fact]
    public void ShortPathsAreTheInputOnAVolumeWithoutShortNames()
    {
        string dir = Path.Combine(TestFiles.TempDir(), "new folder");

        // With true the missing folder is created; on a volume without short names the path comes
        // back unchanged.
        Assert.Equal(dir, DocumentConversion.NormalizeShortPath(dir, true));
        Assert.True(Directory.Exists(dir));
        // A file that does not exist still yields its input path.
        Assert.Equal(dir + "/x.txt", DocumentConversion.GetShortPath(dir + "/x.txt"));
        // The short name comes back from the call, which the trailing separator is stripped from.
        Assert.Equal(dir, DocumentConversion.GetShortPath(dir + "/"));
    }

    [Fact]
    public void FileIsAvailableOnlyWhenNoStreamHoldsIt()
    {
        string path = Path.Combine(TestFiles.TempDir(), "held.txt");
        File.WriteAllText(path, "x");

        // FileShare.None forbids any other open, so IsFileAvailable sees the file as held while
        // this stream lives.
        using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
            Assert.False(ConverterBase.IsFileAvailable(path));

        // Once the stream is disposed the file can be opened again, and WaitForFileRelease reports
        // it released.
        Assert.True(ConverterBase.IsFileAvailable(path));
        Assert.True(ConverterBase.WaitForFileRelease(path));
    }

    [Fact]
    public void ToUnixSecondsCountsRoundedSecondsSince1970()
    {
        // 00:01:40 UTC is 60 + 40 = 100 seconds after the epoch.
        Assert.Equal(100, FileUtil.ToUnixSeconds(new DateTime(1970, 1, 1, 0, 1, 40, DateTimeKind.Utc)));
        // A local time counts as the same instant in UTC, here on a clock eight hours ahead.
        string zone = Environment.GetEnvironmentVariable("TZ");
        // On Unix the local zone comes from TZ; ClearCachedData makes TimeZoneInfo read it again
        // instead of keeping the zone it cached.
        Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
        TimeZoneInfo.ClearCachedData();
        try
        {
            // 08:01:40.600 local is 00:01:40.600 UTC, 100.6 seconds, which rounds to 101, so the
            // fraction is rounded rather than cut off.
            Assert.Equal(101, FileUtil.ToUnixSeconds(new DateTime(1970, 1, 1, 8, 1, 40, 600, DateTimeKind.Local)));
        }
        finally
        {
            // The old TZ is put back (a null value removes the variable) and the cache cleared
            // again so later tests see the usual zone.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void DecodeTextMapsTwoDigitPairsToLowerThenUpperLetters()
    {
        // Each pair of digits is one letter: 00 to 25 give a to z and 26 to 51 give A to Z, so 00
        // 25 26 51 read as a z A Z.
        Assert.Equal("azAZ", OfficeAutomation.DecodeText("00252651"));
        // A pair that is not two digits throws FormatException.
        Assert.Throws<FormatException>(() => OfficeAutomation.DecodeText("0x"));
    }
}
