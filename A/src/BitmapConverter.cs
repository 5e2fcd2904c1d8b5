/*
 * Converts a source image into a single JPEG in the task's images folder and hands that folder to
 * CompressAndStore, once ValidateSource has logged the start status.
 */
using Kiss.Utils.Imaging;

namespace A
{
    public class BitmapConverter : ConverterBase
    {
        public override bool ConvertFile(ConversionTask task)
        {
            if (!base.ValidateSource(task))
                return false;

            Logger.Info(Resources.Texts.ImageStartLog() + task.GetSourcePath());

            // FromFile keeps the source file open until disposal, so the JPEG is written and
            // compressed while the source is still held.
            using (var image = System.Drawing.Image.FromFile(task.GetSourcePath()))
            {
                var dir = EnsureOutputDirectory(task);
                var descFile = dir + Resources.Texts.FirstPageFile();

                // The JPEG is written into the output folder, so it is the file that CompressAndStore
                // compresses.
                ImageUtil.SaveImage(image, descFile, System.Drawing.Imaging.ImageFormat.Jpeg);

                this.CompressAndStore(task, dir);
            }

            return true;
        }

        public override bool CanConvert()
        {
            return true;
        }

        public override int Priority
        {
            get { return 4; }
        }
    }
}
