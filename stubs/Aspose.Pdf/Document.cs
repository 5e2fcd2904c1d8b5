// Stand-in for the Aspose.Pdf renderer: only the members that the project calls. It hands on to
// poppler-utils: pdfinfo counts the pages and pdftoppm renders one page to JPEG.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Aspose.Pdf
{
    public class Document
    {
        public Document(string fileName)
        {
            FileName = Path.GetFullPath(fileName);
            Match pages = Regex.Match(Poppler.Run("pdfinfo", Poppler.Quote(FileName)), @"^Pages:\s+(\d+)", RegexOptions.Multiline);
            if (!pages.Success)
                throw new InvalidDataException("Not a PDF document: " + fileName);
            Pages = new PageCollection(this, int.Parse(pages.Groups[1].Value));
        }

        internal string FileName { get; private set; }

        public PageCollection Pages { get; private set; }
    }

    /// <summary>
    /// The document's pages, numbered from 1.
    /// </summary>
    public class PageCollection
    {
        private readonly Document document;

        internal PageCollection(Document document, int count)
        {
            this.document = document;
            Count = count;
        }

        public int Count { get; private set; }

        /// <summary>
        /// Any number gives a Page here, with no range check, unlike Aspose.Pdf, whose indexer
        /// throws for a number outside 1 to Count.
        /// </summary>
        public Page this[int number]
        {
            get { return new Page(document, number); }
        }
    }

    public class Page
    {
        internal Page(Document document, int number)
        {
            Document = document;
            Number = number;
        }

        internal Document Document { get; private set; }
        internal int Number { get; private set; }
    }

    internal static class Poppler
    {
        public static string Quote(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Runs the tool and returns what it printed; throws when it fails.
        /// </summary>
        public static string Run(string tool, string arguments)
        {
            var info = new ProcessStartInfo(tool, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(info))
            {
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new IOException(tool + " failed with exit code " + process.ExitCode);
                return output;
            }
        }
    }
}

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        public Resolution(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }

    public class JpegDevice
    {
        private readonly Resolution resolution;
        private readonly int quality;

        public JpegDevice(Resolution resolution, int quality)
        {
            this.resolution = resolution;
            this.quality = quality;
        }

        /// <summary>
        /// Renders the page as a JPEG into the stream.
        /// </summary>
        public void Process(Page page, Stream output)
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Poppler.Run("pdftoppm", string.Format("-jpeg -r {0} -jpegopt quality={1} -f {2} -l {2} -singlefile {3} {4}",
                    resolution.Value, quality, page.Number, Poppler.Quote(page.Document.FileName), Poppler.Quote(root)));
                byte[] image = File.ReadAllBytes(root + ".jpg");
                output.Write(image, 0, image.Length);
            }
            finally
            {
                File.Delete(root + ".jpg");
            }
        }
    }
}
