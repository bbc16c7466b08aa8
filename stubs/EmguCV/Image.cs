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

        private double[,,] ToDouble()
        {
            double[,,] values = new double[Data.GetLength(0), Data.GetLength(1), Data.GetLength(2)];
            for (int y = 0; y < values.GetLength(0); y++)
                for (int x = 0; x < values.GetLength(1); x++)
                    for (int c = 0; c < values.GetLength(2); c++)
                        values[y, x, c] = Convert.ToDouble(Data[y, x, c]);
            return values;
        }

        /// <summary>
        /// Slides the template over this image. With CcoeffNormed each score is the correlation of
        /// the template and the patch under it, both less their channel means, over the product of
        /// their norms: 1 for a perfect match, 0 where a patch or the template is flat.
        /// </summary>
        public Image<Gray, float> MatchTemplate(Image<TColor, TDepth> template, TemplateMatchingType method)
        {
            double[,,] image = ToDouble(), t = template.ToDouble();
            int th = t.GetLength(0), tw = t.GetLength(1), channels = t.GetLength(2);
            int rows = image.GetLength(0) - th + 1, cols = image.GetLength(1) - tw + 1, n = th * tw;
            if (rows < 1 || cols < 1 || channels != image.GetLength(2))
                throw new ArgumentException("The template must fit inside the image, with as many channels.");

            double[] tMean = new double[channels];
            for (int y = 0; y < th; y++)
                for (int x = 0; x < tw; x++)
                    for (int c = 0; c < channels; c++)
                        tMean[c] += t[y, x, c] / n;
            double tNorm = 0;
            for (int y = 0; y < th; y++)
                for (int x = 0; x < tw; x++)
                    for (int c = 0; c < channels; c++)
                    {
                        t[y, x, c] -= tMean[c];
                        tNorm += t[y, x, c] * t[y, x, c];
                    }

            float[,,] scores = new float[rows, cols, 1];
            double[] sum = new double[channels];
            for (int r = 0; r < rows; r++)
                for (int q = 0; q < cols; q++)
                {
                    // With the template's mean removed, the patch mean drops out of the cross term.
                    double cross = 0, squares = 0;
                    Array.Clear(sum, 0, channels);
                    for (int y = 0; y < th; y++)
                        for (int x = 0; x < tw; x++)
                            for (int c = 0; c < channels; c++)
                            {
                                double v = image[r + y, q + x, c];
                                cross += t[y, x, c] * v;
                                sum[c] += v;
                                squares += v * v;
                            }
                    double patchNorm = squares;
                    for (int c = 0; c < channels; c++)
                        patchNorm -= sum[c] * sum[c] / n;
                    double denominator = Math.Sqrt(Math.Max(patchNorm, 0) * tNorm);
                    scores[r, q, 0] = denominator < 1e-9 ? 0f : (float)(cross / denominator);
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
