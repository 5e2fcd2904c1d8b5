/*
 * Shared helpers for the tests: fresh temporary folders, generated input images and PDFs, a reader
 * that loads a zip file's entries into memory, polling for conditions that come true on other
 * threads, background threads for listeners, and capture of console output. Every input goes into
 * its own new folder, so tests never share files. The assembly attribute makes xUnit run the tests
 * one at a time. This matters because they change process-wide state such as the current
 * directory, the TZ variable, the console writer and the handler's static call queue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Input files that the tests make, and readers for what the program writes.
/// </summary>
static class TestFiles
{
    public static string TempDir()
    {
        // A GUID per call keeps folders apart; they are not deleted afterwards.
        string dir = Path.Combine(Path.GetTempPath(), "conversion-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Image(string extension, ImageFormat format, int width, int height)
    {
        string path = Path.Combine(TempDir(), "source." + extension);
        using (var bitmap = new Bitmap(width, height))
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // A red ellipse in the top-left quarter gives the image some content beyond one
                // flat colour.
                g.FillEllipse(Brushes.Red, 0, 0, width / 2, height / 2);
            }
            bitmap.Save(path, format);
        }
        return path;
    }

    /// <summary>
    /// A PDF of empty pages with a correct cross-reference table.
    /// </summary>
    public static string Pdf(int pages)
    {
        // Object 1 is the catalog and 2 the page tree; page objects follow from 3, so Kids runs
        // from 3 0 R to pages + 2 0 R. With 2 pages Kids is [3 0 R 4 0 R].
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(3, pages).Select(n => n + " 0 R")) + "] /Count " + pages + " >>",
        };
        for (int i = 0; i < pages; i++)
            objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 100] >>");

        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Count; i++)
        {
            // The builder holds only ASCII, so its length is also the byte offset of the object
            // about to be written.
            offsets.Add(pdf.Length);
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
        }
        int xref = pdf.Length;
        // The table starts with the free object 0, so it holds objects + 1 entries; each entry is
        // 20 bytes: ten digits, space, five digits, space, a letter, space, newline.
        pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
        foreach (int offset in offsets)
            pdf.Append(offset.ToString("0000000000")).Append(" 00000 n \n");
        // startxref points at the byte where the xref keyword begins, recorded before it was
        // appended.
        pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");

        string path = Path.Combine(TempDir(), "source.pdf");
        // ASCII keeps one byte per character, so the recorded offsets stay right in the file.
        File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        return path;
    }

    public static Dictionary<string, byte[]> ZipEntries(string path)
    {
        var entries = new Dictionary<string, byte[]>();
        using (var zip = new ZipFile(path))
        {
            foreach (ZipEntry entry in zip)
            {
                using (var stream = zip.GetInputStream(entry))
                using (var data = new MemoryStream())
                {
                    stream.CopyTo(data);
                    // Entries are keyed by their path inside the archive; a later entry with the
                    // same name would replace an earlier one.
                    entries[entry.Name] = data.ToArray();
                }
            }
        }
        return entries;
    }

    public static Image ToImage(byte[] data)
    {
        // The stream is not disposed, as an Image made from a stream needs it open for as long as
        // the image is used.
        return System.Drawing.Image.FromStream(new MemoryStream(data));
    }

    /// <summary>
    /// Returns true as soon as the condition holds, checking about every 100 ms, and false once the
    /// deadline (20 s by default) has passed; an exception from the condition, such as a failed
    /// assertion, passes straight out.
    /// </summary>
    public static bool WaitUntil(Func<bool> condition, int milliseconds = 20000)
    {
        var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline)
                return false;
            Thread.Sleep(100);
        }
        return true;
    }

    /// <summary>
    /// Starts a call that never returns (a listener) on a background thread.
    /// </summary>
    public static void Background(ThreadStart start)
    {
        // A background thread does not keep the test process alive after the tests end.
        new Thread(start) { IsBackground = true }.Start();
    }

    /// <summary>
    /// What the code under test writes to the console while the action runs.
    /// </summary>
    public static string Console(Action action)
    {
        // The previous writer is restored even if the action throws, so later output goes back to
        // the real console.
        TextWriter original = System.Console.Out;
        var writer = new StringWriter();
        System.Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(original);
        }
        return writer.ToString();
    }
}
