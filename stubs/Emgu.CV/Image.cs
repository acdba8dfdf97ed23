// Stands in for Emgu.CV, which NuGet does not serve here: a one-channel image with the members
// Support calls, decoded by StbImageSharp.
using System;
using System.Drawing;
using System.IO;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using StbImageSharp;

namespace Emgu.CV
{
    /// <summary>
    /// Whatever TColor is, this stub decodes to RGB and keeps a single grey channel, unlike
    /// Emgu.CV, where an image holds as many channels as its colour type has, three for Bgr.
    /// </summary>
    public class Image<TColor, TDepth> : IDisposable where TColor : struct
    {
        private readonly int fullWidth;
        private readonly int fullHeight;
        private readonly float[] data;
        private Rectangle roi;

        public Image(string fileName) : this(File.ReadAllBytes(fileName))
        {
        }

        internal Image(byte[] encoded)
        {
            ImageResult decoded = ImageResult.FromMemory(encoded, ColorComponents.RedGreenBlue);
            fullWidth = decoded.Width;
            fullHeight = decoded.Height;
            data = new float[fullWidth * fullHeight];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Depth(0.299 * decoded.Data[3 * i] + 0.587 * decoded.Data[3 * i + 1] + 0.114 * decoded.Data[3 * i + 2]);
            }
            roi = new Rectangle(0, 0, fullWidth, fullHeight);
        }

        internal Image(int width, int height)
        {
            fullWidth = width;
            fullHeight = height;
            data = new float[width * height];
            roi = new Rectangle(0, 0, width, height);
        }

        /// <summary>The pixels are managed memory: there is nothing to release.</summary>
        public void Dispose()
        {
        }

        public int Width => roi.Width;
        public int Height => roi.Height;
        public Size Size => roi.Size;

        /// <summary>
        /// An absolute rectangle, cut to the image; Rectangle.Empty gives the whole image back.
        /// </summary>
        public Rectangle ROI
        {
            get => roi;
            set => roi = value.IsEmpty
                ? new Rectangle(0, 0, fullWidth, fullHeight)
                : Rectangle.Intersect(value, new Rectangle(0, 0, fullWidth, fullHeight));
        }

        private float this[int x, int y]
        {
            get => data[(roi.Y + y) * fullWidth + roi.X + x];
            set => data[(roi.Y + y) * fullWidth + roi.X + x] = value;
        }

        /// <summary>A byte image keeps whole values from 0 to 255.</summary>
        private static float Depth(double value)
        {
            return typeof(TDepth) == typeof(byte) ? (float)Math.Clamp(Math.Round(value), 0, 255) : (float)value;
        }

        public Image<TColor, TDepth> Copy()
        {
            var copy = new Image<TColor, TDepth>(Width, Height);
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    copy[x, y] = this[x, y];
            return copy;
        }

        /// <summary>
        /// Bilinear, sampling at pixel centres; positions past the edge take the edge pixel.
        /// </summary>
        public Image<TColor, TDepth> Resize(int width, int height, Inter interpolationType)
        {
            var result = new Image<TColor, TDepth>(width, height);
            double scaleX = Width / (double)width;
            double scaleY = Height / (double)height;
            for (int y = 0; y < height; y++)
            {
                double sy = Math.Clamp((y + 0.5) * scaleY - 0.5, 0, Height - 1);
                int y0 = (int)sy;
                int y1 = Math.Min(y0 + 1, Height - 1);
                double fy = sy - y0;
                for (int x = 0; x < width; x++)
                {
                    double sx = Math.Clamp((x + 0.5) * scaleX - 0.5, 0, Width - 1);
                    int x0 = (int)sx;
                    int x1 = Math.Min(x0 + 1, Width - 1);
                    double fx = sx - x0;
                    double top = this[x0, y0] * (1 - fx) + this[x1, y0] * fx;
                    double bottom = this[x0, y1] * (1 - fx) + this[x1, y1] * fx;
                    result[x, y] = Depth(top * (1 - fy) + bottom * fy);
                }
            }
            return result;
        }

        /// <summary>
        /// Normalised cross-correlation of the mean-subtracted window and template, one value for
        /// each place the template fits: (W − w + 1) × (H − h + 1). No variance on either side
        /// scores 0.
        /// </summary>
        public Image<Gray, float> MatchTemplate(Image<TColor, TDepth> template, TemplateMatchingType method)
        {
            // The method argument is ignored and the normalised correlation coefficient is always
            // computed, unlike Emgu.CV, which computes whichever matching method it is given.
            int w = template.Width;
            int h = template.Height;
            int n = w * h;
            var centred = new double[n];
            double templateMean = 0;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    templateMean += template[x, y];
            templateMean /= n;
            double templateNorm = 0;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    centred[y * w + x] = template[x, y] - templateMean;
                    templateNorm += centred[y * w + x] * centred[y * w + x];
                }

            var result = new Image<Gray, float>(Width - w + 1, Height - h + 1);
            for (int oy = 0; oy < result.Height; oy++)
                for (int ox = 0; ox < result.Width; ox++)
                {
                    // The template's values sum to 0, so the window's own mean drops out of the
                    // product.
                    double sum = 0, sumSquares = 0, product = 0;
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                        {
                            double v = this[ox + x, oy + y];
                            sum += v;
                            sumSquares += v * v;
                            product += v * centred[y * w + x];
                        }
                    double windowNorm = sumSquares - sum * sum / n;
                    double denominator = Math.Sqrt(windowNorm * templateNorm);
                    result[ox, oy] = denominator > 1e-9 ? (float)(product / denominator) : 0;
                }
            return result;
        }

        /// <summary>
        /// One-element arrays: the smallest and largest value and where each first occurs, row by
        /// row.
        /// </summary>
        public void MinMax(out double[] minValues, out double[] maxValues, out Point[] minLocations, out Point[] maxLocations)
        {
            minValues = new[] { double.MaxValue };
            maxValues = new[] { double.MinValue };
            minLocations = new[] { Point.Empty };
            maxLocations = new[] { Point.Empty };
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    if (this[x, y] < minValues[0])
                    {
                        minValues[0] = this[x, y];
                        minLocations[0] = new Point(x, y);
                    }
                    if (this[x, y] > maxValues[0])
                    {
                        maxValues[0] = this[x, y];
                        maxLocations[0] = new Point(x, y);
                    }
                }
        }
    }
}
