/*
 * Draws a resized or cropped copy of an image file and saves it as JPEG. A mode that is null or
 * Text00(), or that matches no branch, stretches the whole image to newWidth by newHeight.
 * Text01() keeps newWidth and derives the height, and Text02() keeps newHeight and derives the
 * width. Text03() cuts a centred part of the source with the target's aspect ratio.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace A
{
    /// <summary>
    /// 缩图
    /// </summary>
    public class ThumbnailMaker
    {
        /// <summary>
        /// 使用高级方式缩小或裁剪图片
        /// </summary>
        /// <param name="input">源图文件</param>
        /// <param name="output">输出文件</param>
        /// <param name="newWidth">缩小后的宽度</param>
        /// <param name="newHeight">缩小后的高度</param>
        /// <param name="mode">缩图模式</param>
        public static void SaveThumbnail(string input, string output, int newWidth, int newHeight, string mode)
        {
            Image inputImage = Image.FromFile(input);
            Image outputImage = null;
            Graphics g = null;
            try
            {
                int ow = newWidth;    
                int oh = newHeight;   
                int dx = 0;   
                int dy = 0;  
                int dw = inputImage.Width;  
                int dh = inputImage.Height;
                if (mode != null && mode != Resources.TextTable.Text00())
                {
                    if (mode == Resources.TextTable.Text01())
                    {
                        // Integer arithmetic, truncated: an 800x600 source with newWidth 200 gives
                        // oh = 600*200/800 = 150.
                        oh = inputImage.Height * newWidth / inputImage.Width;
                    }
                    else if (mode == Resources.TextTable.Text02())
                    {
                        ow = inputImage.Width * newHeight / inputImage.Height;
                    }
                    else if (mode == Resources.TextTable.Text03())
                    {
                        // For example, an 800x600 source into 100x100: 1.33 > 1, so dh = 600, dw =
                        // 600*100/100 = 600, dx = (800-600)/2 = 100, and the middle 600x600 square
                        // is scaled.
                        if ((double)inputImage.Width / (double)inputImage.Height > (double)ow / (double)oh)
                        {
                            dh = inputImage.Height;
                            dw = inputImage.Height * ow / oh;
                            dy = 0;
                            dx = (inputImage.Width - dw) / 2;
                        }
                        else
                        {
                            dw = inputImage.Width;
                            dh = inputImage.Width * oh / ow;
                            dx = 0;
                            dy = (inputImage.Height - dh) / 2;
                        }
                    }
                }

                // Both sizes must be positive, or the Bitmap constructor throws.
                outputImage = new Bitmap(ow, oh);
                g = Graphics.FromImage(outputImage);

                g.InterpolationMode = InterpolationMode.High;   
                g.SmoothingMode = SmoothingMode.HighQuality;    
                g.Clear(Color.Transparent);
                // The source rectangle (dx, dy, dw, dh) is scaled into the whole output rectangle.
                g.DrawImage(inputImage, new Rectangle(0, 0, ow, oh), new Rectangle(dx, dy, dw, dh), GraphicsUnit.Pixel);
                outputImage.Save(output, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Image.FromFile keeps the source file locked until this Dispose, which runs on
                // success and on failure.
                inputImage.Dispose();
                if (outputImage != null)
                    outputImage.Dispose();
                if (g != null)
                    g.Dispose();
            }
        }
    }
}
