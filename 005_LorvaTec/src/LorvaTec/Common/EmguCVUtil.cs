/*
 * Finds where a small image appears inside a larger one. Both bitmaps are copied pixel by pixel
 * into 3-D byte arrays and wrapped as Emgu CV images. They are then compared with normalized
 * correlation-coefficient matching, and the best position is returned only if its score beats the
 * threshold.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.Drawing;
using System.Drawing.Imaging;

namespace LorvaTec.Common
{
    internal class EmguCVUtil
    {
        public static Point? FindTemplate(Bitmap source, Bitmap template, double threshold = 0.90)
        {
            using (var canvas = new Image<Emgu.CV.Structure.Bgr, byte>(BitmapToByteArray3D(source)))
            using (var img = new Image<Emgu.CV.Structure.Bgr, byte>(BitmapToByteArray3D(template)))
            {
                // 매칭
                var r = canvas.MatchTemplate(img, TemplateMatchingType.CcoeffNormed);

                // 결과 분석
                double[] minValues, maxValues;
                Point[] minLocations, maxLocations;
                // The result is a single-channel score map, so index 0 holds its one maximum, and
                // maxLocations[0] is the top-left corner of the best match.
                r.MinMax(out minValues, out maxValues, out minLocations, out maxLocations);
                r.Dispose();

                // The score must be strictly above the threshold: with the default 0.90, a best
                // score of exactly 0.90 returns null.
                if (maxValues[0] > threshold)
                    return maxLocations[0];

                return null;
            }
        }

        public static byte[,,] BitmapToByteArray3D(Bitmap bmp)
        {
            int width = bmp.Width;
            int height = bmp.Height;

            // Rows come first, matching the height-by-width-by-channel layout the image
            // constructor reads; both images pass through here, so their channel order agrees.
            byte[,,] arr = new byte[height, width, 3];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    arr[y, x, 0] = c.R;
                    arr[y, x, 1] = c.G;
                    arr[y, x, 2] = c.B;
                }
            }

            return arr;
        }
    }
}
