/*
 * Converts office documents and PDFs to page images: the source is turned into a PDF in the temp
 * folder, rendered page by page into the images folder, and that folder is compressed through
 * CompressAndStore.
 */
using System;
using Kiss;


namespace A
{
    public class OfficeConverter : ConverterBase
    {

        public override int Priority
        {
            get { return 2; }
        }

        public override bool CanConvert()
        {
            return true;
        }

        public override bool ConvertFile(ConversionTask task)
        {
            if (!base.ValidateSource(task)) return false;

            Logger.Info(Resources.Texts.DocumentStartLog() + task.GetSourcePath());

            var dir = EnsureRootDirectory(task);
            var pdfPath = dir + Resources.Texts.SourcePdfFile();
            // A leftover PDF is deleted first because File.Copy below does not overwrite.
            if (System.IO.File.Exists(pdfPath))
                System.IO.File.Delete(pdfPath);

            // IndexOf matches the PDF extension string anywhere within Extension,
            // case-sensitively.
            if (task.Extension.IndexOf(Resources.Texts.PdfExtension()) >= 0)
            {
                System.IO.File.Copy(task.GetSourcePath(), pdfPath);
            }
            else
            {
                var result = Common.Office.Convert(task.GetSourcePath(), pdfPath, 0);
                if (result.Code < 0)
                {
                    Logger.Info(Resources.Texts.OfficeFailedLog() + result.Msg);
                    base.ReportStatus(task, -1, Resources.Texts.OfficeFailedStatus());
                    return false;
                }
            }

            var imagesDir = EnsureOutputDirectory(task);

            if (this.RenderPdfPages(pdfPath, imagesDir))
            {
                base.CompressAndStore(task, imagesDir);
            }
            else
            {
                base.ReportStatus(task, -1, Resources.Texts.PdfPagesFailedStatus());
            }


            Logger.Info(Resources.Texts.DocumentDoneLog());
            // Returns true once the PDF exists, even if page rendering failed; that failure shows
            // only in the status log.
            return true;
        }
    }
}
