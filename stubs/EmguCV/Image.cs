// Managed stand-in for the part of Emgu CV (the OpenCV wrapper) that 005 calls, which no registry
// serves: an image from a rows x columns x channels array, template matching by the normalized
// correlation coefficient, and the minimum and maximum of a result, computed for real.
using System;
using System.Drawing;

namespace Emgu.CV.Structure
{
    public struct Bgr { }

    public struct Gray { }
}

namespace Emgu.CV.CvEnum
{
    public enum TemplateMatchingType
    {
        CcoeffNormed = 5
    }
}

namespace Emgu.CV
{
    using Emgu.CV.CvEnum;
    using Emgu.CV.Structure;

    public class Image<TColor, TDepth> : IDisposable where TColor : struct where TDepth : struct
    {
        /// <summary>Rows, columns, channels.</summary>
        public TDepth[,,] Data { get; private set; }

        public Image(TDepth[,,] data)
        {
            Data = data;
        }

        /// <summary>The values row by row, the channels of a pixel side by side.</summary>
        private double[] Flatten()
        {
            double[] values = new double[Data.Length];
            int i = 0;
            foreach (TDepth value in Data)
                values[i++] = Convert.ToDouble(value);
            return values;
        }

        /// <summary>
        /// Slides the template over this image. With CcoeffNormed each score is the correlation of
        /// the template and the patch under it, both less their channel means, over the product of
        /// their norms: 1 for a perfect match, 0 where a patch or the template is flat.
        /// </summary>
        public Image<Gray, float> MatchTemplate(Image<TColor, TDepth> template, TemplateMatchingType method)
        {
            int ih = Data.GetLength(0), iw = Data.GetLength(1), channels = Data.GetLength(2);
            int th = template.Data.GetLength(0), tw = template.Data.GetLength(1), n = th * tw;
            int rows = ih - th + 1, cols = iw - tw + 1, rowLength = iw * channels, tRowLength = tw * channels;
            if (rows < 1 || cols < 1 || channels != template.Data.GetLength(2))
                throw new ArgumentException("The template must fit inside the image, with as many channels.");
            double[] image = Flatten(), t = template.Flatten();

            double[] tMean = new double[channels];
            for (int i = 0; i < t.Length; i++)
                tMean[i % channels] += t[i] / n;
            double tNorm = 0;
            for (int i = 0; i < t.Length; i++)
            {
                t[i] -= tMean[i % channels];
                tNorm += t[i] * t[i];
            }

            // Integral images give each patch's channel sums and its sum of squares at once.
            double[,] squares = new double[ih + 1, iw + 1];
            double[,,] sums = new double[channels, ih + 1, iw + 1];
            for (int y = 0; y < ih; y++)
                for (int x = 0; x < iw; x++)
                {
                    double square = 0;
                    for (int c = 0; c < channels; c++)
                    {
                        double v = image[y * rowLength + x * channels + c];
                        square += v * v;
                        sums[c, y + 1, x + 1] = v + sums[c, y, x + 1] + sums[c, y + 1, x] - sums[c, y, x];
                    }
                    squares[y + 1, x + 1] = square + squares[y, x + 1] + squares[y + 1, x] - squares[y, x];
                }

            float[,,] scores = new float[rows, cols, 1];
            for (int r = 0; r < rows; r++)
                for (int q = 0; q < cols; q++)
                {
                    // With the template's mean removed, the patch mean drops out of the cross term.
                    double cross = 0;
                    for (int y = 0; y < th; y++)
                    {
                        int at = (r + y) * rowLength + q * channels, tAt = y * tRowLength;
                        for (int k = 0; k < tRowLength; k++)
                            cross += t[tAt + k] * image[at + k];
                    }
                    double patchNorm = squares[r + th, q + tw] - squares[r, q + tw] - squares[r + th, q] + squares[r, q];
                    for (int c = 0; c < channels; c++)
                    {
                        double sum = sums[c, r + th, q + tw] - sums[c, r, q + tw] - sums[c, r + th, q] + sums[c, r, q];
                        patchNorm -= sum * sum / n;
                    }
                    double denominator = Math.Sqrt(Math.Max(patchNorm, 0) * tNorm);
                    scores[r, q, 0] = denominator < 1e-6 ? 0f : (float)(cross / denominator);
                }
            return new Image<Gray, float>(scores);
        }

        /// <summary>The smallest and largest value of each channel, with their first locations.</summary>
        public void MinMax(out double[] minValues, out double[] maxValues, out Point[] minLocations, out Point[] maxLocations)
        {
            int channels = Data.GetLength(2);
            minValues = new double[channels];
            maxValues = new double[channels];
            minLocations = new Point[channels];
            maxLocations = new Point[channels];
            for (int c = 0; c < channels; c++)
            {
                minValues[c] = double.MaxValue;
                maxValues[c] = double.MinValue;
                for (int y = 0; y < Data.GetLength(0); y++)
                    for (int x = 0; x < Data.GetLength(1); x++)
                    {
                        double v = Convert.ToDouble(Data[y, x, c]);
                        if (v < minValues[c]) { minValues[c] = v; minLocations[c] = new Point(x, y); }
                        if (v > maxValues[c]) { maxValues[c] = v; maxLocations[c] = new Point(x, y); }
                    }
            }
        }

        public void Dispose()
        {
            Data = null;
        }
    }
}
