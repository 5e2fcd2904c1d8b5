/*
 * End-to-end checks of the conversion pipeline on real files in temporary folders. A source is
 * sent through ConversionRouter or CommandFactory, then the tests read back the zip of pages, the
 * done marker, the MD5-named backup and copy, and the JSON status log. Every path is rebuilt with
 * the ConversionTask's Build methods, so the tests follow wherever the task puts its output.
 * Smaller tests call FileStatusLog, CreateThumbnail, FileUtil, the external tool calls and
 * WaitForFileMove directly. The static constructor registers services before any test runs,
 * because CommandFactory resolves its type finder from the service locator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using A;
using Kiss.Json;
using Question.Services.Configs;
using Question.Services.Converters;
using Xunit;

/// <summary>
/// The convert command: a source file becomes a zip of JPEG pages with status, marker and backup.
/// </summary>
public class ConversionTests
{
    static ConversionTests()
    {
        App.Sync.ServiceRegistrar.RegisterServices();
    }

    private static readonly Random random = new Random();

    private static ConversionTask Route(string source)
    {
        // Both ids are "7" and the base directory is a fresh temporary folder, so each routed test
        // writes into its own tree. The last argument is empty here, while the command test passes
        // Public().
        var task = new ConversionTask("7", "7", source, TestFiles.TempDir(), "");
        ConversionRouter.RouteConversion(task);
        return task;
    }

    private static List<FileStatus> Statuses(ConversionTask task)
    {
        // The whole log is one JSON array of FileStatus. A missing log file throws here, so every
        // test that calls this relies on routing having written the log.
        return new JavaScriptSerializer().Deserialize<List<FileStatus>>(File.ReadAllText(task.BuildStatusLogPath()));
    }

    private static Image FirstPage(ConversionTask task)
    {
        // Pages inside the zip are named by page number from 1, so the first page is always 1.jpg.
        return TestFiles.ToImage(TestFiles.ZipEntries(task.BuildOutputPath())["1.jpg"]);
    }

    private static void AssertFinished(ConversionTask task, params string[] pages)
    {
        // Entry names are sorted before the comparison, so pages must be passed in the same string
        // order: with ten or more pages, "10.jpg" sorts before "2.jpg".
        Assert.Equal(pages, TestFiles.ZipEntries(task.BuildOutputPath()).Keys.OrderBy(k => k));
        Assert.True(File.Exists(task.BuildMarkerPath()));
        // The MD5 of the finished zip names both the backup zip and the copy at the named path,
        // and the backup's .txt holds that same hash as its only text.
        string md5 = FileUtil.ComputeFileMd5(task.BuildOutputPath());
        Assert.True(File.Exists(task.BuildBackupPath(md5 + ".zip")));
        Assert.True(File.Exists(task.BuildNamedPath(md5 + ".zip")));
        Assert.Equal(md5, File.ReadAllText(task.BuildBackupPath(md5 + ".txt")));
        // Single fails when the log holds two entries for this document, so a converted document
        // must keep exactly one entry, with status 1 once it is done.
        Assert.Equal(1, Statuses(task).Single(s => s.docid == task.FileNameStem).status);
    }

    [Fact]
    public void ConvertCommandFromAMessagePacksAnImage()
    {
        // A random six-digit id keeps this run's output apart from that of other runs, because the
        // command writes under the configured root rather than under a fresh temporary folder.
        string id = random.Next(100000, 999999).ToString();
        string source = TestFiles.Image("png", ImageFormat.Png, 64, 48);
        // The id goes in as a JSON number, not a string, and public goes in as the boolean true.
        string message = "{\"command\":\"convert\",\"path\":\"" + source + "\",\"id\":" + id + ",\"public\":true}";

        // As CommandListener.handle passes a message on; converting the same id twice keeps one entry.
        Kiss.CommandFactory.Process(new JavaScriptSerializer().Deserialize<Hashtable>(message));
        Kiss.CommandFactory.Process(new JavaScriptSerializer().Deserialize<Hashtable>(message));

        // This task is built only to find the command's output: it uses the same id, the
        // configured root and the Public() text.
        var task = new ConversionTask(id, id, source, Config.Instance[Resources.Texts.RootKey()], Resources.Texts.Public());
        AssertFinished(task, "1.jpg");
        Assert.Single(Statuses(task));
        using (Image page = FirstPage(task))
            Assert.Equal(new Size(64, 48), page.Size);
    }

    [Fact]
    public void BoundExtensionIsScaledWithinTheThumbnailSize()
    {
        var task = Route(TestFiles.Image("gif", ImageFormat.Gif, 480, 300));

        AssertFinished(task, "1.jpg");
        using (Image page = FirstPage(task))
            Assert.Equal(new Size(240, 150), page.Size);
    }

    [Fact]
    public void BitmapIsResavedAsJpeg()
    {
        var task = Route(TestFiles.Image("bmp", ImageFormat.Bmp, 50, 40));

        AssertFinished(task, "1.jpg");
        using (Image page = FirstPage(task))
            Assert.Equal(ImageFormat.Jpeg, page.RawFormat);
    }

    [Fact]
    public void PdfPagesAreRenderedAndPacked()
    {
        var task = Route(TestFiles.Pdf(2));

        AssertFinished(task, "1.jpg", "2.jpg");
    }

    [Fact]
    public void MissingSourceIsLoggedAsFailedAndNotConverted()
    {
        var task = Route(Path.Combine(TestFiles.TempDir(), "missing.png"));

        // The only log entry is the failure, with status -1, and no images folder is created.
        Assert.Equal(-1, Statuses(task).Single().status);
        Assert.False(Directory.Exists(task.BuildImagesPath()));
    }

    [Fact]
    public void ExtensionWithoutConverterIsLoggedAndNothingWritten()
    {
        string source = Path.Combine(TestFiles.TempDir(), "notes.xyz");
        File.WriteAllText(source, "text");
        ConversionTask task = null;

        string log = TestFiles.Console(() => task = Route(source));

        // The captured console output must hold the error text followed at once by the full source
        // path.
        Assert.Contains(Resources.Texts.NoConverterError() + source, log);
        // Not even a status log is written: the base directory is left with no entries at all.
        Assert.Empty(Directory.GetFileSystemEntries(task.BaseDirectory));
    }

    [Fact]
    public void StatusLogKeepsOneEntryPerDocumentAndDropsTheOldest()
    {
        string json = Path.Combine(TestFiles.TempDir(), "log", "status.json");
        var start = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        for (int i = 1; i <= 98; i++)
            FileStatusLog.UpdateStatusLog(new FileStatus { docid = "d" + i, status = 0, time = start.AddMinutes(i) }, json);
        FileStatusLog.UpdateStatusLog(new FileStatus { docid = "oldest", status = 0, time = start }, json);
        FileStatusLog.UpdateStatusLog(new FileStatus { docid = "d5", status = 1, time = start.AddMinutes(200) }, json);
        FileStatusLog.UpdateStatusLog(new FileStatus { docid = "newest", status = 1, time = start.AddMinutes(300) }, json);

        var list = new JavaScriptSerializer().Deserialize<List<FileStatus>>(File.ReadAllText(json));
        // Trace: d1 to d98 plus "oldest" make 99 entries. The later d5 entry replaces the earlier
        // one, so the count stays at 99. "newest" would make 100, so the entry with the earliest
        // time, "oldest", is dropped and 99 remain.
        Assert.Equal(99, list.Count);
        Assert.DoesNotContain(list, s => s.docid == "oldest");
        Assert.Equal(1, list.Single(s => s.docid == "d5").status);
        Assert.Contains(list, s => s.docid == "newest");
    }

    [Fact]
    public void CreateThumbnailKeepsSmallImagesAndCropsOrScalesLargeOnes()
    {
        string source = TestFiles.Image("png", ImageFormat.Png, 400, 200);
        string dir = TestFiles.TempDir();
        var converter = new A.ImageConverter();

        // Each call returns the source's size, 400x200, rather than the size of the image it
        // writes, and a missing source gives Size.Empty. With the 500x100 bound, the PNG is
        // written at its own size and format.
        Assert.Equal(new Size(400, 200), converter.CreateThumbnail(source, dir + "/small.png", 500, 100, false));
        Assert.Equal(new Size(400, 200), converter.CreateThumbnail(source, dir + "/crop.jpg", 100, 100, false));
        Assert.Equal(new Size(400, 200), converter.CreateThumbnail(source, dir + "/fit.jpg", 100, 100, true));
        Assert.Equal(Size.Empty, converter.CreateThumbnail(dir + "/none.png", dir + "/none.jpg", 100, 100, true));

        using (Image small = Image.FromFile(dir + "/small.png"))
            Assert.Equal(new { size = new Size(400, 200), format = ImageFormat.Png }, new { size = small.Size, format = small.RawFormat });
        using (Image crop = Image.FromFile(dir + "/crop.jpg"))
            Assert.Equal(new Size(100, 100), crop.Size);
        // With the last argument true the ratio is kept: 400x200 times min(100/400, 100/200) =
        // 0.25 gives 100x50. With false, the crop above fills the whole 100x100 box.
        using (Image fit = Image.FromFile(dir + "/fit.jpg"))
            Assert.Equal(new Size(100, 50), fit.Size);
    }

    [Fact]
    public void FileMd5AndClearDirectorySparingMarkedFolders()
    {
        string dir = TestFiles.TempDir();
        File.WriteAllText(dir + "/a.txt", "hello");
        using (var md5 = MD5.Create())
            Assert.Equal(BitConverter.ToString(md5.ComputeHash(new byte[] { 104, 101, 108, 108, 111 })).Replace("-", "").ToLower(), FileUtil.ComputeFileMd5(dir + "/a.txt"));
        Assert.Equal("", FileUtil.ComputeFileMd5(dir + "/none.txt"));
        // A file that another reader holds is read too.
        using (new FileStream(dir + "/a.txt", FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.Equal(32, FileUtil.ComputeFileMd5(dir + "/a.txt").Length);

        // The x prefix means the spared folders only end with the svn markers and do not match
        // them exactly.
        foreach (string sub in new[] { "pages", "x" + Resources.Texts.DotSvnFolder(), "x" + Resources.Texts.UnderscoreSvnFolder() })
        {
            Directory.CreateDirectory(dir + "/" + sub);
            File.WriteAllText(dir + "/" + sub + "/b.txt", "b");
        }

        // Every file outside the marked folders is deleted, but the subfolders themselves stay, as
        // the emptied pages folder shows. A missing directory gives false.
        Assert.True(FileUtil.ClearDirectory(dir));
        Assert.Equal(new[] { "x" + Resources.Texts.DotSvnFolder() + "/b.txt", "x" + Resources.Texts.UnderscoreSvnFolder() + "/b.txt" },
            Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f.Substring(dir.Length + 1)).OrderBy(f => f));
        Assert.True(Directory.Exists(dir + "/pages"));
        Assert.False(FileUtil.ClearDirectory(dir + "/none"));
    }

    /// <summary>
    /// Reaches the converters' calls of their external tools.
    /// </summary>
    private class ToolConverter : A.ImageConverter
    {
        public bool Run(string tool, string source)
        {
            // converter.exe gets the source as both of its arguments. Any other tool name goes to
            // RunImageTool with 1 as the size.
            return tool == "converter.exe" ? RunProcess(source, source) : RunImageTool(source, source, 1);
        }
    }

    [Fact]
    public void ExternalToolSucceedsOnlyWithExitCodeZero()
    {
        // Shell scripts are written where the converters' ~/tools paths point under the program's
        // folder, and chmod makes them runnable, so this test needs a Unix-like system.
        string tools = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tools")).FullName;
        foreach (string tool in new[] { "converter.exe", "thumbnail.exe" })
        {
            string path = Path.Combine(tools, tool);
            File.WriteAllText(path, "#!/bin/sh\nexit 0\n");
            System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
            Assert.True(new ToolConverter().Run(tool, "a"));

            File.WriteAllText(path, "#!/bin/sh\nexit 1\n");
            Assert.False(new ToolConverter().Run(tool, "a"));
        }
    }

    [Fact]
    public void WaitForFileMoveCopiesThenDeletesOrGivesUp()
    {
        string dir = TestFiles.TempDir();
        File.WriteAllText(dir + "/a.txt", "a");
        File.WriteAllText(dir + "/b.txt", "old");

        // An existing target is overwritten, and the source is gone once the move succeeds. A
        // missing source gives false.
        Assert.True(ConverterBase.WaitForFileMove(dir + "/a.txt", dir + "/b.txt", 3));
        Assert.False(File.Exists(dir + "/a.txt"));
        Assert.Equal("a", File.ReadAllText(dir + "/b.txt"));

        Assert.False(ConverterBase.WaitForFileMove(dir + "/none.txt", dir + "/c.txt", 1));
    }
}
