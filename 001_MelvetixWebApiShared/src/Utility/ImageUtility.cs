using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Melvetix.WebApi.Shared.Utility
{
    public class ImageUtility
    {
        /// <summary>
        /// Fits the image into the box without distortion and centres it on white bars. Output
        /// defaults to JPEG.
        /// </summary>
        public static byte[] ResizeImage(Byte[] imageBytes, Int32 newWidth, Int32 newHeight, ImageFormat format = null)
        {
            format = format ?? ImageFormat.Jpeg;

            Image image = ToImage(imageBytes);

            int srcWidth = image.Width;
            int srcHeight = image.Height;

            // For a portrait source a landscape box is swapped, so its orientation follows the image.
            if (srcWidth < srcHeight && newWidth > newHeight)
            {
                int t = newWidth;
                newWidth = newHeight;
                newHeight = t;
            }

            // Original x and y of where to take the image from	(will be 0 in this case)
            int sourceX = 0;
            int sourceY = 0;
            int destinationX = 0;
            int destinationY = 0;
            float ratio;

            // Calculate ratios so aspect ratio is kept
            float ratioX = ((float)newWidth / (float)srcWidth);
            float ratioY = ((float)newHeight / (float)srcHeight);
            // The smaller ratio decides the fit and the other axis is centred. E.g. 800x600 into
            // 400x400 gives ratioX 0.5 and ratioY 0.667, so ratio 0.5 and 400x300 drawn at y=50.
            if (ratioY < ratioX)
            {
                ratio = ratioY;
                // Offsets pass through Int16, so they must stay within ±32767 or Convert throws.
                destinationX = Convert.ToInt16((newWidth - (srcWidth * ratio)) / 2);
            }
            else
            {
                ratio = ratioX;
                destinationY = Convert.ToInt16((newHeight - (srcHeight * ratio)) / 2);
            }

            // Figure out new height and width
            int destinationWidth = (int)(srcWidth * ratio);
            // Truncated to whole pixels, so the drawn image may fall a pixel short of the box.
            int destinationHeight = (int)(srcHeight * ratio);

            // First image to contain resized picture
            var resized = new Bitmap(newWidth, newHeight, PixelFormat.Format24bppRgb);
            // Maintain original resolution where the source has one (libgdiplus reads 0 dpi for a
            // JPEG without density units); otherwise the new bitmap keeps its own.
            if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
                resized.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            // Create the resized picture
            using (Graphics graph = Graphics.FromImage(resized))
            {
                // Make background white
                graph.Clear(Color.White);
                // New overall settings
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // Draw image
                graph.DrawImage(image, new Rectangle(destinationX, destinationY, destinationWidth, destinationHeight), new Rectangle(sourceX, sourceY, srcWidth, srcHeight), GraphicsUnit.Pixel);
            }
            // The source is drawn, so it is released.
            image.Dispose();

            // Encoded from the 24bpp canvas, so any transparency ends up white.
            using (resized)
                return ToByteArray(resized, format);
        }

        public static byte[] ScaleImage(byte[] imageBytes, int maxWidth, int maxHeight, ImageFormat format)
        {
            using (Image image = ToImage(imageBytes))
                return ScaleImage(image, maxWidth, maxHeight, format);
        }

        public static byte[] ScaleImage(byte[] imageBytes, int maxWidth, int maxHeight)
        {
            using (Image image = ToImage(imageBytes))
            {
                // The intermediate step keeps the source's own format.
                byte[] firstResizedImageBytes = ScaleImage(image, maxWidth, maxHeight, image.RawFormat);

                using (Image firstResizedImage = ToImage(firstResizedImageBytes))
                    // Resized again at its scaled size with the default format, so the result is JPEG.
                    return ResizeImage(firstResizedImageBytes, firstResizedImage.Width, firstResizedImage.Height);
            }
        }

        public static byte[] ScaleImage(Image image, int maxWidth, int maxHeight, ImageFormat format)
        {
            // The smaller ratio keeps both sides within the box, and images smaller than the box
            // are enlarged. E.g. 1000x500 into 200x200 gives ratio 0.2 and 200x100.
            var ratioX = (double)maxWidth / image.Width;
            var ratioY = (double)maxHeight / image.Height;
            var ratio = Math.Min(ratioX, ratioY);

            // Casts truncate, and a result of 0 makes the Bitmap constructor throw.
            var newWidth = (int)(image.Width * ratio);
            var newHeight = (int)(image.Height * ratio);

            using (var newImage = new Bitmap(newWidth, newHeight))
            using (Graphics graph = Graphics.FromImage(newImage))
            {
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graph.DrawImage(image, 0, 0, newWidth, newHeight);

                var secondResizedImageBytes = ToByteArray(newImage, format);
                // The result is encoded in the given format.
                return ResizeImage(secondResizedImageBytes, newImage.Width, newImage.Height, format);
            }
        }

        public static byte[] CropImage(Byte[] imageBytes, Rectangle cropRectangle, ImageFormat format = null)
        {
            format = format ?? ImageFormat.Jpeg;

            // Get source image
            using (Image image = ToImage(imageBytes))
                return CropImage(image, cropRectangle, format);
        }

        /// <summary>
        /// The crop rectangle is in source pixels, and its width and height must be positive.
        /// </summary>
        public static byte[] CropImage(Image image, Rectangle cropRectangle, ImageFormat format)
        {
            // Create a crop image
            using (var imgCrop = new Bitmap(cropRectangle.Width, cropRectangle.Height))
            using (var gCrop = Graphics.FromImage(imgCrop))
            {
                gCrop.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gCrop.DrawImage(image, new Rectangle(new Point(0, 0), new Size(cropRectangle.Width, cropRectangle.Height)), cropRectangle, GraphicsUnit.Pixel);
                // Passed through ResizeImage at the same size to flatten onto a 24bpp white
                // background.
                byte[] cropImageBytes = ToByteArray(imgCrop, format);

                // size as needed
                return ResizeImage(cropImageBytes, imgCrop.Width, imgCrop.Height, format);
            }
        }

        public static byte[] ToByteArray(Bitmap image, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, format);

                return ms.ToArray();
            }
        }

        public static Image ToImage(Byte[] imageBytes)
        {
            // The stream stays open: GDI+ reads from it for as long as the image lives.
            var ms = new MemoryStream(imageBytes);
            // false turns off embedded colour management.
            Image img = Image.FromStream(ms, false);

            return img;
        }
    }
}
