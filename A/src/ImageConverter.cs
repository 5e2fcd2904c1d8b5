/*
 * Writes one JPEG from the source image into the task's images folder and compresses that folder
 * through CompressAndStore.
 */
using System;
using System.IO;

namespace A
{
    /// <summary>
    /// Handles common raster formats by writing one output image and packing it through
    /// CompressAndStore.
    /// </summary>
    public class ImageConverter : ConverterBase
    {

        public override bool CanConvert()
        {
            return true;
        }

        public override bool ConvertFile(ConversionTask task)
        {
            if (!base.ValidateSource(task))
                return false;

            Logger.Info(Resources.Texts.ImageStartLog() + task.GetSourcePath());

            using (var image = System.Drawing.Image.FromFile(task.GetSourcePath()))
            {
                var dir = EnsureOutputDirectory(task);
                var descFile = dir + Resources.Texts.FirstPageFile();


                // The extension check ignores case; GIF sources get a configuration-bounded
                // thumbnail, while other formats are passed bounds equal to their own size, so a
                // 1024 by 768 image goes to the cut-out branch with bounds 1024 by 768.
                if (!string.Equals(Path.GetExtension(task.GetSourcePath()), Resources.Texts.GifExtension(), StringComparison.InvariantCultureIgnoreCase))
                {
                    CreateThumbnail(task.GetSourcePath(), descFile, image.Width, image.Height, false);
                }
                else
                {
                    CreateDefaultThumbnail(task.GetSourcePath(), descFile );

                }

                CompressAndStore(task, dir);
            }

            Logger.Info(Resources.Texts.ImageDoneLog());

            return true;
        }


        public override int Priority
        {
            get { return 1; }
        }
    }
}
