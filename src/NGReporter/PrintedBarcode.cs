/*
 * Holds a ZXing bit matrix with its module size and derives printed sizes and pixels from it.
 * Width and Height give the size on paper, PixelWidth and PixelHeight the image size at four
 * pixels per module, GetPixels the grayscale raster and ToPng that raster as a PNG. A matrix one
 * row high is a linear barcode whose height comes from the constructor's height. A taller matrix
 * gets square modules.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using ZXing.Common;

namespace NGReporter
{
    /// <summary>
    /// An encoded barcode with its printed size: modules of Mil thousandths of an inch; sizes in hundredths of an inch.
    /// </summary>
    internal class PrintedBarcode
    {
        internal const int PixelsPerModule = 4;

        private readonly BitMatrix matrix;
        private readonly double height;

        public PrintedBarcode(string data, BitMatrix matrix, double mil, double height)
        {
            Data = data;
            this.matrix = matrix;
            this.height = height;
            Mil = mil;
        }

        public string Data { get; private set; }

        public double Mil { get; private set; }

        public int Modules
        {
            get { return matrix.Width; }
        }

        public double Width
        {
            // Mil thousandths divided by ten gives hundredths of an inch. For example, 100 modules
            // at 10 mil are 100 hundredths, one inch.
            get { return matrix.Width * Mil / 10; }
        }

        public double Height
        {
            get { return matrix.Height == 1 ? height : matrix.Height * Mil / 10; }
        }

        public int PixelWidth
        {
            get { return matrix.Width * PixelsPerModule; }
        }

        public int PixelHeight
        {
            // For a one-row matrix, the printed height is turned into module rows, keeping at
            // least one. For example, a height of 75 at 10 mil gives 75 rows, or 300 pixels.
            get { return (matrix.Height == 1 ? Math.Max(1, (int)(height * 10 / Mil)) : matrix.Height) * PixelsPerModule; }
        }

        /// <summary>
        /// One byte per pixel, row by row: 0 for a bar, 255 for a space.
        /// </summary>
        public byte[] GetPixels()
        {
            int width = PixelWidth;
            int rows = PixelHeight;
            byte[] pixels = new byte[width * rows];
            for (int y = 0; y < rows; y++)
            {
                // A one-row matrix repeats its only row on every pixel row. Otherwise each module
                // row spans PixelsPerModule pixel rows.
                int row = matrix.Height == 1 ? 0 : y / PixelsPerModule;
                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = matrix[x / PixelsPerModule, row] ? (byte)0 : (byte)255;
                }
            }
            return pixels;
        }

        public byte[] ToPng()
        {
            using (Bitmap bitmap = new Bitmap(PixelWidth, PixelHeight, PixelFormat.Format8bppIndexed))
            {
                ColorPalette palette = bitmap.Palette;
                // The indexed bitmap gets a gray ramp, so index 0 is black and 255 is white,
                // matching the bytes GetPixels produces.
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                bitmap.Palette = palette;

                byte[] pixels = GetPixels();
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, PixelWidth, PixelHeight), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                for (int y = 0; y < PixelHeight; y++)
                {
                    // Copied row by row because the bitmap's stride can exceed PixelWidth, since
                    // GDI+ pads rows to a multiple of four bytes.
                    Marshal.Copy(pixels, y * PixelWidth, data.Scan0 + y * data.Stride, PixelWidth);
                }
                bitmap.UnlockBits(data);

                using (MemoryStream png = new MemoryStream())
                {
                    bitmap.Save(png, ImageFormat.Png);
                    return png.ToArray();
                }
            }
        }
    }
}
