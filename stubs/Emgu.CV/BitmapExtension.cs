// Stands in for Emgu.CV, which NuGet does not serve here: turns a bitmap into an Image.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Emgu.CV
{
    public static class BitmapExtension
    {
        public static Image<TColor, TDepth> ToImage<TColor, TDepth>(this Bitmap bitmap) where TColor : struct
        {
            using var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            return new Image<TColor, TDepth>(stream.ToArray());
        }
    }
}
